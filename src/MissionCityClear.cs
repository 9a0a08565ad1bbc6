/*
 * Marks clearing the Boss level of city Param0, with one point at Create if it is already cleared,
 * otherwise one on the first clear.
 */
using UnityEngine;

/// <summary>
/// 通车
/// </summary>
public class MissionCityClear : MissionBase {
	
	public override void Create(string k)
	{
		base.Create(k);
		
		if(PlayerInfo.Instance.GetLevelClearMask(m_ms.Param0, "Boss") != 0)
		{
			Progress++;
		}
		
		PlayerInfo.OnLevelClear += OnLevelClear;
	}
	
	void OnDestroy()
	{
		PlayerInfo.OnLevelClear -= OnLevelClear;
	}
	
	void Update()
	{
		
	}
	
	private void OnLevelClear(string city, string level, int star_mask, int star_mask_prev)
	{
		// A previous mask of 0 means the level had no stars before, so replays add nothing.
		if(city == m_ms.Param0 && level == "Boss" && star_mask_prev == 0)
		{
			Progress++;
		}
	}
	
	public override string GetDescText()
	{
		return StringHelper.ParseKeyString(Localization.instance.Get("Msn_Desc_ClearCity"), Localization.instance.Get("City_" + m_ms.Param0));
	}
}
