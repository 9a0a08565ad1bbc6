/*
 * Runs on every clear of the "Boss" level under "DJS" and calls UpdateGambleInfo for each of the
 * three gamble keys that has no entry yet. Keys already in GambleInfos are left alone, so a
 * repeated clear calls nothing here.
 */
using UnityEngine;

public class Tutorial_UnlockGamble : TutorialBase
{
	// Use this for initialization
	void Start ()
	{
		PlayerInfo.OnLevelClear += OnLevelClear;
	}
	
	void OnDestroy()
	{
		PlayerInfo.OnLevelClear -= OnLevelClear;
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	void OnLevelClear(string city, string level, int star_mask, int star_mask_prev)
	{
		if(city == "DJS" && level == "Boss")
		{
			if(!PlayerInfo.Instance.GambleInfos.ContainsKey(UI_GambleDial.GAMBLE_KEY))
			{
				PlayerInfo.Instance.UpdateGambleInfo(UI_GambleDial.GAMBLE_KEY);
			}
			
			if(!PlayerInfo.Instance.GambleInfos.ContainsKey(UI_GambleGBox.GAMBLE_KEY))
			{
				PlayerInfo.Instance.UpdateGambleInfo(UI_GambleGBox.GAMBLE_KEY);
			}
			
			if(!PlayerInfo.Instance.GambleInfos.ContainsKey(UI_GambleTiger.GAMBLE_KEY))
			{
				PlayerInfo.Instance.UpdateGambleInfo(UI_GambleTiger.GAMBLE_KEY);
			}
		}
	}
}
