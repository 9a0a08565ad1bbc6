/*
 * Fills one grid cell for an aide. An aide the player owns (present in AideInfos) gets the color
 * icon, a background named after its owned rank and a star for its database rank. An unowned aide
 * gets the gray icon and the rank-0 background. Both cases show RootAdv when the aide belongs to
 * the parent's current vehicle, and clicks reach the parent only for owned aides.
 */
using UnityEngine;

public class DialogAideListNode : MonoBehaviour 
{
	public UISprite UISpriteBG;
	public UISprite UISpriteIcon;
	public UISprite UISpriteIconGray;
	public GameObject RootAdv;
	public GameObject[] RootStar;
	
	private AideDB.Aide m_aide;
	private PlayerInfo.AideInfo m_aide_info;
	private DialogAideList m_parent;
	
	public void Create(AideDB.Aide ad, DialogAideList parent)
	{
		m_aide = ad;
		m_parent = parent;
		
		if(PlayerInfo.Instance.AideInfos.ContainsKey(ad.Key))
		{
			UISpriteIcon.gameObject.SetActive(true);
			UISpriteIconGray.gameObject.SetActive(false);

			m_aide_info = PlayerInfo.Instance.AideInfos[ad.Key];
			
			UISpriteBG.spriteName = "AideBG_" + m_aide_info.Rank;
			UISpriteBG.MakePixelPerfect();
			
			UISpriteIcon.spriteName = ad.Key;
			UISpriteIcon.MakePixelPerfect();
			
			UISpriteIconGray.spriteName = ad.Key;
			UISpriteIconGray.MakePixelPerfect();
			
			for(int i = 0; i < RootStar.Length; i++)
			{
				// Only the star at index Rank - 1 is lit, so rank 3 lights RootStar[2]. A rank
				// past the array's end lights none.
				RootStar[i].SetActive(i == ad.Rank - 1);
			}
			
			RootAdv.SetActive(m_parent.CurVehicle == ad.VehicleKey);
		}
		else
		{
			UISpriteIcon.gameObject.SetActive(false);
			UISpriteIconGray.gameObject.SetActive(true);
			
			m_aide_info = null;
			
			UISpriteBG.spriteName = "AideBG_0";
			UISpriteBG.MakePixelPerfect();
			
			UISpriteIcon.spriteName = ad.Key;
			UISpriteIcon.MakePixelPerfect();
			
			UISpriteIconGray.spriteName = ad.Key;
			UISpriteIconGray.MakePixelPerfect();
			
			RootAdv.SetActive(m_parent.CurVehicle == ad.VehicleKey);
		}
	}
	
	void OnDestroy()
	{
	}
	
	void OnClick()
	{
		if(PlayerInfo.Instance.AideInfos.ContainsKey(m_aide.Key))
		{
			m_parent.Select(m_aide);
		}
	}
}
