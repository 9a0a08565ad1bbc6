/*
 * Shows the Tower ranking list. Create subscribes to OnUpdateCSG and asks the server for the Tower
 * group, passing a star total. The list is built only when an update for the Tower key arrives.
 * BuildList recreates the rows, sizes the clip panel to the screen and sets the drag limits.
 */
using UnityEngine;
using System.Collections.Generic;


public class DialogTowerRanking : DialogBase
{
	public GameObject			PrefabItemCSG;
	public GameObject			RootRecord;

	public UIButtonMessage		UIBtnMsgReturn;

	public UIDragObjectEx		UIDrag;
	public UIPanel				UIPanelItem;

	private List<ItemCSG>		m_items_csg				= new List<ItemCSG>();

	public void Create()
	{
		PlayerInfo.OnUpdateCSG					 	+= OnUpdateCSG;

		UIBtnMsgReturn.target	= gameObject;
		UIBtnMsgReturn.functionName	= "OnClickReturn";

		// With no tower level reached the base is 0; otherwise it is the max star count of level
		// TowerLevelMax - 1. The current StarCount is added to it.
		int _max_ss	= PlayerInfo.Instance.TowerInfos.TowerLevelMax == 0 ? 0 : WorldDB.GetMaxTowerStar(PlayerInfo.Instance.TowerInfos.TowerLevelMax - 1);
		HTTPServer.Instance.GetCityStarGroup("Tower",_max_ss + PlayerInfo.Instance.TowerInfos.StarCount);

		Enter(0.0f);	
	}

	void OnDestroy()
	{
		PlayerInfo.OnUpdateCSG					 	-= OnUpdateCSG;
	}

	public override void Update()
	{
		base.Update();

	}

	void Refresh()
	{

	}

	bool BuildList()
	{		
		for(int i = 0; i < m_items_csg.Count; i++)
		{
			DestroyObject(m_items_csg[i].gameObject);
		}
		m_items_csg.Clear();

		PlayerInfo.CityStarGroupInfo _cs		= null;
		if(PlayerInfo.Instance.CityStarGroupInfos.ContainsKey("Tower"))
		{
			_cs		= PlayerInfo.Instance.CityStarGroupInfos["Tower"];
		}

		if(_cs == null)
			return false;

		int		_idx_player			= 0;
		for(int i = 0; i < _cs.Members.Count; i++)
		{
			if(_cs.Members[i].IsPlayer == true)
				_idx_player			= i;
		}

		
		float _height					= 0.0f;
		int _ridx						= 0;

		bool _is_dot					= false;
		for(int i = 0; i < _cs.Members.Count; i++)
		{
			// Beyond the first 11 rows, members more than 3 places from the player collapse: the
			// first of each run becomes one empty row and the rest are skipped. With the player at
			// 20, members 11 to 16 become one empty row and 17 to 23 are shown.
			if(i > 10 && Mathf.Abs(_idx_player -i) > 3)
			{
				if(_is_dot == true)
					continue;

				_is_dot		= true;
			}
			else
				_is_dot		= false;

			GameObject _go						= Common.CreateObject(PrefabItemCSG,RootRecord);
			ItemCSG _ic							= _go.GetComponent<ItemCSG>();
			
			int _poy = 0;
			switch(i)
			{
			case 0:	_poy = 0;
				break;
			case 1:	_poy = -70;
				break;
			case 2:	_poy = -130;
				break;
			// The top three rows have fixed offsets. Later rows step 50 down from -35 by the count
			// of rows actually built, so skipped members leave no gap.
			default: _poy = -35-_ridx*50; 
				break;
			}
			
			_ic.transform.localPosition			= new Vector3(_ic.transform.localPosition.x,_poy,_ic.transform.localPosition.z);
			
			if(_is_dot == true)
			{
				_ic.Create(null,i);
			}
			else
			{
				_ic.Create(_cs.Members[i],i);
			}
			
			m_items_csg.Add(_ic);
			_height								= _poy;
			_ridx++;
		}
		
		_height									= Mathf.Abs(_height);
		
		UIRoot _ur								= NGUITools.FindInParents<UIRoot>(gameObject);

		// The panel height grows with the UIRoot height above 960; for example, 1136 gives 816.
		float _pan_height						= 640 + (_ur.activeHeight - 960);
		Vector4 _pan_vec						= UIPanelItem.clipRange;
		_pan_vec.y								= -_pan_height/2.0f;
		_pan_vec.w								= _pan_height;
		
		UIPanelItem.clipRange					= _pan_vec;
		
		// The drag area spans at least the panel height, plus a 120 unit margin.
		float _rest_height						= Mathf.Max(_pan_height,_height);
		UIDrag.CustomRestrictSize				= new Vector2(640,_rest_height+120);
		UIDrag.CustomRestrictCenter				= new Vector2(0,-_rest_height/2+35);
		
		UIDrag.CustomRestrictPanelSize			= new Vector2(640,_pan_height);
		UIDrag.CustomRestrictPanelCenter		= new Vector2(0,-_pan_height/2);
		
		for(int i = 0; i < m_items_csg.Count; i++)
		{
			m_items_csg[i].Enter(i*0.1f);
		}

		return true;
	}

	void OnClickReturn()
	{
		SceneWorld.Instance.ShowTower();
	}

	void OnUpdateCSG(string key)
	{
		if(key != "Tower")
			return;

		BuildList();
	}
}
