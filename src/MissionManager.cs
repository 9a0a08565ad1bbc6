/*
 * Keeps one mission component per player mission record on this GameObject, keyed by mission key,
 * and reacts to PlayerInfo mission events. Start builds components for saved records, rebuilds
 * repeat-mission targets from their stored Bias, publishes a Gen and an Adv repeat mission when
 * none exist, and publishes the head of each exploration chain with no record yet. A taken repeat
 * mission is replaced by a newly picked one. A taken daily mission is removed until
 * PublicDayMission refills it, and a taken exploration mission hands on to its NextMission.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 事件管理器
/// 
/// 曾经的设计是弄个DB来定义任务的条件
/// 实际运用上这么做不太有效率
/// 事件的条件达成，需要事先挂监听，然后获取
/// 不是实时访问的。
/// 收集类的任务发布和变化同步存在这么个问题，实际做得只能发布出来的才收集
/// 全完成跟踪也只有有实体的事件去统计，不存在没有对象来做统计的情况
/// 所以采取直接一个脚本联系一个脚本的方式，意思是，设计人员自己指定任务脚本，程序提供脚本编写。
/// 
/// 按天的机制是认为每日登录才算一次新任务，特殊的现象就是一直停留在某一天的期间，
/// 认为不管．
/// 
/// 重复的任务就特殊处理了，目前这个版本采取的办法就成了一个任务始终在变化。
/// 
/// </summary>
public class MissionManager : MonoBehaviour {
	
	public static MissionManager Instance;
	
	Dictionary<string, MissionBase> m_mbs = new Dictionary<string, MissionBase>();	//!< 所有任务，包括已经领取的
	
	/// <summary>
	/// Rotation offsets start at a random value from 0 to 15, so the first hero picked varies; each
	/// publish pre-increments them.
	/// </summary>
	int m_gen_counter = Random.Range(0, 16);
	int m_adv_counter = Random.Range(0, 16);
	
	public Dictionary<string, MissionBase> Missions
	{
		get
		{
			return m_mbs;
		}
	}
	
	void Awake () 
	{
		Instance = this;
		
		// 订阅玩家的任务数据变化事件
		PlayerInfo.OnMissionUpdate += OnMissionUpdate;
		PlayerInfo.OnMissionComplete += OnMissionComplete;
	}
	
	void OnDestroy()
	{
		Instance = null;
		
		// 用完就反订阅
		PlayerInfo.OnMissionUpdate -= OnMissionUpdate;
		PlayerInfo.OnMissionComplete -= OnMissionComplete;
	}
	
	// Use this for initialization
	void Start () 
	{
		// 实例化每一个任务控制器
		bool repeat_old_gen = false;
		bool repeat_old_adv = false;
		// Targets and rewards are written into the shared MissionDB records in memory, so they are
		// rebuilt here from each record's Bias with the same formulas.
		foreach(PlayerInfo.MissionInfo min in PlayerInfo.Instance.MissionInfos.Values)
		{
			MissionDB.Mission ms = MissionDB.Instance.FindMission(min.Key);
			LoadMission(min.Key);
			if(min.Key.IndexOf("Gen") == 0)
			{
				ms.Target = GetRepeatTarget(min.Bias);		// 修改任务目标
				ms.RewardValue[0] = GetRepeatReward(min.Bias);
				
				repeat_old_gen = true;
			}
			if(min.Key.IndexOf("Adv") == 0)
			{
				ms.Target = GetRepeatTarget(min.Bias);		// 修改任务目标
				ms.RewardValue[0] = GetRepeatReward(min.Bias);
				
				repeat_old_adv = true;
			}
		}
		
		if(!repeat_old_gen)
		{
			PublicRepeatGen();
		}
		
		if(!repeat_old_adv)
		{
			PublicRepeatAdv();
		}

		// 探索任务的分发：
		// 任务定义为指定了NextMissionKey的一组任务
		
		List<string> list = new List<string>();
		// A chain head is an Exp mission with no PrevMission. It is published only if no mission
		// along its NextMission links is already in the player's records, so a partly done chain
		// is not restarted. The walk stops when FindMission returns null.
		foreach(MissionDB.Mission chain_head in MissionDB.Instance.Missions)
		{
			if(chain_head.Cate == "Exp" && chain_head.PrevMission == null)
			{
				// 首领任务

				bool hold = false;
				MissionDB.Mission link = chain_head;
				while(link != null)
				{
					if(PlayerInfo.Instance.MissionInfos.ContainsKey(link.Key))
					{
						hold = true;
						break;
					}
					
					link = MissionDB.Instance.FindMission(link.NextMission);
				}
				
				if(hold == false)
				{
					list.Add(chain_head.Key);
				}
			}
		}
		
		foreach(string k in list)
		{
			PublicExploreMission(k);
		}
    }
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public bool HasMissionForTake(string cate)
	{
		foreach(PlayerInfo.MissionInfo min in PlayerInfo.Instance.MissionInfos.Values)
		{
			MissionDB.Mission ms = MissionDB.Instance.FindMission(min.Key);
			if(min.IsComplete && !min.IsTake)
			{
				// An empty cate matches every category.
				if(cate == string.Empty || ms.Cate == cate)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Load the specified k.
	/// 加载一条任务
	/// </summary>
	/// <param name="k">K.</param>
	private void LoadMission(string k)
	{
		MissionDB.Mission ms = MissionDB.Instance.FindMission(k);
		// The component type comes from the database ClassName, and Create must follow so the
		// mission reads its record; an existing map entry for the key is overwritten.
		MissionBase mb = (MissionBase)gameObject.AddComponent(ms.ClassName);
		mb.Create(k);
		
        m_mbs[mb.Proto.Key] = mb;
	}

	/// <summary>
	/// Publics the day mission.
	/// 公布一轮新的任务
	/// </summary>
	public void PublicDayMission()
	{
		// 缺项补齐
		foreach(MissionDB.Mission ms in MissionDB.Instance.Missions)
		{
			// Only Day missions without a live component are added, so a second call adds nothing
			// already present.
			if(ms.Cate == "Day" && !m_mbs.ContainsKey(ms.Key))
			{
				PlayerInfo.Instance.NewMission(ms.Key, 0, false, 0f);
								
				LoadMission(ms.Key);
			}
		}
	}
	
	/// <summary>
	/// Publics the explore mission.
	/// 公开一个探索任务
	/// </summary>
	/// <param name="k">K.</param>
	public void PublicExploreMission(string k)
	{
		PlayerInfo.Instance.NewMission(k, 0, false, 0f);
		
		LoadMission(k);
	}
	
	private int GetRepeatTarget(float rate)
	{
		// rate 0 gives 20, rate 0.4 gives 20 + round(1.2) * 10 = 30, and rate 1 gives 50.
		return 20 + Mathf.RoundToInt(rate * 30f / 10f) * 10;
	}
	
	private int GetRepeatReward(float rate)
	{
		// rate 0 gives 1000, rate 0.4 gives 1000 + 16 * 500 = 9000, and rate 1 gives 21000.
		return 1000 + Mathf.RoundToInt(rate * 4000f / 100f) * 500;
	}
	
	/// <summary>
	/// Publics the repeat gen.
	/// 下发一个Gen重复任务
	/// </summary>
	public void PublicRepeatGen()
	{
		// 找到所有解锁英雄
		// 找到其中所有Line类型的英雄
		// 把Line类型的英雄的ballkey做任务目标
		
		List<string> gen_hero_key_list = new List<string>();
		
		foreach(KeyValuePair<string, PlayerInfo.UnlockHeroInfo> hero in PlayerInfo.Instance.UnlockHeroInfos)
		{
			PartnerDB.Partner partner = PartnerDB.Instance.FindPartnerByBall(hero.Key);
			if(partner.BMode == Ball.BallMode.Item)
			{
				gen_hero_key_list.Add(partner.BallKey);
			}
		}
		
		// 目标
		string mission_key = gen_hero_key_list.Count == 0 ? "GenActionLineMulti" : "GenAction" + gen_hero_key_list[(++m_gen_counter) % gen_hero_key_list.Count];
		// The key is GenAction plus a ball key picked by rotation: counter 5 with three Item-mode
		// heroes becomes 6 and picks index 0. With none unlocked, GenActionLineMulti is used.
		MissionDB.Mission ms = MissionDB.Instance.FindMission(mission_key);
		// GEN 系列任务的目标比较特殊，他的目标要根据全局通关剩余度调整目标量的
		float prog = WorldDB.Instance.GetLevelProgress(PlayerInfo.Instance.ClearProgLevel);
		// prog scales both target and reward and is passed to NewMission; Param0 mirrors the
		// target as text for the description.
		ms.Target = GetRepeatTarget(prog);		// 修改任务目标
		ms.Param0 = ms.Target.ToString();
		ms.RewardValue[0] = GetRepeatReward(prog); // 给修改任务奖励
		
		PlayerInfo.Instance.NewMission(mission_key, 0, false, prog);
		
		// 添加
		LoadMission(mission_key);
	}
	
	/// <summary>
	/// Publics the repeat adv.
	/// 下发一个Adv重复任务
	/// </summary>
	public void PublicRepeatAdv()
	{
		// 找到所有解锁英雄
		// 找到其中所有ADV类型的英雄
		// 把ADV类型的英雄的ballkey做任务目标
		
		List<string> adv_hero_key_list = new List<string>();
		
		foreach(KeyValuePair<string, PlayerInfo.UnlockHeroInfo> hero in PlayerInfo.Instance.UnlockHeroInfos)
		{
			PartnerDB.Partner partner = PartnerDB.Instance.FindPartnerByBall(hero.Key);
			if(partner.BMode == Ball.BallMode.Effect)
			{
				adv_hero_key_list.Add(partner.BallKey);
			}
		}
		
		// 目标
		string mission_key = adv_hero_key_list.Count == 0 ? "AdvActionHamstring" : "AdvAction" + adv_hero_key_list[(++m_adv_counter) % adv_hero_key_list.Count];
		// Same as PublicRepeatGen but over heroes whose partner uses Effect ball mode, falling
		// back to AdvActionHamstring.
		MissionDB.Mission ms = MissionDB.Instance.FindMission(mission_key);

		// ADV 系列任务的目标比较特殊，他的目标要根据全局通关剩余度调整目标量的
		float prog = WorldDB.Instance.GetLevelProgress(PlayerInfo.Instance.ClearProgLevel);
		ms.Target = GetRepeatTarget(prog);		// 修改任务目标
		ms.Param0 = ms.Target.ToString();
		ms.RewardValue[0] = GetRepeatReward(prog); // 给修改任务奖励
		
		PlayerInfo.Instance.NewMission(mission_key, 0, false, prog);
		
		// 添加
		LoadMission(mission_key);
		
	}
	
	void OnMissionUpdate(string k)
	{
		MissionDB.Mission ms = MissionDB.Instance.FindMission(k);
		// Read before any deletion below, so the record still exists here.
		PlayerInfo.MissionInfo mi = PlayerInfo.Instance.MissionInfos[k];
		
		if(ms.Cate == "Repeat" && mi != null && mi.IsTake)
		{
			// 给重复任务更新
			// 给一些特殊的任务，一旦被领取就直接劣化一个
			// 通常是重复任务
			if(ms.Key.IndexOf("Gen") == 0)
			{
				// Component, map entry and player record are removed before the replacement is
				// published, so the rotation can land on the same key again without clashing.
				Destroy(m_mbs[k]);
				m_mbs.Remove(k);
				PlayerInfo.Instance.DelMission(k);

				PublicRepeatGen();
			}
			else if(ms.Key.IndexOf("Adv") == 0)
			{
				Destroy(m_mbs[k]);
				m_mbs.Remove(k);
				PlayerInfo.Instance.DelMission(k);
				
				PublicRepeatAdv();

			}
		}

		// Daily missions are dropped once taken; PublicDayMission recreates any missing Day
		// mission.
		if(ms.Cate == "Day" && mi != null && mi.IsTake)
		{
			// 每日任务清理，会住在第二天刷新
			Destroy(m_mbs[k]);
			m_mbs.Remove(k);
			PlayerInfo.Instance.DelMission(k);
		}
			
		// The next link is published first, and then only the player record of the taken one is
		// deleted.
		if(ms.Cate == "Exp" && mi != null && mi.IsTake && ms.NextMission != string.Empty)
		{
			// 探索任务下发
			
			PublicExploreMission(ms.NextMission);
			PlayerInfo.Instance.DelMission(k);
		}
	}

	void OnMissionComplete(string k)
	{
		// 直接实时启用UI显示
		MissionBase mb = null;
		if(Missions.TryGetValue(k, out mb))
		{
			// Only repeat missions get this immediate two-second notice, placed at y 450.
			if(mb.Proto.Cate == "Repeat")
			{
				UI_MsgBox mb_ui = Common.Instance.MsgBox(mb.GetDescText() + " " + Localization.instance.Get("Mission_Complete"), 2f);
				mb_ui.RootOffset.transform.localPosition = new Vector3(0f, 450f, 0f);
			}
		}
	}
}
