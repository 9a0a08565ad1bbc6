/*
 * Draws one aide cell in the gain selector and decides whether the aide may be picked. Create
 * computes m_can_gain once. OnClick then either forwards the aide to the parent's Select or shows
 * a localized message naming the previous-rank aide that is needed first. Pickable cells look like
 * owned ones with a star, and the rest are grayed.
 */
using UnityEngine;

public class DialogAideSelForGainNode : MonoBehaviour 
{
	public UISprite UISpriteBG;
	public UISprite UISpriteIcon;
	public UISprite UISpriteIconGray;
	public GameObject[] RootStar;
	public GameObject RootNext;
	
	private AideDB.Aide m_aide;
	private PlayerInfo.AideInfo m_aide_info;
	private DialogAideSelForGain m_parent;
	
	private bool m_can_gain;
	private AideDB.Aide m_prev_ad;
	
	public void Create(AideDB.Aide ad, DialogAideSelForGain parent)
	{
		m_aide = ad;
		m_parent = parent;
		
		if(ad.Rank > 1)
		{
			// Rank 1 needs no predecessor. Higher ranks look up the same vehicle's aide one rank
			// lower.
			m_prev_ad = AideDB.Instance.FindAideForVehicle(ad.VehicleKey, ad.Rank - 1);
			
			// Pickable if the player owns that lower-rank aide at rank 2 or more, or already owns
			// this aide.
			m_can_gain = PlayerInfo.Instance.AideInfos.ContainsKey(m_prev_ad.Key) && PlayerInfo.Instance.AideInfos[m_prev_ad.Key].Rank >= 2;
			m_can_gain |= PlayerInfo.Instance.AideInfos.ContainsKey(ad.Key);
		}
		else
		{
			m_can_gain = true;
		}
		
		if(m_can_gain)
		{
			UISpriteIcon.gameObject.SetActive(true);
			UISpriteIconGray.gameObject.SetActive(false);

			// TryGetValue leaves m_aide_info null when the aide is not owned, which selects the
			// rank-0 background below.
			PlayerInfo.Instance.AideInfos.TryGetValue(ad.Key, out m_aide_info);
			
			if(m_aide_info == null)
			{
				UISpriteBG.spriteName = "AideBG_0";
			}
			else
			{
				UISpriteBG.spriteName = "AideBG_" + m_aide_info.Rank;
			}
			UISpriteBG.MakePixelPerfect();
			
			UISpriteIcon.spriteName = ad.Key;
			UISpriteIcon.MakePixelPerfect();
			
			UISpriteIconGray.spriteName = ad.Key;
			UISpriteIconGray.MakePixelPerfect();
			
			for(int i = 0; i < RootStar.Length; i++)
			{
				RootStar[i].SetActive(i == ad.Rank - 1);
			}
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
		}
		
		// Shown for ranks below AideRankMax - 1, whether or not the aide can be picked.
		RootNext.SetActive(m_aide.Rank < AideDB.AideRankMax - 1);
	}
	
	void OnDestroy()
	{
	}
	
	void OnClick()
	{
		if(m_can_gain)
		{
			m_parent.Select(m_aide);
		}
		else
		{
			// m_prev_ad is always set here, because m_can_gain is false only on the Rank > 1 path.
			string s = StringHelper.ParseKeyString(
				Localization.instance.Get("UI_AideGainNeedPrev"),
				Localization.instance.Get("Aide_" + m_prev_ad.Key)
				);
			Common.Instance.MsgBox(s, 3);
		}
	}
}
