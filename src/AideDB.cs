/*
 * Keeps the editor-authored list of aide records, each tied to a vehicle and a rank, and answers
 * lookups on it. The add, remove and update methods edit only the serialized list, while GetAide
 * reads a dictionary copied from that list once in Start. Static helpers turn an aide's base stats
 * and a boost count into effective values. They also find which aide of a vehicle the player has
 * reached by checking PlayerInfo's owned aides.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class AideDB : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the static vehicle helpers read it, so they need a
	/// live instance.
	/// </summary>
	public static AideDB Instance;

	[SerializeField()]
	[HideInInspector()]
	private List<Aide> m_aides = new List<Aide>();
	
	private Dictionary<string, Aide> m_dic_aides = new Dictionary<string, Aide>();
	
	[System.Serializable()]
	public class Aide
	{
		public string Key = string.Empty;
		public int Rank = 1;
		public float ScoreBias = 1.0f;
		public float BasicDamage = 10.0f;
		public float BoostDamageBias = 1.0f;
		
		public string VehicleKey;
		public string TextureKey;
		
		
		
		public float BasicCrit;
		public float BoostCritBias;

		public float BasicSlow = 0;
		public float BoostSlowBias = 0;
		
		public float BasicRageScale;
		public float BoostRageScaleBias;
		
		public float BasicEngIncre;
		public float BoostEngIncreBias;

		
		public float BasicEasyDamage;
		public float BoostEasyDamageBias;
		
		public float BasicReactDamage;
		public float BoostReactDamageBias;
	}
	
	public static int AideRankMax = 4;
	public static float AideLevelupDamageScale = 0.5f;
	public static int[] AideLevelupEnergy = new int[] {200, 1000, 4000, 10000};
	
	
	
	
	/// <summary>
	/// Each stat getter is linear in boost: the base plus boost times the matching bias. With
	/// BasicDamage 10, BoostDamageBias 1 and boost 3, GetDamage returns 13; boost 0 returns the
	/// base value.
	/// </summary>
	public static float GetDamage(Aide ad, int boost)
	{
		return ad.BasicDamage + boost * ad.BoostDamageBias;
	}
	
	public static float GetCrit(Aide ad, int boost)
	{
		return ad.BasicCrit + boost * ad.BoostCritBias;
	}
	
	public static float GetSlow(Aide ad, int boost)
	{
		return ad.BasicSlow + boost * ad.BoostSlowBias;
	}
	
	public static float GetRageScale(Aide ad, int boost)
	{
		return ad.BasicRageScale + boost * ad.BoostRageScaleBias;
	}
	
	public static float GetEngIncre(Aide ad, int boost)
	{
		return ad.BasicEngIncre + boost * ad.BoostEngIncreBias;
	}
	
	public static float GetEasyDamage(Aide ad, int boost)
	{
		return ad.BasicEasyDamage + boost * ad.BoostEasyDamageBias;
	}
	
	public static float GetReactDamage(Aide ad, int boost)
	{
		return ad.BasicReactDamage + boost * ad.BoostReactDamageBias;
	}

	
	
	public List<Aide> Aides
	{
		get { return m_aides; }
	}
	
	void Awake()
	{
		Instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		BuildDictionary();
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	
	/// <summary>
	/// Refuses a record whose key is already in the list, then re-sorts so the list stays ordered
	/// by key.
	/// </summary>
	public bool AddAide(Aide area)
	{
		if(FindAide(area.Key) != null)
		{
			return false;
		}
		
		m_aides.Add(area);
		
		m_aides.Sort(new System.Comparison<Aide>(CompareAideByKey));
		
		return true;
	}
	
	/// <summary>
	/// The key check passes for any stored aide with that key, but List.Remove matches by
	/// reference, so the stored instance must be passed for anything to be removed.
	/// </summary>
	public bool RemoveAide(Aide area)
	{
		if(FindAide(area.Key) == null)
		{
			return false;
		}
		
		m_aides.Remove(area);
		
		return true;
	}
	
	public bool UpdateAide(Aide area)
	{
		for(int i=0; i<m_aides.Count; i++)
		{
			if(m_aides[i].Key == area.Key)
			{
				m_aides[i] = area;
				
				m_aides.Sort(new System.Comparison<Aide>(CompareAideByKey));
				
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Reads the dictionary, so it sees only aides present when Start ran; FindAide scans the list
	/// and sees later edits.
	/// </summary>
	public Aide GetAide(string key)
	{
		if(!m_dic_aides.ContainsKey(key))
		{
			return null;
		}
		
		return m_dic_aides[key];
	}
	
	public Aide FindAide(string key)
	{
		foreach(Aide area in Aides)
		{
			if(area.Key == key)
			{
				return area;
			}
		}
		
		return null;
	}
	
	public Aide FindAideForVehicle(string vk, int r)
	{
		foreach(Aide area in Aides)
		{
			if(area.VehicleKey == vk && area.Rank == r)
			{
				return area;
			}
		}
		
		return null;
	}
	
	public int GetAideIndex(string key)
	{
		for(int i=0; i<Aides.Count; i++)
		{
			if(Aides[i].Key == key)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	
	/// <summary>
	/// Dictionary.Add throws on a repeated key, so the serialized list must hold unique keys.
	/// </summary>
	private void BuildDictionary()
	{
		m_dic_aides.Clear();
		
		foreach(Aide area in m_aides)
		{
			m_dic_aides.Add(area.Key, area);
		}
	}
	
	public void ActActivityDouble()
	{
		string des = "Activity_AD";
		PlayerInfo.Instance.SetFlags(des, System.DateTime.Now.ToString());
	}
	
	/// <summary>
	/// Returns the configured activity length minus the seconds since the stored time: with
	/// ActivitySoleDoubleTime 3600 and 600 seconds passed, 3000. It returns 0 when no flag exists
	/// and goes negative once the time has run out.
	/// </summary>
	public int GetActivityDoubleSec()
	{
		string des = "Activity_AD";
		
		if(!PlayerInfo.Instance.Flags.ContainsKey(des))
		{
			return 0;
		}
		
		System.DateTime dt = System.DateTime.Parse(PlayerInfo.Instance.Flags[des]);
		
		return AideCfg.Inst.ActivitySoleDoubleTime - (int)(System.DateTime.Now - dt).TotalSeconds;
	}
	
	private static int CompareAideByKey(Aide sk0, Aide sk1)
	{
		return string.Compare(sk0.Key, sk1.Key);
	}
	
	public static string FindVehicleReachMaxTex (string k)
	{
		return Instance.FindAide(FindVehicleReachMaxKey(k)).TextureKey;
	}
	/// <summary>
	/// Places the vehicle's aide keys in an array indexed by Rank. It then walks up from index 0
	/// while the player's AideInfos holds each key and returns the last owned one. Example: ranks 0
	/// and 1 owned but not 2 gives keys[1]. If index 0 is not owned, keys[0] is still returned.
	/// </summary>
	public static string FindVehicleReachMaxKey(string k)
	{
		string[] keys = new string[AideRankMax];
		
		foreach(Aide aide in Instance.Aides)
		{
			if(aide.VehicleKey == k)
			{
				keys[aide.Rank] = aide.Key;
			}
		}
		
		int index = 0;
		for(int i = 0; i < keys.Length; i++)
		{
			bool reach = PlayerInfo.Instance.AideInfos.ContainsKey(keys[i]);
			if(!reach)
			{
				break;
			}
			
			index = i;
		}
		
		return keys[index];
	}
	
	public static int FindVehicleReachMaxRank(string k)
	{
		Aide aide = Instance.FindAide(FindVehicleReachMaxKey(k));
		return aide.Rank;
	}
	
	public static string FindAideByVehicle(string k, int r)
	{
		foreach(Aide aide in Instance.Aides)
		{
			if(aide.VehicleKey == k && aide.Rank == r)
			{
				return aide.Key;
			}
		}
		
		return string.Empty;
	}
}
