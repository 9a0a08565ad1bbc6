/*
 * Stores the editor-authored mission list and links missions into chains through their NextMission
 * keys. Start first copies the list into a key dictionary. It then looks up the mission that each
 * NextMission names and sets that mission's PrevMission back, so BuildDictionary must come before
 * the linking loop. The add, remove and update methods change only the list, not the dictionary or
 * the links.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class MissionDB : MonoBehaviour
{
	public static MissionDB Instance;
	
	[SerializeField()]
	[HideInInspector()]
	private List<Mission> m_missions = new List<Mission>();
	
	private Dictionary<string, Mission> m_dic_missions = new Dictionary<string, Mission>();
	
	[System.Serializable()]
	public class Mission
	{
		public string Key = string.Empty;
		public string Cate = string.Empty;
		public string ClassName = string.Empty;
		public string IconKey = string.Empty;
		public string AtlasKey = string.Empty;
		public string Param0 = string.Empty;
		public string Param1 = string.Empty;
		public int Target;
		public string[] RewardCate;
		public int[] RewardValue;
		
		public string NextMission = string.Empty;
		
		/// <summary>
		/// Private and unmarked, so Unity does not serialize it; Start rebuilds it each run.
		/// </summary>
		private Mission m_prev;
		public Mission PrevMission
		{
			get { return m_prev; }
			set{ m_prev = value; }
		}
	}
	
	public List<Mission> Missions
	{
		get { return m_missions; }
	}
	
	void Awake()
	{
		Instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		BuildDictionary();
		
		foreach(Mission mis in m_missions)
		{
			Mission prev = null;
			// The mission found here is the successor named by NextMission, despite the variable
			// name. A key that matches nothing leaves it null and no link is made. NextMission
			// must not be null, since TryGetValue throws on a null key.
			m_dic_missions.TryGetValue(mis.NextMission, out prev);
			
			if(prev != null)
			{
				prev.PrevMission = mis;
			}
		}
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	
	public bool AddMission(Mission ms)
	{
		if(FindMission(ms.Key) != null)
		{
			return false;
		}
		
		m_missions.Add(ms);
		
		m_missions.Sort(new System.Comparison<Mission>(CompareMissionByKey));
		
		return true;
	}
	
	public bool RemoveMission(Mission ms)
	{
		if(FindMission(ms.Key) == null)
		{
			return false;
		}
		
		m_missions.Remove(ms);
		
		return true;
	}
	
	public bool UpdateMission(Mission ms)
	{
		for(int i=0; i<m_missions.Count; i++)
		{
			if(m_missions[i].Key == ms.Key)
			{
				m_missions[i] = ms;
				
				m_missions.Sort(new System.Comparison<Mission>(CompareMissionByKey));
				
				return true;
			}
		}
		
		return false;
	}
	
	public Mission GetMission(string key)
	{
		if(!m_dic_missions.ContainsKey(key))
		{
			return null;
		}
		
		return m_dic_missions[key];
	}
	
	public Mission FindMission(string key)
	{
		foreach(Mission ms in Missions)
		{
			if(ms.Key == key)
			{
				return ms;
			}
		}
		
		return null;
	}
	
	public int GetMissionIndex(string key)
	{
		for(int i=0; i<Missions.Count; i++)
		{
			if(Missions[i].Key == key)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	private void BuildDictionary()
	{
		m_dic_missions.Clear();
		
		foreach(Mission ms in m_missions)
		{
			m_dic_missions.Add(ms.Key, ms);
		}
	}
	
	private static int CompareMissionByKey(Mission sk0, Mission sk1)
	{
		return string.Compare(sk0.Key, sk1.Key);
	}
	
	
	/// <summary>
	/// Builds one repeat mission for each item ball type and each effect ball type. It casts 0
	/// through count-1 to the enum, which assumes the values run contiguously from 0. It appends
	/// without AddMission's duplicate check or sort, so a second call adds repeated keys that make
	/// BuildDictionary's Add throw.
	/// </summary>
	public void FillHeroMission()
	{
		for(int i=0; i < System.Enum.GetValues(typeof(Ball.ItemBallType)).Length; i++)
		{
			Ball.ItemBallType type = (Ball.ItemBallType)i;
			
			Mission mis = new Mission();
			mis.Cate = "Repeat";
			mis.Key = "GenAction" + type.ToString();
			mis.AtlasKey = "AtlasBalls";
			mis.IconKey = type.ToString();
			mis.Param0 = "20";
			mis.Target = 20;
			
			mis.RewardCate = new string[1];
			mis.RewardCate[0] = "GP";
			mis.RewardValue = new int[1];
			mis.RewardValue[0] = 1000;
			
			m_missions.Add(mis);
		}
		
		for(int i=0; i < System.Enum.GetValues(typeof(Ball.EffectBallType)).Length; i++)
		{
			Ball.EffectBallType type = (Ball.EffectBallType)i;
			
			Mission mis = new Mission();
			mis.Cate = "Repeat";
			mis.Key = "AdvAction" + type.ToString();
			mis.AtlasKey = "AtlasBalls";
			mis.IconKey = type.ToString();
			mis.Param0 = "20";
			mis.Target = 20;
			
			mis.RewardCate = new string[1];
			mis.RewardCate[0] = "GP";
			mis.RewardValue = new int[1];
			mis.RewardValue[0] = 1000;
			
			m_missions.Add(mis);
		}
	}
}
