/*
 * Keeps Progress equal to the number of unlocked heroes. The count is set at Create and refreshed
 * on each unlock, so repeated events cannot overcount.
 */
using UnityEngine;

/// <summary>
/// 收集：十字英雄集合啦
/// </summary>
public class MissionFetchHero : MissionBase {
	
	public override void Create(string k)
	{
		base.Create(k);
		
		PlayerInfo.OnHeroUnlock += OnHeroUnlock;
		
		Progress = PlayerInfo.Instance.UnlockHeroInfos.Count;
	}
	
	void OnDestroy()
	{
		PlayerInfo.OnHeroUnlock -= OnHeroUnlock;
	}
	
	void Update()
	{
		
	}
	
	private void OnHeroUnlock(string k)
	{
		Progress = PlayerInfo.Instance.UnlockHeroInfos.Count;
	}
	
	public override string GetDescText()
	{
		return StringHelper.ParseKeyString(Localization.instance.Get("Msn_Desc_FetchHero"), Proto.Target.ToString());
	}
}
