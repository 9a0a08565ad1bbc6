/*
 * Holds static game tuning values: fixed costs, timers and reward tables, some set inline and the
 * rest filled in Awake. Awake also maps ball-type names to the city and level that unlock that
 * hero. It then installs a fresh PlayerInfo singleton, so it has to run before code that reads
 * player state. The two spend getters combine these tables with PlayerInfo counters.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalDataProvoider : MonoBehaviour
{
	public static LocalDataProvoider Instance;
	
	public static int VehicleBuffBias = 10;
	
	public static int DayMissionUpdateSec = 82800;
	
	public static int CSGRewardSec = 43200;
	public static int[] RewardCSGTable;
	public static int[] StrFillSpend = new int[] {50, 50, 100, 100, 200};
	public static int StrRevInterval = 300;
	public static int RewardFirstCSG;
	
	public static int[] SecretRefreshSpend = new int[] {50, 50, 100, 100, 200};

	public static int[] RewardPassCity;

	public static int GameHourUnitScore = 1000;
	public static int GameHourUnitGem = 20;
	
	/// <summary>
	/// Uses the fill count as an index, clamped to the last entry: counts 0 and 1 cost 50, 2 and 3
	/// cost 100, and 4 or more cost 200.
	/// </summary>
	public static int GetStrFillSpend()
	{
		return LocalDataProvoider.StrFillSpend[Mathf.Min(LocalDataProvoider.StrFillSpend.Length-1, PlayerInfo.Instance.StrFillTimes)];
	}
	
	/// <summary>
	/// Same clamped lookup, driven by the goods refresh count.
	/// </summary>
	public static int GetSecretRefreshSpend()
	{
		return LocalDataProvoider.SecretRefreshSpend[Mathf.Min(LocalDataProvoider.SecretRefreshSpend.Length-1, PlayerInfo.Instance.GoodsInfos.RefreshCount)];
	}
	
	public static int GemblePlaySec = 43200;
	
	public static int PetUnlockExpGP = 1000;
	public static int PetUnlockExpCP = 50;
	public static int PetFeedCount = 5;
	public static int PetFeedTime = 43200;
	
	
	public class HeroUnlockInfo
	{
		public string City;
		public string Level;
		
		public HeroUnlockInfo(string city, string level)
		{
			City = city;
			Level = level;
		}
	}
	
	/// <summary>
	/// Static, so entries outlive any one instance. Awake writes through the indexer, which
	/// overwrites rather than throws on a repeat run. Item and effect ball names share this map, so
	/// a name present in both enums keeps only the later entry.
	/// </summary>
	private static Dictionary<string, HeroUnlockInfo> m_hero_unlock_infos = new Dictionary<string, HeroUnlockInfo>();
	
	public static Dictionary<string, HeroUnlockInfo> HeroUnlockInfos
	{
		get { return m_hero_unlock_infos; }
	}
	
	public static string[] BallBoostLimitByCity;
	
	public static int[] ShareGainCSG;
	
	public static int ShareGainACH;
	
	
	void Awake()
	{
		Instance = this;
		
		RewardCSGTable = new int[10];
		
		RewardCSGTable[0] = 10000;
		RewardCSGTable[1] = 9000;
		RewardCSGTable[2] = 8500;
		RewardCSGTable[3] = 8000;
		RewardCSGTable[4] = 7500;
		
		RewardCSGTable[5] = 7000;
		RewardCSGTable[6] = 6500;
		RewardCSGTable[7] = 6000;
		RewardCSGTable[8] = 5500;
		RewardCSGTable[9] = 5000;
		
		RewardFirstCSG = 5;
		
		BallBoostLimitByCity = new string[3];
		BallBoostLimitByCity[0] = "DJS";
		BallBoostLimitByCity[1] = "JT";
		BallBoostLimitByCity[2] = "WS";
		
		
		
		RewardPassCity = new int[16];
		
		for(int i=0; i<RewardPassCity.Length; i++)
		{
			// Rounds (10000 + 6000 * i squared) / 2700 to a whole number, then multiplies by 100.
			// For i = 0 this is 3.70, giving 400; i = 1 gives 5.93, so 600; i = 2 gives 12.59, so
			// 1300; i = 15 gives 50400.
			RewardPassCity[i] = Mathf.RoundToInt((10000 + 6000 * Mathf.Pow(i, 2.0f)) / 2700) * 100;
		}
		
		ShareGainCSG = new int[17];
		
		for(int i=0; i<ShareGainCSG.Length; i++)
		{
			// Rises by 10000 per index, from 10000 at index 0 to 160000 at index 15.
			ShareGainCSG[i] = 10000 + i * 10000;
		}
		
		// The last slot is reset to the base amount after the loop.
		ShareGainCSG[16] = 10000;
		
		ShareGainACH = 10000;
		
		// hero_unlock
		
		m_hero_unlock_infos[Ball.EffectBallType.Hamstring.ToString()] = new HeroUnlockInfo("THD", "03");
		m_hero_unlock_infos[Ball.EffectBallType.AmmorBreak.ToString()] = new HeroUnlockInfo("THD", "06");
		m_hero_unlock_infos[Ball.EffectBallType.Dizzy.ToString()] = new HeroUnlockInfo("THD", "08");
		
		m_hero_unlock_infos[Ball.ItemBallType.TraceMulti.ToString()] = new HeroUnlockInfo("DJS", "01");
		m_hero_unlock_infos[Ball.EffectBallType.Poison.ToString()] = new HeroUnlockInfo("DJS", "03");
		m_hero_unlock_infos[Ball.ItemBallType.LinePenetrate.ToString()] = new HeroUnlockInfo("DJS", "05");
		m_hero_unlock_infos[Ball.EffectBallType.Crazy.ToString()] = new HeroUnlockInfo("DJS", "07");
		
		m_hero_unlock_infos[Ball.ItemBallType.LineArea.ToString()] = new HeroUnlockInfo("XL", "01");
		m_hero_unlock_infos[Ball.EffectBallType.Stone.ToString()] = new HeroUnlockInfo("XL", "03");
		m_hero_unlock_infos[Ball.ItemBallType.TracePenetrate.ToString()] = new HeroUnlockInfo("XL", "05");
		m_hero_unlock_infos[Ball.EffectBallType.ExplodeCorpse.ToString()] = new HeroUnlockInfo("XL", "07");
		
		m_hero_unlock_infos[Ball.ItemBallType.CurvePenetrate.ToString()] = new HeroUnlockInfo("YC", "01");
		m_hero_unlock_infos[Ball.EffectBallType.Blood.ToString()] = new HeroUnlockInfo("YC", "03");
		m_hero_unlock_infos[Ball.ItemBallType.TraceArea.ToString()] = new HeroUnlockInfo("YC", "05");
		m_hero_unlock_infos[Ball.EffectBallType.Translate.ToString()] = new HeroUnlockInfo("YC", "07");
		
		// Runs on every Awake, so the PlayerInfo singleton is replaced by a new object each time.
		PlayerInfo.Instance = new PlayerInfo();
	}
	
	void OnDestroy()
	{
		Instance = null;
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
