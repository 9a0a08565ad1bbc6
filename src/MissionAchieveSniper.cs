/*
 * Mission that follows the achievement whose key equals Param1 and adds each change of its
 * parameter to Progress; it subscribes in Create and unsubscribes when destroyed.
 */
using UnityEngine;

/// <summary>
/// 神枪手
/// </summary>
public class MissionAchieveSniper : MissionBase {
	
	public override void Create(string k)
	{
		base.Create(k);
		
		AchieveBase.OnAchieveParamChange += OnParamChange;
	}
	
	void OnDestroy()
	{
		AchieveBase.OnAchieveParamChange -= OnParamChange;
	}
	
	void Update()
	{
		
	}
	
	private void OnParamChange(AchieveBase ach, int prev, int curt)
	{
		// Adds the difference, so a change from 5 to 8 adds 3.
		if(ach.Key == m_ms.Param1)
		{
			Progress += (curt - prev);

			Debug.Log("Msn: " + ach.Key + "   " + prev.ToString() + "  " + curt.ToString() + "  " + Progress.ToString());
		}
	}
	
	public override string GetDescText()
	{
		return StringHelper.ParseKeyString(Localization.instance.Get("Msn_Desc_" + m_ms.Key), m_ms.Param0, m_ms.Param1);
	}
}
