/*
 * Base component for one mission: Create binds it to its database definition and to the player's
 * record for the same key, and subclasses turn game events into Progress changes. Progress writes
 * go through PlayerInfo with auto-save switched off for that call.
 */
using UnityEngine;

/// <summary>
/// 任务 基础组件
/// </summary>
public class MissionBase : MonoBehaviour {
	
	public MissionDB.Mission	m_ms;		//!< 任务对象
	public PlayerInfo.MissionInfo m_mi; //!< 任务初始状态对象
	
	public MissionDB.Mission Proto
	{
		get
		{
			return m_ms;
		}
	}
	
	public PlayerInfo.MissionInfo Info
	{
		get
		{
			return m_mi;
		}
	}
	
	public int Progress
	{
		get
		{
			return m_mi.Progress;
		}
		set
		{
			// Equal values are ignored, and AutoSave is put back to its earlier setting
			// afterwards.
			if(Progress != value)
			{
				bool auto_save_flag = PlayerInfo.Instance.AutoSave;
				PlayerInfo.Instance.AutoSave = false;
				
				PlayerInfo.Instance.UpdateMissionProg(m_ms.Key, value);
				
				PlayerInfo.Instance.AutoSave = auto_save_flag;
			}
		}
	}
	
	public bool IsTake
	{
		get
		{
			return m_mi.IsTake;
		}
		set
		{
			// Assigning true claims the reward; assigning false does nothing.
			if(value)
			{
				// 领取奖励
				PlayerInfo.Instance.TakeMissionReward(m_ms.Key);
			}
		}
	}
	
	public virtual void Create(string k)
	{
		m_ms = MissionDB.Instance.FindMission(k);
		// Expects the player record for k to exist already, as the manager creates it before
		// loading.
		m_mi = PlayerInfo.Instance.MissionInfos[k];
	}
	
	void Update()
	{
	}
	
	public bool IsComplete
	{
		get
		{
			return (Progress >= m_ms.Target);
		}
	}
	
	public virtual void OnComplete()
	{
	}
	
	public virtual string GetDescText()
	{
		return StringHelper.ParseKeyString(Localization.instance.Get("Msn_Desc_" + m_ms.Key), m_ms.Param0, m_ms.Param1);
	}
}
