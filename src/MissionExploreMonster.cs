/*
 * Adds one to Progress for every monster unlock, whatever its key.
 */
using UnityEngine;

/// <summary>
/// 探索任务：怪怪我来啦
/// </summary>
public class MissionExploreMonster : MissionBase {
	
	public override void Create(string k)
	{
		base.Create(k);
		
		PlayerInfo.OnUnlockMonster += OnUnlockMonster;
	}
	
	void OnDestroy()
	{
		PlayerInfo.OnUnlockMonster -= OnUnlockMonster;
	}
	
	void Update()
	{
		
	}
	
	private void OnUnlockMonster(string key)
	{
		Progress ++;
	}
}
