/*
 * Holds the hero partner records, each bound to one item ball or one effect ball, plus static
 * formulas for ball power. BuildDictionary, run from Start, indexes partners by key. It also fills
 * the static bullet-count and power-bias tables that the power formulas read, so those formulas
 * throw until a PartnerDB has started. GetBallKeyRandom picks ball keys for a camp using
 * PlayerInfo's powers and unlocks. CanUpgrade checks a ball's rank, power and owned stuff against
 * PartnerCfg's tables.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class PartnerDB : MonoBehaviour
{
	public static PartnerDB Instance;
	
	public static string BoostStuffStr = "MB";
	
	public static Dictionary<string, float> BulletCount = new Dictionary<string, float>();
	public static Dictionary<string, float> BallPowerBias = new Dictionary<string, float>();
	
	/// <summary>
	/// Grows linearly from rank 1: LineMulti, with bias 3.2, gives 6.4 at rank 3, and any ball
	/// gives 0 at rank 1.
	/// </summary>
	public static float GetPowerBias(string k, int r)
	{
		float re = BallPowerBias[k] * (r - 1);
		
		return re;
	}
	
	/// <summary>
	/// Multiplies the rank bias by the bullet count and adds a fixed term of bias times 12.5:
	/// LineMulti at rank 3 gives 6.4 * 3 + 40 = 59.2. k must be an item ball name, since
	/// BulletCount has no effect ball entries.
	/// </summary>
	public static float GetBallItemPowerResult(string k, int r)
	{
		float a = GetPowerBias(k, r);
		
		return a * BulletCount[k] + BallPowerBias[k] * 25.0f / 2.0f;
	}
	
	/// <summary>
	/// Effect balls start from 100: Poison at rank 3 gives 10 * 2 + 100 = 120.
	/// </summary>
	public static float GetBallEffectPowerResult(string k, int r)
	{
		float a = GetPowerBias(k, r);
		
		return a + 100.0f;
	} 
	
	[SerializeField()]
	[HideInInspector()]
	private List<Partner> m_partners = new List<Partner>();
	
	private Dictionary<string, Partner> m_dic_partners = new Dictionary<string, Partner>();
	
	[System.Serializable()]
	public class Partner
	{
		public string Key;
		public int Grade;
		public string Camp;
		
		public Ball.BallMode BMode;
		public Ball.ItemBallType ItemBall;
		public Ball.EffectBallType EffectBall;
		
		public string Name
		{
			get { return Localization.instance.Get("Hero_" + Key); }
		}
		
		public string BallName
		{
			get { return Localization.instance.Get("Hero_Ball_" + Key); }
		}
		
		public string Describ
		{
			get { return Localization.instance.Get("Hero_Func_" + Key); }
		}
		
		public string BallKey
		{
			// Picks the enum name for whichever ball the mode selects; this is the key used by
			// PlayerInfo lookups and the power tables.
			get { return BMode == Ball.BallMode.Item ? ItemBall.ToString() : EffectBall.ToString(); }
		}
		
		public string GrowBallDialog
		{
			get { return Localization.instance.Get("Hero_Func_" + Key); }
		}
	}
	
	public List<Partner> Partners
	{
		get { return m_partners; }
	}
	
	void Awake()
	{
		Instance = this;
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
	
	// Use this for initialization
	void Start ()
	{
		BuildDictionary();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// Camp A accepts every partner. An unlocked ball with lower power than the current minimum
	/// becomes the new minimum and is kept out of keys; every other ball goes into keys. Keys are
	/// then read in wrapped order from a random start below Partners.Count: with 3 keys and start
	/// 4, the indices are 1, 2 and 0.
	/// </summary>
	public List<string> GetBallKeyRandom(int count, string camp)
	{
		float minv = 2147483640;
		string minKey = string.Empty;
		
		List<string> keys = new List<string>();
		
		foreach(Partner partner in Partners)
		{
			if(camp != partner.Camp && camp != "A")
			{
				continue;
			}
			
			float vv = PlayerInfo.Instance.GetBallPower(partner.BallKey);
			
			if(vv < minv && PlayerInfo.Instance.UnlockHeroInfos.ContainsKey(partner.BallKey))
			{
				minv = vv;
				minKey = partner.BallKey;
				continue;
			}
			
			keys.Add(partner.BallKey);
		}
		
		int idx = UnityEngine.Random.Range(0, Partners.Count);
		
		List<string> rets = new List<string>();
		
		// The owned ball comes first, when the camp has one.
		if(minKey != string.Empty)
			rets.Add(minKey);
		
		for(int i=idx; i<idx+keys.Count; i++)
		{
			rets.Add(keys[i % keys.Count]);
			
			// Stops once the result holds count keys, counting the minimum-power key when present;
			// with no keys the loop does not run at all.
			if(rets.Count >= count)
			{
				break;
			}
		}
		
		return rets;
	}
	
	public bool AddPartner(Partner partner)
	{
		if(FindPartner(partner.Key) != null)
		{
			return false;
		}
		
		m_partners.Add(partner);
		
		m_partners.Sort(new System.Comparison<Partner>(ComparePartnerByID));
		
		return true;
	}
	
	public bool RemovePartner(Partner partner)
	{
		if(FindPartner(partner.Key) == null)
		{
			return false;
		}
		
		m_partners.Remove(partner);
		
		return true;
	}
	
	public bool UpdatePartner(Partner partner)
	{
		for(int i=0; i<m_partners.Count; i++)
		{
			if(m_partners[i].Key == partner.Key)
			{
				m_partners[i] = partner;
				
				m_partners.Sort(new System.Comparison<Partner>(ComparePartnerByID));
				
				return true;
			}
		}
		
		return false;
	}
	
	public Partner GetPartner(string key)
	{
		if(!m_dic_partners.ContainsKey(key))
		{
			return null;
		}
		
		return m_dic_partners[key];
	}
	
	public Partner FindPartner(string key)
	{
		foreach(Partner partner in Partners)
		{
			if(partner.Key == key)
			{
				return partner;
			}
		}
		
		return null;
	}
	
	public int GetPartnerIndex(string key)
	{
		for(int i=0; i<Partners.Count; i++)
		{
			if(Partners[i].Key == key)
			{
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// Compares k with the enum name of the ball the partner's mode selects, so item and effect
	/// names are both searched with one string.
	/// </summary>
	public Partner FindPartnerByBall(string k)
	{
		for(int i=0; i<Partners.Count; i++)
		{
			if(Partners[i].BMode == Ball.BallMode.Item && Partners[i].ItemBall.ToString() == k)
			{
				return Partners[i];
			}
			
			if(Partners[i].BMode == Ball.BallMode.Effect && Partners[i].EffectBall.ToString() == k)
			{
				return Partners[i];
			}
		}
		
		return null;
	}
	
	public Partner FindPartnerByItemBall(Ball.ItemBallType t)
	{
		for(int i=0; i<Partners.Count; i++)
		{
			if(Partners[i].BMode == Ball.BallMode.Item && Partners[i].ItemBall == t)
			{
				return Partners[i];
			}
		}
		
		return null;
	}
	
	public Partner FindPartnerByEffectBall(Ball.EffectBallType t)
	{
		for(int i=0; i<Partners.Count; i++)
		{
			if(Partners[i].BMode == Ball.BallMode.Effect && Partners[i].EffectBall == t)
			{
				return Partners[i];
			}
		}
		
		return null;
	}
	
	private void BuildDictionary()
	{
		m_dic_partners.Clear();
		
		foreach(Partner partner in m_partners)
		{
			m_dic_partners.Add(partner.Key, partner);
		}
		
		// Static tables written through the indexer, so repeated Start calls overwrite entries
		// instead of throwing.
		BulletCount[Ball.ItemBallType.LineArea.ToString()] = 1.0f;
		BulletCount[Ball.ItemBallType.LineMulti.ToString()] = 3.0f;
		BulletCount[Ball.ItemBallType.LinePenetrate.ToString()] = 1.0f;
		BulletCount[Ball.ItemBallType.CurveArea.ToString()] = 1.0f;
		BulletCount[Ball.ItemBallType.CurveMulti.ToString()] = 5.0f;
		BulletCount[Ball.ItemBallType.CurvePenetrate.ToString()] = 1.0f;
		BulletCount[Ball.ItemBallType.TraceArea.ToString()] = 1.0f;
		BulletCount[Ball.ItemBallType.TraceMulti.ToString()] = 5.0f;
		BulletCount[Ball.ItemBallType.TracePenetrate.ToString()] = 5.0f;
		
		BallPowerBias[Ball.ItemBallType.LineArea.ToString()] = 5.6f;
		BallPowerBias[Ball.ItemBallType.LineMulti.ToString()] = 3.2f;
		BallPowerBias[Ball.ItemBallType.LinePenetrate.ToString()] = 4.0f;
		BallPowerBias[Ball.ItemBallType.CurveArea.ToString()] = 12.0f;
		BallPowerBias[Ball.ItemBallType.CurveMulti.ToString()] = 2.88f;
		BallPowerBias[Ball.ItemBallType.CurvePenetrate.ToString()] = 3.2f;
		BallPowerBias[Ball.ItemBallType.TraceArea.ToString()] = 8.0f;
		BallPowerBias[Ball.ItemBallType.TraceMulti.ToString()] = 1.6f;
		BallPowerBias[Ball.ItemBallType.TracePenetrate.ToString()] = 2.88f;
		
		BallPowerBias[Ball.EffectBallType.AmmorBreak.ToString()] = 10.0f;
		BallPowerBias[Ball.EffectBallType.Blood.ToString()] = 10.0f;
		BallPowerBias[Ball.EffectBallType.Crazy.ToString()] = 10.0f;
		BallPowerBias[Ball.EffectBallType.Dizzy.ToString()] = 10.0f;
		BallPowerBias[Ball.EffectBallType.ExplodeCorpse.ToString()] = 10.0f;
		BallPowerBias[Ball.EffectBallType.Hamstring.ToString()] = 10.0f;
		BallPowerBias[Ball.EffectBallType.Poison.ToString()] = 10.0f;
		BallPowerBias[Ball.EffectBallType.Stone.ToString()] = 10.0f;
		BallPowerBias[Ball.EffectBallType.Translate.ToString()] = 10.0f;
	}
	
	private static int ComparePartnerByID(Partner sk0, Partner sk1)
	{
		return string.Compare(sk0.Key, sk1.Key);
	}
	
	/// <summary>
	/// k must name some partner's ball, since the result is dereferenced. Rank 0 returns false.
	/// Otherwise, if BallBoostToPower[r-1] exceeds the current power, three stuff of rank 99 for
	/// this ball are needed. If not, the boost stuff at this rank must reach BallBoostSpend[r-1].
	/// Example: at rank 2 with power 10 the rank-99 stuff is checked; with power 20 it needs at
	/// least 5 boost stuff of rank 2.
	/// </summary>
	public bool CanUpgrade(string k)
	{
		PartnerDB.Partner pn = Instance.FindPartnerByBall(k);
		
		int r = 0;
		float p = 0;
		if(pn.BMode == Ball.BallMode.Item)
		{
			// The rank and power arrays are indexed by the enum's numeric value.
			r = PlayerInfo.Instance.ItemBallRanks[(int)pn.ItemBall];
			p = PlayerInfo.Instance.ItemBallPowers[(int)pn.ItemBall];
		}
		else
		{
			r = PlayerInfo.Instance.EffectBallRanks[(int)pn.EffectBall];
			p = PlayerInfo.Instance.EffectBallPowers[(int)pn.EffectBall];
		}
		
		if(r > 0)
		{
			if(PartnerCfg.Inst.BallBoostToPower[r-1] > p)
			{
				return PlayerInfo.Instance.GetStuffCountByRank(k, 99) >= 3;
			}
			else
			{
				return PlayerInfo.Instance.GetStuffCount(PartnerDB.BoostStuffStr, r) >= PartnerCfg.Inst.BallBoostSpend[r-1];
			}
		}
				
		return false;
	}
}
