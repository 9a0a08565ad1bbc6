/*
 * Lays out the world map: one city item per city except Secret, placed at its stored location,
 * plus a pet placed at an anchor. Through Instance, other code can find city items, find
 * ItemScretEtt children by vehicle key, play a clear effect at a city and scroll the map.
 * Scrolling goes through Offset, which clamps the horizontal value and moves Handle.
 */
using UnityEngine;
using System.Collections.Generic;


public class DialogWorld : DialogBase
{
	public static DialogWorld Instance;

	public WorldDB			Info;
	
	public GameObject		PrefabItemCity;
	public GameObject		PrefabClearFX;

	public GameObject		Handle;
	public UITexture		UITextureBG;
	public UIRoot			MyUIRoot;

	public GameObject		AnchorPet;
	public GameObject		PrefabWorldPet;
	
	private Vector2			m_offset		= new Vector2(0.0f,0.0f);
	private List<ItemCity>	m_items			= new List<ItemCity>();

	void Awake()
	{
		Instance	= this;
	}

	public void Create(WorldDB info)
	{
		Info		= info;

		for(int i = 0; i < info.Cities.Count; i++)
		{
			// Cities keyed Secret get no item, so FindItemCity returns null for them.
			if(info.Cities[i].Key == "Secret")
				continue;
			
			GameObject _go					= GameObject.Instantiate(PrefabItemCity) as GameObject;
			_go.transform.parent			= Handle.transform;
			_go.transform.localPosition		= new Vector3(info.Cities[i].Location.x,info.Cities[i].Location.y,-1.0f);
			_go.transform.localScale		= Vector3.one;
			_go.GetComponent<ItemCity>().Create(info.Cities[i],this);
			m_items.Add(_go.GetComponent<ItemCity>());
		}
		MyUIRoot				 		= NGUITools.FindInParents<UIRoot>(gameObject);

		GameObject _go_pet				= Common.CreateObject(PrefabWorldPet,Handle);
		_go_pet.transform.localPosition	= AnchorPet.transform.localPosition;
		_go_pet.GetComponent<Pet>().Create(this);

		BottomColumn.Instance.BackCity			= null;
	}

	void OnDestroy()
	{
		Instance	= null;
	}

	public override void Update()
	{
		base.Update();
	}

	public ItemCity FindItemCity(string key)
	{
		foreach(ItemCity _itmc in m_items)
		{
			if(_itmc.Info.Key == key)
				return _itmc;
		}

		return null;
	}

	public ItemScretEtt FindSecretEtt(string k) {
		ItemScretEtt[] ett_list		= GetComponentsInChildren<ItemScretEtt>();
		foreach(ItemScretEtt _ettm in ett_list) {
			if(_ettm.VehicleKey == k) {
				return _ettm;
			}
		}

		return null;
	}
	public void PlayClearFX(WorldDB.CityInfo ci)
	{
		ItemCity _itmc	= FindItemCity(ci.Key);

		// The effect is created under the city's parent at the city's local position, so it lines
		// up with the city.
		GameObject _go					= Common.CreateObject(PrefabClearFX,_itmc.transform.parent.gameObject);
		_go.transform.localPosition		= _itmc.transform.localPosition;
	}

	public void CenterCity(string key)
	{
		ItemCity _itmc		= FindItemCity(key);
		if(_itmc != null)
		{
			Vector3 _vec	= (Vector3)Offset;
			// Moving the handle by minus the city's x brings that city to horizontal center,
			// subject to clamping.
			_vec.x			= -_itmc.transform.localPosition.x;
			Offset			= _vec;
		}
	}

	public 	Vector2 		Offset 
	{
		get { return m_offset; }
		set { 
			// x is clamped to plus or minus half the background width minus half the screen width.
			// A 2048 wide background on a 640 screen gives ±704. y keeps the handle's current
			// value.
			m_offset.x		= Mathf.Clamp(value.x,-(UITextureBG.transform.localScale.x/2-Common.Instance.ScreenFixedSize.x/2),UITextureBG.transform.localScale.x/2-Common.Instance.ScreenFixedSize.x/2);
			m_offset.y		= Handle.transform.localPosition.y;

			Handle.transform.localPosition	= (Vector3)m_offset;
		}
	}
}
