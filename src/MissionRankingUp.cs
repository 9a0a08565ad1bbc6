/*
 * Counts cities where the player newly enters the first three members of that city's star group.
 * Create records cities where the player already holds such a place without counting them. Each
 * group update for a newly qualifying city adds one and records it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 锦标赛排名上升
/// </summary>
public class MissionRankingUp : MissionBase {
	
	/// <summary>
	/// Used as a set of city keys; entries are never removed, so a city counts at most once, even
	/// after dropping out and returning.
	/// </summary>
	Dictionary<string, string> m_is_in_flag = new Dictionary<string, string>();
	
	public override void Create(string k)
	{
		base.Create(k);

		foreach(PlayerInfo.CityStarGroupInfo csg in PlayerInfo.Instance.CityStarGroupInfos.Values)
		{
			if(csg.Members == null) continue;
			
			// && binds tighter than ||, so each line is one complete bounds-and-null-checked test
			// of slot 0, 1 or 2.
			if(csg.Members.Count > 0 && csg.Members[0] != null && csg.Members[0].IsPlayer ||
			   csg.Members.Count > 1 && csg.Members[1] != null && csg.Members[1].IsPlayer ||
				csg.Members.Count > 2 && csg.Members[2] != null && csg.Members[2].IsPlayer)
			{
				m_is_in_flag.Add(csg.City, csg.City);
			}
		}
			
		PlayerInfo.OnUpdateCSG += OnUpdateCSG;
	}
	
	void OnDestroy()
	{
		PlayerInfo.OnUpdateCSG -= OnUpdateCSG;
	}
	
	void Update()
	{
		
	}
	
	private void OnUpdateCSG(string k)
	{
		PlayerInfo.CityStarGroupInfo csg = PlayerInfo.Instance.CityStarGroupInfos[k];
		
		if(csg.Members == null) return;
		
		if(csg.Members.Count > 0 && csg.Members[0] != null && csg.Members[0].IsPlayer ||
		   csg.Members.Count > 1 && csg.Members[1] != null && csg.Members[1].IsPlayer ||
			csg.Members.Count > 2 && csg.Members[2] != null && csg.Members[2].IsPlayer)
		{
			if(!m_is_in_flag.ContainsKey(k))
			{
				Progress++;
				m_is_in_flag.Add(k, k);
			}
		}
	}
}
