/*
 * Adds the stars of every level clear to Progress.
 */
using UnityEngine;

/// <summary>
/// 拿星：满天飞啦
/// </summary>
public class MissionGetStar : MissionBase {
	
	public override void Create(string k)
	{
		base.Create(k);
		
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
		// Counts the set bits of the whole mask, so 0b101 adds 2, including stars earned on
		// earlier clears.
		Progress += Common.GetBitCount(star_mask);

		Debug.Log("Clear: " + Common.GetBitCount(star_mask).ToString());
	}
}
