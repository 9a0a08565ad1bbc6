/*
 * Holds the whole player profile as one shared object and persists it through an in-memory
 * dictionary of string keys and values, which is encrypted and written to a single file. Nearly
 * every setter follows the same path: update the field, mirror it into the cache dictionary with a
 * CacheSet call, write the file through DoAutoSave or an AutoSave check, then raise the matching
 * static event so other systems can react. Cache must fill the dictionary before Load can rebuild
 * the fields from it. Init instead seeds a fresh profile. Batch operations switch AutoSave off so
 * that many updates end in one write.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using UnityEngine;

public class PlayerInfo
{
    /// <summary>
    /// Progression record for one owned vehicle. The three-slot arrays are indexed by the boost or
    /// powerup index that SetVehicleBoostInfo and SetVehiclePowerupInfo receive, and both
    /// ActiveVehicle and Load keep them at exactly three entries.
    /// </summary>
    public class VehicleInfo
    {
        public bool IsFinalActive = false;
        public int FreeSkillCount = 0;

        public string Key = string.Empty;
        public float[] PowerupRanks = new float[3];
        public int[] BoostRanks = new int[3];
        public int LifeCount = 5;
        /// <summary>
        /// The default parses to a moment long past, so LifeRevCounter reports a very large count
        /// until UpdateVehicleLifeRevTS stores a real timestamp.
        /// </summary>
        public string LifeRevTS = "2000-1-1";
        public string WorkingAide = string.Empty;

        public VehicleInfo(string key)
        {
            Key = key;
            // Each vehicle's base aide key is the vehicle key with the suffix "_0". ActiveVehicle,
            // Load and CheckUnlockInfo all rely on this naming to find or create it.
            WorkingAide = key + "_0";
        }

        /// <summary>
        /// Whole seconds since LifeRevTS, measured on the local clock. The stamp is written with
        /// DateTime.ToString and read back with DateTime.Parse, and both use the current culture's
        /// format.
        /// </summary>
        public int LifeRevCounter
        {
            get { return (int)(DateTime.Now - DateTime.Parse(LifeRevTS)).TotalSeconds; }
        }
    }

    /// <summary>
    /// A timed vehicle buff: StartTime is the stamp it began at and LastSeccond is its length in
    /// seconds. NewVehicleBuffInfo persists it, and Load restores it only while time remains.
    /// </summary>
    public class VehicleBuffInfo
    {
        public string Key;
        public VehicleDB.BoostType Boost;
        public int Param;
        public string StartTime;
        public int LastSeccond;

        public VehicleBuffInfo(string k, VehicleDB.BoostType bt, int param, string st, int sec)
        {
            Key = k;
            Boost = bt;
            Param = param;
            StartTime = st;
            LastSeccond = sec;
        }

        /// <summary>
        /// Remaining seconds are the length minus the elapsed seconds, floored at zero. For
        /// example, a 300-second buff started 100 seconds ago gives 200, and one started 400
        /// seconds ago gives 0 rather than -100.
        /// </summary>
        public int RemainTime
        {
            get
            {
                DateTime dt = DateTime.Parse(StartTime);
                TimeSpan ts = DateTime.Now - dt;
                return Mathf.Max(0, LastSeccond - (int)ts.TotalSeconds);
            }
        }
    }

    /// <summary>
    /// StarMask holds one bit per star earned on the level, and star totals are its bit counts via
    /// Common.GetBitCount. ClearCount and ResetCount are daily counters that ResetLevelClearCount
    /// zeroes.
    /// </summary>
    public class LevelClearInfo
    {
        public string CityKey;
        public string LevelKey;
        public int StarMask;
        public int ClearCount;
        public int ResetCount;

        public LevelClearInfo(string city, string level, int sm, int cc, int rc)
        {
            CityKey = city;
            LevelKey = level;
            StarMask = sm;
            ClearCount = cc;
            ResetCount = rc;
        }
    }

    public class UnlockHeroInfo
    {
        public string Key;

        public UnlockHeroInfo(string k) { Key = k; }
    }

    public class UnlockMonsterInfo
    {
        public string Key;

        public UnlockMonsterInfo(string k) { Key = k; }
    }

    /// <summary>
    /// FinishStage is the highest stage reached and TakeCount the stage whose reward has been
    /// collected. A reward is pending while TakeCount is below FinishStage, which is what
    /// CanAchieveTake tests.
    /// </summary>
    public class AchieveInfo
    {
        public string Key;
        public int FinishStage;
        public int TakeCount;

        public int Param;

        /// <summary>
        /// Parameter order is key, stage, param, take, so callers must pass the param before the
        /// take count even though the fields are declared the other way round.
        /// </summary>
        public AchieveInfo(string k, int s, int p, int t) { Key = k; FinishStage = s; TakeCount = t; Param = p; }
    }

    public class AchieveStarInfo
    {
        public string Cate;
        public int Star;

        public AchieveStarInfo(string k, int s) { Cate = k; Star = s; }
    }

    public class MissionInfo
    {
        public string Key;
        public int Progress;
        public bool IsTake;
        public float Bias;

        public MissionInfo(string k, int prog, bool take, float bias) { Key = k; Progress = prog; IsTake = take; Bias = bias; }

        public bool IsComplete { get { return Progress >= MissionDB.Instance.FindMission(Key).Target; } }
    }

    /// <summary>
    /// Cooldown record for the magic stone. TakeTime is reset by SetMagicStoneTakeTimeNow and
    /// TakeCount by SetMagicStoneTakeCount, which ResetDayRecord sets back to zero each day.
    /// </summary>
    public class MagicStone
    {
        public int TakeCount = 0;
        public string TakeTime = "2000-01-01";

        public MagicStone() { }

        /// <summary>
        /// Seconds left equal WorldDB.MagicStoneTime minus the seconds elapsed since TakeTime,
        /// floored at zero, so a stone taken long ago reports 0.
        /// </summary>
        public int RemainSec
        {
            get
            {
                TimeSpan ts = DateTime.Now - DateTime.Parse(TakeTime);
                return Mathf.Max(0,WorldDB.MagicStoneTime - (int)ts.TotalSeconds);
            }
        }
    }

    /// <summary>
    /// TowerLevel is the current floor. TowerLevelMax only grows, through SetTowerLevel. FreeCount
    /// and ForceCount are daily allowances that AddLevelClearInfo consumes and ResetDayRecord
    /// restores.
    /// </summary>
    public class TowerInfo
    {
        public int TowerLevel = 0;
        public int TowerLevelMax = 0, StarCount = 0;
        public int ForceCount = 0, FreeCount = 0, FieldIndex = 0;

        public TowerInfo() { }
    }

    public enum GoodsType
    {
        BallStuff,
        VehicleBuff,
        Exchange,
    }

    /// <summary>
    /// One shop slot. It is persisted by its position in GoodsInfo.Items under
    /// Goods_*_&lt;index&gt; keys, so the list order is the storage order.
    /// </summary>
    [Serializable]
    public class GoodsItem
    {
        public string Name;
        public GoodsType GT;
        public string SubType;
        public int Count;
        public string PriceKey;
        public int PriceValue;
        public bool HasSale;

        public GoodsItem() { }
	}

    /// <summary>
    /// The shop's current stock and its refresh state. RefreshGoods rebuilds Items, and
    /// CheckRefreshGoods decides when to call it.
    /// </summary>
    [Serializable]
    public class GoodsInfo
    {
        public int RefreshCount = 0;
        public string LastRefreshTime = "2000-01-01";

        public List<GoodsItem> Items = new List<GoodsItem>();

        public GoodsInfo() { }

        /// <summary>
        /// Unlike the other timers here, this measures against Common.Instance.CurRealTime instead
        /// of DateTime.Now, then floors WorldDB.GoodsRefreshTime minus the elapsed seconds at zero.
        /// </summary>
        public int RefreshRemainSec
        {
            get
            {
                DateTime cur = DateTime.Parse(Common.Instance.CurRealTime);
                TimeSpan ts = cur - DateTime.Parse(LastRefreshTime);
                return Mathf.Max(0, WorldDB.GoodsRefreshTime - (int)ts.TotalSeconds);
			}
		}
    }

    /// <summary>
    /// A per-city star leaderboard. Members are kept sorted by CompareCSG, and GetRankCSG reads the
    /// player's position from that order.
    /// </summary>
    public class CityStarGroupInfo
    {
        public class Member
        {
            public string Name;
            public int Star;
            public int Title;
            public bool IsPlayer;

            public Member(string n, int s, int t, bool is_player) { Name = n; Star = s; Title = t; IsPlayer = is_player; }
        }

        public string City;
        public List<Member> Members = new List<Member>();

        public CityStarGroupInfo(string k) { City = k; }
    }

    public class RewardPassCity
    {
        public string Key;
        public int StarCount;
        public bool HasTake;

        public RewardPassCity(string k, int star, bool take) { Key = k; StarCount = star; HasTake = take; }
    }

    public class RewardCSG
    {
        public string Key;
        public string LastTakeTime;
        public bool IsFirstTake = true;

        public RewardCSG(string k, string t, bool is_first) { Key = k; LastTakeTime = t; IsFirstTake = is_first; }
    }

    public class CityLocker
    {
        public string Key;
        public string LockTime;
        public bool IsLocked;

        public CityLocker(string k, string t, bool locked) { Key = k; LockTime = t; IsLocked = locked; }
    }

    /// <summary>
    /// Cooldown for one gamble key. ActTime is stamped by UpdateGambleInfo, and RemainSec measures
    /// against Common.Instance.CurRealTime.
    /// </summary>
    public class GambleInfo
    {
        public string Key;
        public string ActTime;

        public GambleInfo(string k, string at) { Key = k; ActTime = at; }

        /// <summary>
        /// Seconds left equal LocalDataProvoider.GemblePlaySec minus the seconds since ActTime,
        /// floored at zero. An entry first created with the long-past stamp therefore reports 0 at
        /// once.
        /// </summary>
        public int RemainSec
        {
            get
            {
                DateTime dt = DateTime.Parse(Common.Instance.CurRealTime);
                TimeSpan ts = dt - DateTime.Parse(ActTime);
                return Mathf.Max(0, LocalDataProvoider.GemblePlaySec - (int)ts.TotalSeconds);
            }
        }
    }

    public class AideInfo
    {
        public string Key;
        public int Rank;

        public AideInfo(string k, int r) { Key = k; Rank = r; }
    }

    /// <summary>
    /// Daily aide-fetch counters. DayFetchAides starts with four slots, but UpdateDayAides replaces
    /// the array with one as long as its input.
    /// </summary>
    public class AideGainInfo
    {
        public int DayFetchCount = 0;
	    public int DayResetCount = 0;
	    public string[] DayFetchAides = new string[4];

        public int DayResetFreeCount = 1;

        public AideGainInfo() { }
    }

    public class ShareFlag
    {
        public string Key;

        public ShareFlag(string k) { Key = k; }
    }

    public enum CharactorType
    {
        CaoCao,
        LiuBei,
        SunQuan,
    }

    /// <summary>
    /// Static event hooks, each null until something subscribes, so every raise checks for null
    /// first. Being static, subscriptions outlive New() replacing Instance.
    /// </summary>
    public static DgtOnLoadComplete OnLoadComplete;
    public delegate void DgtOnLoadComplete();
    public static DgtOnInfoUpdate OnInfoUpdate;
    public delegate void DgtOnInfoUpdate();
    public static DgtLevelClear OnLevelClear;
    public delegate void DgtLevelClear(string city, string level, int star_mask, int star_mask_prev);
    public static DgtLevelClearInfoUpdate OnLevelClearInfoUpdate;
    public delegate void DgtLevelClearInfoUpdate(string city, string level);
    public static DgtDayRecordReset OnDayRecordReset;
    public delegate void DgtDayRecordReset();
    public static DgtHeroUnlock OnHeroUnlock;
    public delegate void DgtHeroUnlock(string key);
    public static DgtHeroBoostUnlock OnHeroBoostUnlock;
    public delegate void DgtHeroBoostUnlock();
    public static DgtVehicleBoostUnlock OnVehicleBoostUnlock;
    public delegate void DgtVehicleBoostUnlock();
    public static DgtAideBoostUnlock OnAideBoostUnlock;
    public delegate void DgtAideBoostUnlock();
    public static DgtUnlockMonster OnUnlockMonster;
    public delegate void DgtUnlockMonster(string key);
    public static DgtVehicleLifeUpdate OnVehicleLifeUpdate;
    public delegate void DgtVehicleLifeUpdate(string key, int count);
    public static DgtBallBoost OnBallBoost;
    public delegate void DgtBallBoost(Ball.BallMode bm, int idx, int prev, int curt);
    public static DgtBallPower OnBallPower;
    public delegate void DgtBallPower(Ball.BallMode bm, int idx, float prev, float curt);
    public static DgtVehicleActive OnVehicleActive;
    public delegate void DgtVehicleActive(string key);
    public static DgtVehicleFinalAct OnVehicleFinalAct;
    public delegate void DgtVehicleFinalAct(string key);
    public static DgtVehicleAideChange OnVehicleAideChange;
    public delegate void DgtVehicleAideChange(string key, string aide);
    public static DgtVehiclePowerup OnVehiclePowerup;
    public delegate void DgtVehiclePowerup(string key, int idx, float prev, float curt);
    public static DgtVehicleBoost OnVehicleBoost;
    public delegate void DgtVehicleBoost(string key, int idx, int prev, int curt);
    public static DgtAideFetch OnAideFetch;
    public delegate void DgtAideFetch(string key);
    public static DgtAideSoleUpdate OnAideSoleUpdate;
    public delegate void DgtAideSoleUpdate(string key);
    public static DgtVehicleBuffNew OnVehicleBuffNew;
    public delegate void DgtVehicleBuffNew(string key);
    public static DgtVehicleBuffDel OnVehicleBuffDel;
    public delegate void DgtVehicleBuffDel(string key);
    public static DgtAchieveUpdate OnAchieveUpdate;
    public delegate void DgtAchieveUpdate(string k);
    public static DgtAchieveTake OnAchieveTake;
    public delegate void DgtAchieveTake(string k);
    public static DgtMissionComplete OnMissionComplete;
    public delegate void DgtMissionComplete(string k);
    public static DgtFootStepUpdate OnFootStepUpdate;
    public delegate void DgtFootStepUpdate(string city, string level);
    public static DgtUpdateCSG OnUpdateCSG;
    public delegate void DgtUpdateCSG(string city);
    public static DgtTakeRewardCSG OnTakeRewardCSG;
    public delegate void DgtTakeRewardCSG(string city, int v);
    public static DgtMissionUpdate OnMissionUpdate;
    public delegate void DgtMissionUpdate(string key);
    public static DgtStuffUpdate OnStuffUpdate;
    public delegate void DgtStuffUpdate(string key);
    public static DgtMagicStoneUpdate OnMagicStoneUpdate;
    public delegate void DgtMagicStoneUpdate();
    public static DgtActivityUpdate OnActivityUpdate;
    public delegate void DgtActivityUpdate(string k);

    /// <summary>
    /// The single live profile. Many methods go through Instance rather than this, so they always
    /// act on the current object even when it has been swapped by New().
    /// </summary>
    public static PlayerInfo Instance;

    private bool m_is_debug = false;

    private CharactorType m_crt = CharactorType.CaoCao;

    /// <summary>
    /// Currencies are wrapped in MagicInt and read or written only through GetValue and SetValue.
    /// Writing these public fields directly skips the zero clamp, the cache update and the events
    /// that the GP, CP and MagicKey properties provide.
    /// </summary>
    public MagicInt m_gp = new MagicInt(0);
    public MagicInt m_cp = new MagicInt(0);
    public MagicInt m_magic_key = new MagicInt(0);
    /// <summary>
    /// Purchase and fill counters. Their properties store values unclamped and, except FillMoney
    /// and ClearTimes, do not raise OnInfoUpdate.
    /// </summary>
    public int m_buy_gp = 0;
    public int m_buy_cp = 0;
    public int m_buy_magic_key = 0;
    public int m_fill_money = 0;
    public int m_clear_times = 0;

    public MagicInt m_max_str = new MagicInt(100);
    public MagicInt m_remain_str = new MagicInt(100);
    private string m_rev_str_time = "2000-01-01";
    private int m_str_fill_times = 0;

    private float m_version_reward = 1.0f;

    /// <summary>
    /// Stuff counts keyed by "&lt;type&gt;_&lt;rank&gt;", for example "Gear_0". Each is persisted
    /// as "Stuff_" plus that key, and Load rebuilds the dictionary by that prefix.
    /// </summary>
    public Dictionary<string, int> m_stuffs = new Dictionary<string, int>();

    private Dictionary<string, VehicleInfo> m_vehicle_infos = new Dictionary<string, VehicleInfo>();
    /// <summary>
    /// HX is the vehicle Init activates and selects. ActiveVehicle also skips setting the
    /// new-vehicle flag for it.
    /// </summary>
    private string m_cur_vehicle = "HX";

    private Dictionary<string, VehicleBuffInfo> m_vehicle_buffer_infos = new Dictionary<string, VehicleBuffInfo>();

	/// <summary>
	/// Sized by the number of names in each enum and indexed by casting the enum value to int. Rank
	/// and power entries for the same ball therefore share an index.
	/// </summary>
	private int[] m_item_ball_ranks = new int[Enum.GetNames(typeof(Ball.ItemBallType)).Length];
    private int[] m_effect_ball_ranks = new int[Enum.GetNames(typeof(Ball.EffectBallType)).Length];
    private float[] m_item_ball_powers = new float[Enum.GetNames(typeof(Ball.ItemBallType)).Length];
    private float[] m_effect_ball_powers = new float[Enum.GetNames(typeof(Ball.EffectBallType)).Length];

    /// <summary>
    /// Searched linearly by city and level pair. AddLevelClearInfo merges into an existing record,
    /// so each pair appears at most once.
    /// </summary>
    private List<LevelClearInfo> m_clear_infos = new List<LevelClearInfo>();

    private Dictionary<string, UnlockHeroInfo> m_unlock_hero_infos = new Dictionary<string, UnlockHeroInfo>();
    private Dictionary<string, UnlockMonsterInfo> m_unlock_mst_infos = new Dictionary<string, UnlockMonsterInfo>();

    private Dictionary<string, AchieveInfo> m_achieve_infos = new Dictionary<string, AchieveInfo>();
    private Dictionary<string, AchieveStarInfo> m_ach_star_infos = new Dictionary<string, AchieveStarInfo>();
    private Dictionary<string, MissionInfo> m_mission_infos = new Dictionary<string, MissionInfo>();

    private string m_pet_feed_time = "2000-1-1";
    private int m_pet_feed_count = 0;
    private bool m_pet_unlock = false;

    private MagicStone m_magic_stone = new MagicStone();

    private TowerInfo m_tower_infos = new TowerInfo();
    private float m_tower_loot_bias = 0.0f;

    private GoodsInfo m_goods_infos = new GoodsInfo();

    private string m_username = string.Empty;
    private bool m_is_user_regist = false;

    public WorldDB.CityInfo CurCity = null;
    public WorldDB.LevelInfo CurLevel = null;

    public List<Ball.ItemBallType> CurItemBalls = new List<Ball.ItemBallType>();
    public List<Ball.EffectBallType> CurEffectBalls = new List<Ball.EffectBallType>();

    /// <summary>
    /// The next level to play, recomputed by UpdateClearProg after every clear and on Load or Init.
    /// </summary>
    private WorldDB.CityInfo m_clear_prog_city = null;
    private WorldDB.LevelInfo m_clear_prog_level = null;

    private Dictionary<string, CityStarGroupInfo> m_csg_infos = new Dictionary<string, CityStarGroupInfo>();

    private Dictionary<string, RewardPassCity> m_reward_pass = new Dictionary<string,RewardPassCity>();

    private Dictionary<string, RewardCSG> m_reward_csgs = new Dictionary<string, RewardCSG>();

    private Dictionary<string, CityLocker> m_city_locker = new Dictionary<string, CityLocker>();

    private Dictionary<string, GambleInfo> m_gamble_infos = new Dictionary<string, GambleInfo>();

    private Dictionary<string, AideInfo> m_aide_infos = new Dictionary<string, AideInfo>();
    private Dictionary<string, int> m_aide_soles = new Dictionary<string, int>();
    private AideGainInfo m_aide_gain_info = new AideGainInfo();

    private Dictionary<string, ShareFlag> m_share_flags = new Dictionary<string, ShareFlag>();

	/// <summary>
	/// Free-form string flags, persisted as "Flags_Str_" plus the flag key.
	/// </summary>
	private Dictionary<string, string> m_flags = new Dictionary<string, string>();

    private bool m_auto_save = true;
    private string m_foot_step_city = null;
    private string m_foot_step_level = null;

    private WorldDB.LevelInfo m_just_clear_level = null;

    private bool m_is_just_win = false;
    private bool m_is_just_loss = false;

    public FightReturnFlag m_fight_ret_flag = FightReturnFlag.None;
    private bool m_is_boost_hero_unlock = false;
    private bool m_is_boost_vehicle_unlock = false;
    private bool m_is_boost_aide_unlock = false;

    /// <summary>
    /// The moment the next daily reset is due. ResetDayRecord advances it to 06:00 of the following
    /// day.
    /// </summary>
    private string m_next_refresh_time = "2000-01-01 04:00:00";

    private bool m_has_cache = false;

    /// <summary>
    /// The persisted form of the whole profile. Entries are joined as key#value; pairs separated by
    /// ';', so no key may contain '#' or ';' and no value may contain ';'. CacheLoad splits each
    /// pair at the first '#', which leaves a '#' inside a value intact.
    /// </summary>
    private Dictionary<string, string> m_cache_dic = new Dictionary<string, string>();

    /// <summary>
    /// Bit flags that can be combined. LifeLeak is the third bit, value 4.
    /// </summary>
    [Flags]
    public enum FightReturnFlag
    {
        None = 0,
        BoostHero = 1,
        BoostVehicle = 2,
        LifeLeak = 1<<2,
    }

    public bool AutoSave
    {
        set { m_auto_save = value; }
        get { return m_auto_save; }
    }

    /// <summary>
    /// Each call re-serializes, encrypts and rewrites the entire cache file, so a run of setters
    /// costs one write each unless AutoSave is switched off around them.
    /// </summary>
    public void DoAutoSave() { if (AutoSave) { CacheSave(); } }

    public bool IsDebug
    {
        set { m_is_debug = value; }
        get { return m_is_debug; }
    }

	public CharactorType Charactor
	{
		set { m_crt = value; CacheSetInt("Charactor", (int)m_crt); DoAutoSave(); }
        get { return m_crt; }
	}

    /// <summary>
    /// All three characters resolve the same city key, so null is returned only for an enum value
    /// outside these cases. UpdateClearProg and Init use the result without a null check.
    /// </summary>
    public WorldDB.CityInfo GetCharactorStartCity()
    {
        switch (Charactor)
        {
            case CharactorType.CaoCao:
                return WorldDB.Instance.FindCityByKey("THD");
            case CharactorType.LiuBei:
                return WorldDB.Instance.FindCityByKey("THD");
            case CharactorType.SunQuan:
                return WorldDB.Instance.FindCityByKey("THD");
        }
        return null;
    }

    /// <summary>
    /// Negative totals are clamped to zero. For example, with GP at 50, GP -= 80 sets -30, which is
    /// stored as 0. The cache, the file write and OnInfoUpdate then happen in that order.
    /// </summary>
    public int GP
    {
        set { m_gp.SetValue(Mathf.Max(0, value)); CacheSetInt("GP", m_gp.GetValue()); DoAutoSave(); UpdateInfo(); }
        get { return m_gp.GetValue(); }
    }
    public int CP
    {
        set { m_cp.SetValue(Mathf.Max(0, value)); CacheSetInt("CP", m_cp.GetValue()); DoAutoSave(); UpdateInfo(); }
        get { return m_cp.GetValue(); }
    }
    public int MagicKey
    {
        set { m_magic_key.SetValue(Mathf.Max(0, value)); CacheSetInt("MagicKey", m_magic_key.GetValue()); DoAutoSave(); UpdateInfo(); }
        get { return m_magic_key.GetValue(); }
    }

    /// <summary>
    /// Stored as given, with no clamp and no OnInfoUpdate, unlike the balances above.
    /// </summary>
    public int BuyGP
    {
        set { m_buy_gp = value; CacheSetInt("BuyGP", m_buy_gp); DoAutoSave(); }
        get { return m_buy_gp; }
    }
    public int BuyCP
    {
        set { m_buy_cp = value; CacheSetInt("BuyCP", m_buy_cp); DoAutoSave(); }
        get { return m_buy_cp; }
    }
    public int BuyMagicKey
    {
        set { m_buy_magic_key = value; CacheSetInt("BuyMagicKey", m_buy_magic_key); DoAutoSave(); }
        get { return m_buy_magic_key; }
    }

	public int FillMoney
	{
        set { m_fill_money = value; CacheSetInt("FillMoney", m_fill_money); DoAutoSave(); UpdateInfo(); }
        get { return m_fill_money; }
	}

    public int ClearTimes
    {
        set { m_clear_times = value; CacheSetInt("ClearTimes", m_clear_times);DoAutoSave(); UpdateInfo(); }
        get { return m_clear_times; }
    }

    /// <summary>
    /// The strength cap is stored unclamped, while RemainStr is floored at zero and also raises
    /// OnInfoUpdate.
    /// </summary>
    public int MaxStr
    {
        set { m_max_str.SetValue(value); CacheSetInt("MaxStr", m_max_str.GetValue()); DoAutoSave(); }
        get { return m_max_str.GetValue(); }
    }
    public int RemainStr
    {
        set { m_remain_str.SetValue(Mathf.Max(0, value)); CacheSetInt("RemainStr", m_remain_str.GetValue()); DoAutoSave(); UpdateInfo(); }
        get { return m_remain_str.GetValue(); }
    }
    /// <summary>
    /// Seconds since the last ResetRevStrTime. Before any reset, the long-past default makes this
    /// very large.
    /// </summary>
    public int RevStrTimeLast
    {
        get
        {
            DateTime dt = DateTime.Parse(m_rev_str_time);
            TimeSpan ts = DateTime.Now - dt;
            return (int)ts.TotalSeconds;
        }
    }
    public void ResetRevStrTime()
    {
        m_rev_str_time = DateTime.Now.ToString();
        CacheSetString("RevStrTS", m_rev_str_time);
        DoAutoSave();
    }
    public int StrFillTimes
    {
        set { m_str_fill_times = value; CacheSetInt("StrFillTimes", m_str_fill_times); DoAutoSave(); }
        get { return m_str_fill_times; }
    }

    public float VersionReward
    {
        set { m_version_reward = value; CacheSetFloat("VersionReward", m_version_reward); DoAutoSave(); }
        get { return m_version_reward; }
    }

    public Dictionary<string, int> Stuffs { get { return m_stuffs; } }
    /// <summary>
    /// Sums the ranks from 0 up to r-1, excluding rank r itself. For example, st "Gear" with r = 3
    /// adds Gear_0, Gear_1 and Gear_2, and treats missing ranks as zero.
    /// </summary>
    public int GetStuffCountByRank(string st, int r)
    {
        int count = 0;
        for (int i = 0; i < r; i++)
        {
            string k = st + "_" + i.ToString();
            if (m_stuffs.ContainsKey(k))
                count += m_stuffs[k];
        }
        return count;
    }
    public int GetStuffCount(string st, int r)
    {
        string k = st + "_" + r.ToString();
        return GetStuffCount(k);
    }
    public void SetStuffCount(string st, int r, int v)
    {
        string k = st + "_" + r.ToString();
        SetStuffCount(k, v);
    }
    /// <summary>
    /// A read-modify-write through SetStuffCount, so persistence and OnStuffUpdate still fire. The
    /// result is stored unclamped.
    /// </summary>
    public void ModifyStuffCount(string k, int v)
    {
        SetStuffCount(k, GetStuffCount(k) + v);
    }
    public void ModifyStuffCount(string st, int r, int v)
    {
        string k = st + "_" + r.ToString();
        SetStuffCount(k, GetStuffCount(k) + v);
    }
    public int GetStuffCount(string k)
    {
        if (!m_stuffs.ContainsKey(k))
            return 0;
        return m_stuffs[k];
    }
    /// <summary>
    /// The single write point for stuff counts: memory, cache key "Stuff_"+k, file, OnInfoUpdate,
    /// then OnStuffUpdate.
    /// </summary>
    public void SetStuffCount(string k, int v)
    {
        m_stuffs[k] = v;
        CacheSetInt("Stuff_" + k, v);
        DoAutoSave();
        UpdateInfo();
        if (OnStuffUpdate != null)
            OnStuffUpdate(k);
    }

	public Dictionary<string, VehicleInfo> VehicleInfos
	{
        set { m_vehicle_infos = value; }
		get { return m_vehicle_infos; }
	}
    /// <summary>
    /// Always builds a fresh record. Calling it for a key already owned replaces that record with
    /// defaults and writes zero powerup and boost values for all three slots into the cache.
    /// </summary>
    public void ActiveVehicle(string key)
    {
        VehicleInfo vi = new VehicleInfo(key);
        m_vehicle_infos[key] = vi;

        vi.IsFinalActive = false;
        vi.PowerupRanks = new float[3];
        vi.WorkingAide = key + "_0";

        CacheSetString("Vehicle_" + key, "true");
        CacheSetInt("Vehicle_" + key + "_Life", vi.LifeCount);
        CacheSetInt("Vehicle_" + key + "_FSC", vi.FreeSkillCount);
        // This key has no underscore before LifeRevTS. Load and UpdateVehicleLifeRevTS use the
        // same spelling, so all three must change together.
        CacheSetString("Vehicle_" + key + "LifeRevTS", vi.LifeRevTS);
        CacheSetBool("Vehicle_" + key + "_FAct", vi.IsFinalActive);
        CacheSetString("Vehicle_" + key + "_Aide", vi.WorkingAide);

        // AddAide returns early when the base aide already exists, so re-activating a vehicle
        // keeps that aide's rank.
        AddAide(vi.WorkingAide);

        for (int i = 0; i < vi.PowerupRanks.Length; i++)
        {
            CacheSetFloat("Vehicle_" + key + "_PW_" + i.ToString(), 0.0f);

            CacheSetInt("Vehicle_" + key + "_BT_" + i.ToString(), 0);
        }

        DoAutoSave();

        // Stored directly in PlayerPrefs rather than in the encrypted cache, and never set for HX.
        if (key != "HX")
            PlayerPrefs.SetString("Vehicle_FlagNew", key);

        if (OnVehicleActive != null)
            OnVehicleActive(key);
    }
    /// <summary>
    /// Returns false for a vehicle not owned. idx_bt must be 0 to 2 to fit BoostRanks. The event
    /// receives both the previous and the new rank.
    /// </summary>
    public bool SetVehicleBoostInfo(string key, int idx_bt, int v)
    {
        if (!m_vehicle_infos.ContainsKey(key))
            return false;

        int prev = m_vehicle_infos[key].BoostRanks[idx_bt];

        m_vehicle_infos[key].BoostRanks[idx_bt] = v;

        CacheSetInt("Vehicle_" + key + "_BT_" + idx_bt.ToString(), v);

        DoAutoSave();

        if (OnVehicleBoost != null)
            OnVehicleBoost(key, idx_bt, prev,v);

        return true;
    }
    public bool SetVehiclePowerupInfo(string key, int idx_pw, float v)
    {
        if (!m_vehicle_infos.ContainsKey(key))
            return false;

        float prev = m_vehicle_infos[key].PowerupRanks[idx_pw];

        m_vehicle_infos[key].PowerupRanks[idx_pw] = v;
        
        CacheSetFloat("Vehicle_" + key + "_PW_" + idx_pw.ToString(), v);

        DoAutoSave();

        if (OnVehiclePowerup != null)
            OnVehiclePowerup(key,idx_pw, prev, v);

        return true;
    }
    public bool SetVehicleFinalAct(string key, bool v)
    {
        if (!m_vehicle_infos.ContainsKey(key))
            return false;

        m_vehicle_infos[key].IsFinalActive = v;

        CacheSetBool("Vehicle_" + key + "_FAct", v);

        DoAutoSave();

        if (OnVehicleFinalAct != null)
            OnVehicleFinalAct(key);

        return true;
    }

    public bool SetVehicleWorkingAide(string key, string aide)
    {
        if (!m_vehicle_infos.ContainsKey(key))
            return false;

        m_vehicle_infos[key].WorkingAide = aide;

        CacheSetString("Vehicle_" + key + "_Aide", aide);

        DoAutoSave();

        if (OnVehicleAideChange != null)
            OnVehicleAideChange(key, aide);

        return true;
    }
    /// <summary>
    /// Clamps count to the range 0 to 5. Only the step down from a full 5 restarts the regeneration
    /// stamp. For example, 5 to 4 stamps the current time, while 4 to 3 leaves the running timer
    /// alone.
    /// </summary>
    public bool SetVehicleLife(string key, int count)
    {
        if (!m_vehicle_infos.ContainsKey(key))
            return false;

        count = Mathf.Clamp(count, 0, 5);

        if (m_vehicle_infos[key].LifeCount == 5 && count < 5)
            UpdateVehicleLifeRevTS(key, 0);

        m_vehicle_infos[key].LifeCount = count;

        CacheSetInt("Vehicle_" + key + "_Life", count);

        DoAutoSave();

        if (OnVehicleLifeUpdate != null)
            OnVehicleLifeUpdate(key, count);

        return true;
    }
    /// <summary>
    /// Sets the stamp to now minus remain seconds, so LifeRevCounter reads remain immediately. For
    /// example, remain 120 makes it report 120 at once and keep counting up from there.
    /// </summary>
    public bool UpdateVehicleLifeRevTS(string key, int remain)
    {
        if (!m_vehicle_infos.ContainsKey(key))
            return false;

        m_vehicle_infos[key].LifeRevTS = (DateTime.Now - TimeSpan.FromSeconds(remain)).ToString();

        CacheSetString("Vehicle_" + key + "LifeRevTS", m_vehicle_infos[key].LifeRevTS);

        DoAutoSave();

        return true;
    }

    /// <summary>
    /// k is ignored, and every vehicle shares VehicleDB.VehicleLifeMax.
    /// </summary>
    public int GetVehicleLifeMax(string k)
    {
        return VehicleDB.VehicleLifeMax;
    }

    /// <summary>
    /// HX gets the fixed value 300 (30 * 10). Every other key gets
    /// VehicleDB.VehicleRetrieveLifeTime.
    /// </summary>
    public int GetVehicleRetrieveLifeTime(string k)
    {
        if (k == "HX")
            return 30 * 10;
        return VehicleDB.VehicleRetrieveLifeTime;
    }

    public bool UpdateVehicleFreeSkillCount(string key, int c)
    {
        if (!m_vehicle_infos.ContainsKey(key))
            return false;

        m_vehicle_infos[key].FreeSkillCount = c;

        CacheSetInt("Vehicle_" + key + "_FSC", c);

        DoAutoSave();

        return true;
    }

    /// <summary>
    /// The setter persists the choice and writes the file. Its presence in the cache is also what
    /// HasPrefs checks.
    /// </summary>
    public string CurVehicle
    {
        get { return m_cur_vehicle; }
        set { m_cur_vehicle = value; CacheSetString("CurVehicle", m_cur_vehicle); if (AutoSave) CacheSave(); }
    }
    /// <summary>
    /// Changes only the in-memory selection. Nothing is cached, so a reload returns to whatever
    /// CurVehicle last stored.
    /// </summary>
    public string CurVehicleT
    {
        get { return m_cur_vehicle; }
        set { m_cur_vehicle = value; }
    }

    public Dictionary<string, VehicleBuffInfo> VehicleBuffInfos { get { return m_vehicle_buffer_infos; } }
    /// <summary>
    /// Replaces any buff with the same key and writes all five of its cache keys.
    /// </summary>
    public void NewVehicleBuffInfo(string k, VehicleDB.BoostType bt ,int param ,string st, int sec)
    {
        m_vehicle_buffer_infos[k] = new VehicleBuffInfo(k, bt,param, st, sec);

        CacheSetString("Vehicle_Buff_Key_" + k, k);
        CacheSetInt("Vehicle_Buff_Boost_" + k, (int)bt);
        CacheSetString("Vehicle_Buff_Time_" + k, st);
        CacheSetInt("Vehicle_Buff_Param_" + k, param);
        CacheSetInt("Vehicle_Buff_Sec_" + k, sec);

        DoAutoSave();

        if (OnVehicleBuffNew != null)
            OnVehicleBuffNew(k);
    }

    /// <summary>
    /// Removes the five cache keys but does not call DoAutoSave itself, so the removal reaches the
    /// file with the next save.
    /// </summary>
    public void DelVehicleBuffInfo(string k)
    {
        if (m_vehicle_buffer_infos.ContainsKey(k))
            m_vehicle_buffer_infos.Remove(k);

        CacheDelete("Vehicle_Buff_Key_" + k);
        CacheDelete("Vehicle_Buff_Boost_" + k);
        CacheDelete("Vehicle_Buff_Param_" + k);
        CacheDelete("Vehicle_Buff_Time_" + k);
        CacheDelete("Vehicle_Buff_Sec_" + k);

        if (OnVehicleBuffDel != null)
            OnVehicleBuffDel(k);
    }

    /// <summary>
    /// OnVehicleBuffDel fires while the dictionary is being enumerated, so a handler must not add
    /// or remove buffs. The dictionary is cleared only after the loop ends.
    /// </summary>
    public void ClearVehicleBuffInfo()
    {
        foreach(VehicleBuffInfo bi in m_vehicle_buffer_infos.Values)
        {
            string k = bi.Key;
            CacheDelete("Vehicle_Buff_Key_" + k);
            CacheDelete("Vehicle_Buff_Boost_" + k);
            CacheDelete("Vehicle_Buff_Param_" + k);
            CacheDelete("Vehicle_Buff_Time_" + k);
            CacheDelete("Vehicle_Buff_Sec_" + k);

            if (OnVehicleBuffDel != null)
                OnVehicleBuffDel(k);
        }
        m_vehicle_buffer_infos.Clear();
    }

    public int[] ItemBallRanks { get { return m_item_ball_ranks; } }
    public void SetItemBallRank(Ball.ItemBallType t, int rank)
    {
        int prev = m_item_ball_ranks[(int)t];

        m_item_ball_ranks[(int)t] = rank;

        // The cache key is the bare enum name. Item and effect ball names share one key space with
        // every other cache key, so they must not collide.
        CacheSetInt(t.ToString(), rank);

        DoAutoSave();

        if (OnBallBoost != null)
            OnBallBoost(Ball.BallMode.Item, (int)t, prev,rank);
    }

    public int[] EffectBallRanks { get { return m_effect_ball_ranks; } }
    public void SetEffectBallRank(Ball.EffectBallType t, int rank)
    {
        int prev = m_effect_ball_ranks[(int)t];

        m_effect_ball_ranks[(int)t] = rank;
        CacheSetInt(t.ToString(), rank);

        DoAutoSave();

        if (OnBallBoost != null)
            OnBallBoost(Ball.BallMode.Effect, (int)t, prev ,rank);
    }

    /// <summary>
    /// Resolves the ball key to its partner through PartnerDB and reads the item or effect rank
    /// array according to the partner's BMode.
    /// </summary>
    public int GetBallRank(string ball_key)
    {
        PartnerDB.Partner pr = PartnerDB.Instance.FindPartnerByBall(ball_key);
        if (pr.BMode == Ball.BallMode.Item)
            return m_item_ball_ranks[(int)pr.ItemBall];
        else
            return m_effect_ball_ranks[(int)pr.EffectBall];
    }

    public float[] ItemBallPowers { get { return m_item_ball_powers; } }
    public void SetItemBallPower(Ball.ItemBallType t, float power)
    {
        float prev = m_item_ball_powers[(int)t];

        m_item_ball_powers[(int)t] = power;

        // Powers use the enum name plus "_PW", which keeps them apart from the rank key of the
        // same ball.
        CacheSetFloat(t.ToString() + "_PW", power);

        DoAutoSave();

        if (OnBallPower != null)
            OnBallPower(Ball.BallMode.Item, (int)t ,prev ,power);
    }

    public float[] EffectBallPowers { get { return m_effect_ball_powers; } }
    public void SetEffectBallPower(Ball.EffectBallType t, float power)
    {
        float prev = m_effect_ball_powers[(int)t];

        m_effect_ball_powers[(int)t] = power;

        CacheSetFloat(t.ToString() + "_PW", power);

        DoAutoSave();

        if (OnBallPower != null)
            OnBallPower(Ball.BallMode.Effect, (int)t ,prev ,power);
    }

    public float GetBallPower(string ball_key) 
    {
        PartnerDB.Partner pr = PartnerDB.Instance.FindPartnerByBall(ball_key);
        if (pr.BMode == Ball.BallMode.Item)
            return m_item_ball_powers[(int)pr.ItemBall];
        else
            return m_effect_ball_powers[(int)pr.EffectBall];
    }

    public WorldDB.CityInfo ClearProgCity { get { return m_clear_prog_city; } }
    public WorldDB.LevelInfo ClearProgLevel { get { return m_clear_prog_level; } }

    public WorldDB.CityInfo FootStepCity
    {
        get 
        {
            return WorldDB.Instance.FindCityByKey(m_foot_step_city);
        }
    }
    /// <summary>
    /// Returns null when the stored city key is unknown. Otherwise it looks up the stored level
    /// inside that city.
    /// </summary>
    public WorldDB.LevelInfo FootStepLevel
    {
        get
        {
            WorldDB.CityInfo city = WorldDB.Instance.FindCityByKey(m_foot_step_city);
            if (city == null)
                return null;

            return WorldDB.Instance.FindLevelByKey(city, m_foot_step_level);
        }
    }
    /// <summary>
    /// Stores the city and level keys as given, writes the file when AutoSave is on, then raises
    /// OnFootStepUpdate.
    /// </summary>
    public void UpdateFootStep(string city, string level)
    {
        m_foot_step_city = city;
        m_foot_step_level = level;

        CacheSetString("FootStepCity", m_foot_step_city);
        CacheSetString("FootStepLevel", m_foot_step_level);

        if (AutoSave)
            CacheSave();

        if (OnFootStepUpdate != null)
            OnFootStepUpdate(city, level);
    }

    public WorldDB.LevelInfo JustClearLevel
    {
        get { return m_just_clear_level; }
        set { m_just_clear_level = value; }
    }
    /// <summary>
    /// Null when no level was recently cleared; otherwise that level's Next from WorldDB.
    /// </summary>
    public WorldDB.LevelInfo JustClearLevelNext
    {
        get
        {
            if (JustClearLevel == null)
                return null;

            return JustClearLevel.Next;
        }
    }
    public bool IsJustWin
    {
        get { return m_is_just_win; }
        set { m_is_just_win = value; }
    }
    public bool IsJustLoss
    {
        get { return m_is_just_loss; }
        set { m_is_just_loss = value; }
    }

    public FightReturnFlag FRetFlag
    {
        get { return m_fight_ret_flag; }
        set { m_fight_ret_flag = value; }
    }

    public List<LevelClearInfo> ClearInfos { get { return m_clear_infos; } }
    /// <summary>
    /// Records a clear with the earned stars and applies first-clear rewards, tower bookkeeping,
    /// the clear count and leaderboard refresh. Everything runs under suspended auto-save and ends
    /// in one file write. It returns whether the level had already been cleared before.
    /// </summary>
    public bool AddLevelClearInfo(string city, string level, int star_mask)
    {
        // Suspends auto-save so nested setters (tower, CP, counts, vehicle activation) do not each
        // rewrite the file. The previous setting is restored before the single DoAutoSave further
        // down.
        bool auto_save_flag = AutoSave;
        AutoSave = false;

        // Set when the record is new or has gained at least one star. It gates the leaderboard
        // request after saving.
        bool is_exist = false;

        bool is_find = false;
        LevelClearInfo lci = null;
        int prev_star_mask = 0;
        foreach(LevelClearInfo lci_ in m_clear_infos)
        {
            if (lci_.CityKey == city && lci_.LevelKey == level)
            {
                prev_star_mask = lci_.StarMask;
                // Stars are merged with OR and never removed. For example, a previous mask of
                // 0b011 plus 0b100 gives 0b111, and the bit count rising from 2 to 3 marks a new
                // star. A later 0b001 leaves 0b011 unchanged.
                lci_.StarMask |= star_mask;

                if (Common.GetBitCount(lci_.StarMask) > Common.GetBitCount(prev_star_mask))
                {
                    is_exist = true;
                }

                is_find = true;
                lci = lci_;
                break;
            }
        }

        if(!is_find)
        {
            is_exist = true;

            lci = new LevelClearInfo(city, level, star_mask, 0, 0);
            m_clear_infos.Add(lci);

            // Clearing a Boss level for the first time finishes a city. It registers the city's
            // CSG reward, records the pass reward with the city's star total (which already
            // includes the record added just above), and creates a locker for the next city.
            if (level == "Boss")
            {
                AddRewardCSG(city);

                AddRewardPassCity(city,GetCityStarCount(city));

                WorldDB.CityInfo city_info = WorldDB.Instance.FindCityByKey(city).Next;
                if(city_info != null)
                    AddCityLocker(city_info.Key);
            }

            // In the "Secret" city, a level whose key matches a vehicle in VehicleDB activates
            // that vehicle on first clear.
            if(city == "Secret")
            {
                if (VehicleDB.Instance.FindVehicle(level) != null)
                    ActiveVehicle(level);
            }
        }

        // For tower levels, stars are added only when replaying the highest floor reached. Every
        // clear advances the field index and uses up a free attempt, or, when none are left,
        // charges CP and counts a forced attempt.
        if (Instance.CurLevel != null && Instance.CurLevel.Mode == WorldDB.LevelMode.Tower)
        {
            if (Instance.TowerInfos.TowerLevel == Instance.TowerInfos.TowerLevelMax)
            {
                // The new star count is capped by the tower maximum. For example, with StarCount 4
                // and a mask of 0b101 (two stars), it becomes the smaller of 6 and
                // GetMaxTowerStar.
                int star = Mathf.Min(WorldDB.GetMaxTowerStar(Instance.TowerInfos.TowerLevelMax),Instance.TowerInfos.StarCount + Common.GetBitCount(star_mask));
                 Instance.SetTowerStar(star);
            }
            Instance.SetTowerFeildIndex(m_tower_infos.FieldIndex+1);
            if (Instance.TowerInfos.FreeCount > 0)
            {
                Instance.SetTowerFreeCount(Instance.TowerInfos.FreeCount - 1);
            }
            else
            {
                // The CP setter floors the balance at zero, so this spend cannot drive CP
                // negative.
                Instance.CP -= WorldCfg.Inst.GetForceTowerSpend();
                Instance.SetTowerForceCount(Instance.TowerInfos.ForceCount + 1);
            }
        }

        // The record is guaranteed to exist at this point because it was either found or just
        // added, which UpdateLevelClearCount requires.
        Instance.UpdateLevelClearCount(city, level, Instance.GetLevelClearCount(city, level) + 1);

        // Writes all three keys for the record. This is how a brand-new record's ResetCount of 0
        // reaches the cache.
        CacheSetInt(city + "@" + level, lci.StarMask);
        CacheSetInt(city + "@" + level + "_CC", lci.ClearCount);
        CacheSetInt(city + "@" + level + "_RC", lci.ResetCount);

        AutoSave = auto_save_flag;

        DoAutoSave();

        // The leaderboard request goes out only when stars changed and the city's Boss level has
        // been cleared, and only while an HTTPServer instance exists.
        if (is_exist)
        {
            if (GetLevelClearMask(city,"Boss") != 0 && HTTPServer.Instance != null)
            {
                HTTPServer.Instance.GetCityStarGroup(city, Instance.GetCityStarCount(city));
            }
        }

        // Must run after the record is added so that the next-level target reflects this clear.
        UpdateClearProg();

        if (OnLevelClear != null)
            OnLevelClear(city,level,star_mask,prev_star_mask);

        // Returns true for a repeat clear and false for a first clear.
        return is_find;
    }

    /// <summary>
    /// GetLevelClearInfo returns null for an unknown pair, so the record must already exist before
    /// this is called.
    /// </summary>
    public void UpdateLevelClearCount(string city, string level,int c)
    {
        LevelClearInfo lci = GetLevelClearInfo(city, level);
        lci.ClearCount = c;

        CacheSetInt(city + "@" + level + "_CC", c);

        DoAutoSave();

        if (OnLevelClearInfoUpdate != null)
            OnLevelClearInfoUpdate(city, level);
    }

    public void UpdateLevelResetCount(string city, string level, int c)
    {
        LevelClearInfo lci = GetLevelClearInfo(city, level);
        lci.ResetCount = c;

        CacheSetInt(city + "@" + level + "_RC", c);

        DoAutoSave();

        if (OnLevelClearInfoUpdate != null)
            OnLevelClearInfoUpdate(city, level);
    }

    /// <summary>
    /// Zeroes every level's daily counters in memory and in the cache. It saves once and raises no
    /// per-level events.
    /// </summary>
    public void ResetLevelClearCount()
    {
        foreach(LevelClearInfo lci in m_clear_infos)
        {
            lci.ClearCount = 0;
            lci.ResetCount = 0;

            CacheSetInt(lci.CityKey + "@" + lci.LevelKey + "_CC", 0);
            CacheSetInt(lci.CityKey + "@" + lci.LevelKey + "_RC", 0);
        }

        DoAutoSave();
    }

    public bool HasCityClear(string key)
    {
        foreach (LevelClearInfo lci in m_clear_infos)
            if (lci.CityKey == key)
                return true;
        return false;
    }
    public bool HasLevelClear(string city, string level)
    {
        foreach (LevelClearInfo lci in m_clear_infos)
            if(lci.CityKey == city && lci.LevelKey == level)
                return true;
        return false;
    }
    /// <summary>
    /// Counts Boss records across all cities, which equals the number of cities whose Boss has been
    /// cleared.
    /// </summary>
    public int GetCityClearCount()
    {
        int cnt = 0;
        foreach (LevelClearInfo lci in m_clear_infos)
        {
            if (lci.LevelKey == "Boss")
                cnt++;
        }
        return cnt;
    }

    public LevelClearInfo GetLevelClearInfo(string city, string level)
    {
        foreach (LevelClearInfo lci in m_clear_infos)
            if (lci.CityKey == city && lci.LevelKey == level)
                return lci;
        return null;
    }
    public int GetLevelClearMask(string city, string level)
    {
        foreach(LevelClearInfo lci in m_clear_infos)
            if (lci.CityKey == city && lci.LevelKey == level)
                return lci.StarMask;
        return 0;
    }
    public int GetLevelClearCount(string city, string level)
    {
        foreach (LevelClearInfo lci in m_clear_infos)
            if (lci.CityKey == city && lci.LevelKey == level)
                return lci.ClearCount;
        return 0;
    }
    public int GetLevelClearResetCount(string city, string level)
    {
        foreach (LevelClearInfo lci in m_clear_infos)
            if (lci.CityKey == city && lci.LevelKey == level)
                return lci.ResetCount;
        return 0;
    }
    /// <summary>
    /// Totals the set star bits over every level record of the city. For example, masks 0b111 and
    /// 0b001 give 4.
    /// </summary>
    public int GetCityStarCount(string city)
    {
        int cnt = 0;
        foreach (LevelClearInfo lci in m_clear_infos)
        {
            if (lci.CityKey == city)
                cnt += Common.GetBitCount(lci.StarMask);
        }
        return cnt;
    }
    public int GetAllStarCount()
    {
        int cnt = 0;
        foreach (LevelClearInfo lci in m_clear_infos)
        {
            cnt += Common.GetBitCount(lci.StarMask);
        }
        return cnt;
    }

    public bool HasAnyCityClear()
    {
        foreach(LevelClearInfo lci in m_clear_infos)
        {
            if (lci.LevelKey == "Boss")
                return true;
        }
        return false;
    }

    /// <summary>
    /// Walks WorldDB.Cities in order and stops at the first city that is not Main or whose Boss has
    /// not been cleared. For example, with A cleared and B not, the result is A's Boss level. It
    /// returns null when the first city does not qualify.
    /// </summary>
    public WorldDB.LevelInfo GetBossLevelProg()
    {
        WorldDB.LevelInfo lvl_prog = null;

        foreach (WorldDB.CityInfo ci in WorldDB.Instance.Cities)
        {
            if (ci.Mode == WorldDB.CityMode.Main && GetLevelClearInfo(ci.Key, "Boss") != null)
            {
                lvl_prog = WorldDB.Instance.FindLevelByKey(ci, "Boss");
            }
            else
                break;
        }

        return lvl_prog;
    }

	/// <summary>
	/// Computes the next level to play. With no records it is the start city's first level.
	/// Otherwise it finds the furthest city reached and that city's highest cleared level, then
	/// targets the level after it, or the next city's first level, or null when nothing follows.
	/// </summary>
	void UpdateClearProg()
    {
        if (m_clear_infos.Count == 0)
        {
            m_clear_prog_city = GetCharactorStartCity();
            m_clear_prog_level = GetCharactorStartCity().Levels[0];
        }
        else
        {
            WorldDB.CityInfo ci = GetCharactorStartCity();

            // This loop body runs at most once. Scanning the records in list order, each one
            // belonging to the city after ci moves ci forward, so a chain of records in city order
            // advances several cities in a single pass.
            while (ci.Next != null)
            {
                if(ci.Key == "Secret")
                {
                    break;
                }

        		foreach (LevelClearInfo lci in ClearInfos)
                {
                    if (lci.CityKey == ci.Next.Key)
                    {
                        ci = ci.Next;
                        if (ci.Next == null)
                            break;
                    }
                }
                break;
            }

            // get the LevelInfo to ClearNext
            int lvl_idx = 0;
            // IndexOf gives -1 for a level not found in the city, which Max with 0 ignores. For
            // example, cleared indices 0, 1 and 2 make the target Levels[2].Next.
            foreach (LevelClearInfo lci in ClearInfos)
            {
                if (lci.CityKey == ci.Key)
                {
                    WorldDB.LevelInfo li = WorldDB.Instance.FindLevelByKey(ci, lci.LevelKey);
                    int idx = ci.Levels.IndexOf(li);
                    lvl_idx = Mathf.Max(lvl_idx, idx);
                }
            }
			WorldDB.LevelInfo li_ = ci.Levels[lvl_idx];
            if (li_.Next != null)
            {
                m_clear_prog_city = ci;
                m_clear_prog_level = li_.Next;
            }
            else if (ci.Next != null)
            {
                m_clear_prog_city = ci.Next;
                m_clear_prog_level = ci.Next.Levels[0];
            }
            else
            {
                m_clear_prog_city = null;
                m_clear_prog_level = null;
            }
        }
    }

    /// <summary>
    /// Always persists the flag, but raises the unlock event only when it is set to true.
    /// </summary>
    public bool IsBoostHeroUnlock
    {
        set 
        {
            m_is_boost_hero_unlock = value;
            CacheSetBool("BoostHeroUnlock",value);
            DoAutoSave();

            if (value)
            {
                if (OnHeroBoostUnlock != null)
                    OnHeroBoostUnlock();
                
            }
        }
        get { return m_is_boost_hero_unlock; }
    }
    public bool IsBoostVehicleUnlock
    {
        set 
        { 
            m_is_boost_vehicle_unlock = value;
            CacheSetBool("BoostVehicleUnlock", value);
            DoAutoSave();

            if (value)
            {
                if (OnVehicleBoostUnlock != null)
                    OnVehicleBoostUnlock();
                
            }
        }
        get { return m_is_boost_vehicle_unlock; }
    }
    public bool IsBoostAideUnlock
    {
        set 
        { 
            m_is_boost_aide_unlock = value;
            CacheSetBool("BoostAideUnlock", value);
            DoAutoSave();

            if (value)
            {
                if (OnAideBoostUnlock != null)
                    OnAideBoostUnlock();
                
            }
        }
        get { return m_is_boost_aide_unlock; }
    }

    public Dictionary<string, UnlockHeroInfo> UnlockHeroInfos { get { return m_unlock_hero_infos; } }
    /// <summary>
    /// Idempotent: an already unlocked key returns before any save or event.
    /// </summary>
    public void UnlockHero(string key)
    {
        if (m_unlock_hero_infos.ContainsKey(key))
            return;

        m_unlock_hero_infos[key] = new UnlockHeroInfo(key);
        
        CacheSetString("UnlockHero_" + key, key);

        DoAutoSave();

        if (OnHeroUnlock != null)
            OnHeroUnlock(key);
    }

	public Dictionary<string, UnlockMonsterInfo> UnlockMonsterInfos { get { return m_unlock_mst_infos; } }
	public void UnlockMonster(string key)
	{
		if (m_unlock_mst_infos.ContainsKey(key))
			return;

		m_unlock_mst_infos[key] = new UnlockMonsterInfo(key);

		CacheSetString("UnlockMonster_" + key, key);

		DoAutoSave();

        if (OnUnlockMonster != null)
            OnUnlockMonster(key);
	}

	public Dictionary<string, AchieveInfo> AchieveInfos { get { return m_achieve_infos; } }
    /// <summary>
    /// Replaces the record, keeping its TakeCount when one exists. Load recognizes achievements
    /// only by keys that start with "Achieve_" and do not contain "_Take" or "_Param", so keys must
    /// follow that form to survive a reload.
    /// </summary>
    public void UpdateAchieve(string key, int stage, int param)
    {
        if (m_achieve_infos.ContainsKey(key))
        {
            m_achieve_infos[key] = new AchieveInfo(key, stage, param, m_achieve_infos[key].TakeCount);
        }
        else
        {
            m_achieve_infos[key] = new AchieveInfo(key, stage, param, 0);
        }

        // The stage is stored under the achievement key itself, with "_Take" and "_Param"
        // siblings.
        CacheSetInt(key, stage);
        CacheSetInt(key + "_Take", m_achieve_infos[key].TakeCount);
        CacheSetInt(key + "_Param", m_achieve_infos[key].Param);

        DoAutoSave();

        if (OnAchieveUpdate != null)
            OnAchieveUpdate(key);
    }

    /// <summary>
    /// Marks every stage up to FinishStage as collected. The key must already be in AchieveInfos.
    /// </summary>
    public void AchieveTake(string key)
    {
        m_achieve_infos[key].TakeCount = m_achieve_infos[key].FinishStage;
        CacheSetInt(key + "_Take", m_achieve_infos[key].TakeCount);

        DoAutoSave();

        if (OnAchieveTake != null)
            OnAchieveTake(key);
    }

    public bool CanAchieveTake()
    {
        foreach (AchieveInfo ai in m_achieve_infos.Values)
        {
            if (ai.TakeCount < ai.FinishStage)
                return true;
        }
        return false;
    }

    public Dictionary<string, AchieveStarInfo> AchieveStarInfos { get { return m_ach_star_infos; } }
    /// <summary>
    /// Kept only in memory. Nothing here is written to the cache.
    /// </summary>
    public void UpdateAchieveStarInfo(string cate, int s)
    {
        m_ach_star_infos[cate] = new AchieveStarInfo(cate, s);
    }

    public Dictionary<string, MissionInfo> MissionInfos { get { return m_mission_infos; } }
    /// <summary>
    /// Overwrites any mission with the same key and always returns true.
    /// </summary>
    public bool NewMission(string key, int prog,bool take, float bias)
    {
        m_mission_infos[key] = new MissionInfo(key, prog, take, bias);

        CacheSetString("Msn_Key_"+key, key);
        CacheSetInt("Msn_Prog_"+key, prog);
        CacheSetBool("Msn_Take_"+key, take);
        CacheSetFloat("Msn_Bias_"+key, bias);

        DoAutoSave();

        if (OnMissionUpdate != null)
            OnMissionUpdate(key);

        return true;
    }

    /// <summary>
    /// Load finds missions through their "Msn_Key_" entries, so removing that key is what stops the
    /// mission from being restored.
    /// </summary>
    public bool DelMission(string key)
    {
        m_mission_infos.Remove(key);

        CacheDelete("Msn_Key_" + key);
        CacheDelete("Msn_Prog_" + key);
        CacheDelete("Msn_Take_" + key);

        DoAutoSave();

        return true;
    }

    /// <summary>
    /// Unknown keys are ignored. The target comes from MissionDB, and the progress is stored as
    /// given.
    /// </summary>
    public void UpdateMissionProg(string key, int prog)
    {
        if (!m_mission_infos.ContainsKey(key))
            return;

        MissionDB.Mission m = MissionDB.Instance.FindMission(key);
        int prev_prog = m_mission_infos[key].Progress;

        m_mission_infos[key].Progress = prog;
        CacheSetInt("Msn_Prog_" + key, prog);

        DoAutoSave();

        if (OnMissionUpdate != null)
            OnMissionUpdate(key);

        // Completion fires only when the target is crossed. For example, with a target of 10,
        // going from 8 to 12 fires it, and going from 12 to 15 does not.
        if (prog >= m.Target && prev_prog < m.Target)
        {
            if (OnMissionComplete != null)
                OnMissionComplete(key);
        }
    }

    /// <summary>
    /// Ignores unknown or already collected missions. It marks the mission as taken before granting
    /// rewards, so each reward is paid only once.
    /// </summary>
    public void TakeMissionReward(string key)
    {
        if (!m_mission_infos.ContainsKey(key))
            return;

        if (m_mission_infos[key].IsTake)
            return;

        MissionDB.Mission m = MissionDB.Instance.FindMission(key);

        // Each reward category goes through its property or ModifyStuffCount. Each of these saves
        // separately, so a multi-reward mission writes the file several times.
        m_mission_infos[key].IsTake = true;

        for (int i = 0; i < m.RewardCate.Length; i++)
        {
            if (string.Equals("GP", m.RewardCate[i]))
            {
                GP += m.RewardValue[i];
            }
            else if (string.Equals("CP", m.RewardCate[i]))
            {
                CP += m.RewardValue[i];
            }
            else if (string.Equals("Key", m.RewardCate[i]))
            {
                MagicKey += m.RewardValue[i];
            }
            else if (string.Equals("Str", m.RewardCate[i]))
            {
                RemainStr += m.RewardValue[i];
            }
            else
            {
                // Any category other than GP, CP, Key or Str is treated as a stuff key.
                ModifyStuffCount(m.RewardCate[i], m.RewardValue[i]);
            }
        }

        CacheSetBool("Msn_Take_" + key, true);

        DoAutoSave();

        if (OnMissionUpdate != null)
            OnMissionUpdate(key);
    }

	public int PetFeedCount
	{
        set { m_pet_feed_count = value; CacheSetInt("Pet_Feed_Count", m_pet_feed_count); DoAutoSave(); }
        get { return m_pet_feed_count; }
	}
    public string PetFeedTime
    {
        set { m_pet_feed_time = value; CacheSetString("Pet_Feed_Time", m_pet_feed_time); DoAutoSave(); }
        get { return m_pet_feed_time; }
    }
    /// <summary>
    /// LocalDataProvoider.PetFeedTime minus the seconds since the last feed, floored at zero.
    /// </summary>
    public int PetFeedRemainSec
    {
        get 
        {
            TimeSpan ts = DateTime.Now - DateTime.Parse(m_pet_feed_time);
            return Mathf.Max(0, LocalDataProvoider.PetFeedTime - (int)ts.TotalSeconds);
        }
    }
    public bool PetUnlock
    {
        set { m_pet_unlock = value; CacheSetBool("Pet_Unlock", m_pet_unlock); DoAutoSave(); }
        get { return m_pet_unlock; }
    }

    public MagicStone MagicStoneInfos
    {
        get { return m_magic_stone; }
    }
    /// <summary>
    /// Stamps the current local time. No event is raised here, unlike SetMagicStoneTakeCount.
    /// </summary>
    public void SetMagicStoneTakeTimeNow()
    {
        m_magic_stone.TakeTime = DateTime.Now.ToString();

        CacheSetString("MagStone_TT", m_magic_stone.TakeTime);

        if (AutoSave)
		    CacheSave();
    }
    public void SetMagicStoneTakeCount(int c)
    {
        m_magic_stone.TakeCount = c;

        CacheSetInt("MagStone_TC", m_magic_stone.TakeCount);

        if (AutoSave)
            CacheSave();

        if (OnMagicStoneUpdate != null)
            OnMagicStoneUpdate();
    }

    public TowerInfo TowerInfos { get { return m_tower_infos; } }
    /// <summary>
    /// Raising the floor above the previous maximum also raises the maximum and calls UpdateTitle
    /// on HTTPServer.Instance.
    /// </summary>
    public void SetTowerLevel(int level)
    {
        m_tower_infos.TowerLevel = level;

        CacheSetInt("Tower_Level", level);

        if (level > m_tower_infos.TowerLevelMax)
        {
            m_tower_infos.TowerLevelMax = level;

            CacheSetInt("Tower_LevelMax", level);

            HTTPServer.Instance.UpdateTitle();
        }

        if (AutoSave)
            CacheSave();
    }
    public void SetTowerFeildIndex(int idx)
    {
        m_tower_infos.FieldIndex = idx;

        CacheSetInt("Tower_FI", idx);

        if (AutoSave)
            CacheSave();
    }
    public void SetTowerStar(int s)
    {
        m_tower_infos.StarCount = s;

        CacheSetInt("Tower_Star", s);

        if (AutoSave)
            CacheSave();
    }
    public void SetTowerForceCount(int c)
    {
        m_tower_infos.ForceCount = c;

        CacheSetInt("Tower_Force", c);

        if (AutoSave)
            CacheSave();
    }
    public void SetTowerFreeCount(int c)
    {
        m_tower_infos.FreeCount = c;

        CacheSetInt("Tower_Free", m_tower_infos.FreeCount);

        if (AutoSave)
            CacheSave();
    }
    public float TowerLootBias
    {
        set { m_tower_loot_bias = value; }
        get { return m_tower_loot_bias; }
    }

    public GoodsInfo GoodsInfos { get { return m_goods_infos; } }
    public void SetGoodsRefreshCount(int c)
    {
        m_goods_infos.RefreshCount = c;

        CacheSetInt("Goods_RC", c);

        if (AutoSave)
            CacheSave();
    }
	/// <summary>
	/// The new item's index is its position in Items, and its Goods_* keys use that index. Load
	/// reads indices from 0 upward and stops at the first missing name.
	/// </summary>
	private void NewGoods(string name, GoodsType gt, string st, int count, string pk, int pv)
	{
		int idx = m_goods_infos.Items.Count;

		GoodsItem gi = new GoodsItem();
		gi.Name = name;
		gi.GT = gt;
		gi.SubType = st;
		gi.Count = count;
		gi.PriceKey = pk;
		gi.PriceValue = pv;
		m_goods_infos.Items.Add(gi);

        CacheSetString("Goods_Name_" + idx.ToString(), name);
		CacheSetInt("Goods_GT_" + idx.ToString(), (int)gt);
        CacheSetString("Goods_ST_" + idx.ToString(), st);
		CacheSetInt("Goods_CT_" + idx.ToString(), count);
		CacheSetString("Goods_PK_" + idx.ToString(), pk);
		CacheSetInt("Goods_PV_" + idx.ToString(), pv);
        CacheSetBool("Goods_Sale_" + idx.ToString(), false);
	}
    /// <summary>
    /// Rebuilds the stock in a fixed order: two hero stuffs, one Gear, two MB, then one vehicle
    /// boost. That makes six items, which overwrite the cached slots 0 to 5. Quality comes from the
    /// Boss level reached, or 1.0 when no Boss has been cleared.
    /// </summary>
    public void RefreshGoods()
    {
        WorldDB.LevelInfo li = GetBossLevelProg();

        float qa = li == null ? 1.0f : li.LootBallStuffQA;

        m_goods_infos.Items.Clear();

        for (int i = 0; i < 2; i++)
        {
            int c = 0;
            string hero = string.Empty;
            // Picks a random unlocked hero by walking the dictionary keys up to a random position.
            // This relies on at least one hero being unlocked, and Init unlocks three.
            int idx = UnityEngine.Random.Range(0, Instance.UnlockHeroInfos.Count);
            foreach (string k in Instance.UnlockHeroInfos.Keys)
            {
                if (c == idx)
                {
                    hero = k;
                    break;
                }
                c++;
            }

            string st = hero;
            // The quality is rounded to the nearest rank and capped at the table's last index. For
            // example, qa 2.3 gives (int)2.8, which is rank 2.
            int r = Mathf.Min(PartnerCfg.Inst.BallPowerStuffXP.Length - 1, (int)(qa + 0.5f));
            int cnt =2;

            // The price is count × 2^rank × 2000 GP. For example, 2 items at rank 2 cost 2 × 4 ×
            // 2000 = 16000 GP.
            NewGoods(st + "_" + r.ToString(), GoodsType.BallStuff, st + "_" + r.ToString(), cnt, "GP", (int)(cnt * Mathf.Pow(2, r) * 2000));
        }

		for (int i = 0; i < 1; i++)
		{
			string st = "Gear";
			int r = Mathf.Min(VehicleCfg.Inst.PowerStuffXP.Length - 1, (int)(qa+ 0.5f));
            int cnt = 5;

            NewGoods(st + "_" + r.ToString(), GoodsType.BallStuff, st + "_" + r.ToString(), cnt, "GP", (int)(cnt * Mathf.Pow(2, r) * 2000));
		}

        for (int i = 0; i < 2; i++)
        {
            string st = "MB";
            // Offers two consecutive MB ranks. For example, qa 3.0 gives (int)2.5 = 2, so ranks 2
            // and 3. The upper clamp at Length-2 keeps the second rank within the table.
            int r = Mathf.Clamp((int)(qa - 0.5f), 1, PartnerCfg.Inst.BallBoostSpend.Length - 2) + i;
            int cnt = 2;

			NewGoods(st + "_" + r.ToString(), GoodsType.BallStuff, st + "_" + r.ToString(), cnt, "GP", (int)(cnt * Mathf.Pow(2, r) * 5000));
        }

        for (int i = 0; i < 1; i++)
        {
            string vk = StringHelper.DicAt<VehicleInfo>(Instance.VehicleInfos, UnityEngine.Random.Range(0,Instance.VehicleInfos.Count));
            string st = VehicleDB.BoostKey + vk;
            int r = 0;
            // The count grows with today's refreshes, capped by GoodsRefreshCount. For example, a
            // RefreshCount of 0 gives 2, 1 gives 4, and 4 or more gives 10. The price is 20 CP per
            // unit.
            int cnt = 2 * Mathf.Min(Instance.GoodsRefreshCount, Instance.GoodsInfos.RefreshCount + 1);

            NewGoods(st + "_" + r.ToString(), GoodsType.BallStuff, st + "_" + r.ToString(), cnt, "CP", cnt * 20);
        }

		DoAutoSave();
	}
	public void ResetGoodsRefreshTime(DateTime dt)
	{
		m_goods_infos.LastRefreshTime = dt.ToString();

		CacheSetString("Goods_RT", m_goods_infos.LastRefreshTime);

		if (AutoSave)
            CacheSave();
	}
	/// <summary>
	/// idx must be a valid position in Items, and the flag is persisted under that same index.
	/// </summary>
	public void BuyGoods(int idx)
	{ 
		m_goods_infos.Items[idx].HasSale = true;

        CacheSetBool("Goods_Sale_" + idx.ToString(), true);

        if (AutoSave)
            CacheSave();
	}
	/// <summary>
	/// Regenerates the stock when more than 721 minutes have passed since LastRefreshTime. The new
	/// stamp is the time that Common.GetTimeSnap derives from the current real time and the given
	/// hour list.
	/// </summary>
	public void CheckRefreshGoods()
	{
		DateTime curt = DateTime.Parse(Common.Instance.CurRealTime);
		if ((curt - DateTime.Parse(Instance.GoodsInfos.LastRefreshTime)).TotalMinutes > 721)
		{
			Instance.RefreshGoods();
			Instance.ResetGoodsRefreshTime(Common.GetTimeSnap(curt, new int[] { -6, 6, 18, 24 }));
		}
	}

    /// <summary>
    /// Stores the name, writes the file when AutoSave is on, then asks the server to register a
    /// non-empty name that has not yet been registered.
    /// </summary>
    public string Username
    {
        set
        {
            m_username = value;
            CacheSetString("Username", m_username);

            if (AutoSave)
                CacheSave();

            if (Username != string.Empty && !IsUserRegist)
                HTTPServer.Instance.UserRegist(Instance.Username);
        }
        get { return m_username; }
    }
    public bool IsUserRegist
    {
        set
        {
            m_is_user_regist = value;
            CacheSetBool("IsUserRegist", value);

            if (AutoSave)
                CacheSave();
        }
        get { return m_is_user_regist; }
    }

    /// <summary>
    /// Fixed limits: one magic stone take, five goods refreshes and five forced tower attempts.
    /// </summary>
    public int MagicStoneTakeCount { get { return 1; } }
    public int GoodsRefreshCount { get { return 5;} }
    public int TowerMaxForceCount { get { return 5;} }

    public string NextRefreshTime { get { return m_next_refresh_time; } }
    public void UpdateNextRefreshTime(string nrt)
    {
        m_next_refresh_time = nrt;
        CacheSetString("NextRefTime", nrt);
        if (AutoSave)
            CacheSave();
    }

    /// <summary>
    /// Resets every daily counter and publishes the day's missions. AutoSave is left on, so each
    /// setter writes the file separately before OnDayRecordReset fires last.
    /// </summary>
    public void ResetDayRecord()
    {
        ClearTimes = 0;

        StrFillTimes = 0;

        SetMagicStoneTakeCount(0);

        SetGoodsRefreshCount(0);
        
        SetTowerFreeCount(3);
        SetTowerForceCount(0);

        UpdateDayFetchCount(0);
        UpdateAideGainDayResetCount(0);
        UpdateAideGainDayResetFreeCount(1);

        ResetLevelClearCount();

        MissionManager.Instance.PublicDayMission();

        // The next reset is 06:00 on the day after the current real time, whatever the current
        // hour.
        DateTime dt = DateTime.Parse(Common.Instance.CurRealTime) + new TimeSpan(1, 0, 0, 0);
        DateTime dtn = new DateTime(dt.Year, dt.Month, dt.Day, 6, 0, 0);
        UpdateNextRefreshTime(dtn.ToString());

        if (OnDayRecordReset != null)
            OnDayRecordReset();
    }

    #region JSON

	/// <summary>
	/// The presence of the CurVehicle key marks an existing profile. Init creates it through the
	/// CurVehicle setter.
	/// </summary>
	public bool HasPrefs()
	{
        return CacheHasKey("CurVehicle");
	}

	/// <summary>
	/// Empties the current cache and rewrites the file, wipes all PlayerPrefs, then installs a
	/// blank object whose fields hold their defaults until Init runs.
	/// </summary>
	public static void New()
	{
        if (Instance != null)
            Instance.CacheDeleteAll();

        // This also erases the SaveDecryptFlag that CacheSave just set, so Decrypt selects
        // GetCryptKeyOld until the next CacheSave.
        PlayerPrefs.DeleteAll();

        Instance = new PlayerInfo();
	}

    /// <summary>
    /// Seeds a new profile through the normal setters, so every value reaches the cache, with
    /// auto-save off so that one CacheSave at the end writes it all. It must run on Instance,
    /// because parts of it go through Instance.
    /// </summary>
    public void Init()
    {
        AutoSave = false;

        // After New the cache is empty, so these defaults apply, for example 10000 GP.
        GP = CacheGetInt("GP",10000);
        CP = CacheGetInt("CP",0);
        MagicKey = CacheGetInt("MagicKey",0);
        FillMoney = CacheGetInt("FillMoney",0);

        m_vehicle_infos.Clear();

        ActiveVehicle("HX");
        CurVehicle = "HX";
        UpdateVehicleFreeSkillCount("HX", 3);

        UpdateFootStep(GetCharactorStartCity().Key, string.Empty);

        // Every ball starts at rank 1 with 6 rank-0 stuff. The three starting heroes are then
        // raised to rank 2 and power 5.
        for (int i = 0; i < m_item_ball_ranks.Length; i++)
        {
            SetItemBallRank((Ball.ItemBallType)i, 1);

            SetStuffCount(((Ball.ItemBallType)i).ToString(), 0, 6);
        }
        for (int i = 0; i < m_effect_ball_ranks.Length; i++)
        {
            SetEffectBallRank((Ball.EffectBallType)i, 1);

            SetStuffCount(((Ball.EffectBallType)i).ToString(), 0, 6);
        }

        UpdateClearProg();

        UnlockHero(Ball.ItemBallType.CurveArea.ToString());
        UnlockHero(Ball.ItemBallType.LineMulti.ToString());
        UnlockHero(Ball.ItemBallType.CurveMulti.ToString());

        SetItemBallRank(Ball.ItemBallType.CurveArea, 2);
        SetItemBallPower(Ball.ItemBallType.CurveArea, 5.0f);
        SetItemBallRank(Ball.ItemBallType.LineMulti, 2);
        SetItemBallPower(Ball.ItemBallType.LineMulti, 5.0f);
        SetItemBallRank(Ball.ItemBallType.CurveMulti, 2);
        SetItemBallPower(Ball.ItemBallType.CurveMulti, 5.0f);

        m_aide_gain_info = new AideGainInfo();

	    SetStuffCount("Gear", 0, 3);

        Instance.VersionReward = 1.2f;

		// Re-enabled before the final save. CacheSave then writes unconditionally anyway.
		AutoSave = true;

        CacheSave();
    }

    /// <summary>
    /// Rebuilds every field from the cache dictionary, which Cache must fill first, and returns at
    /// once when there is no profile marker. It writes fields directly rather than through setters,
    /// so nothing is saved or raised until CheckUnlockInfo and OnLoadComplete. It adds to
    /// collections without clearing them, so call it once per object.
    /// </summary>
    public void Load()
    {
        if (!HasPrefs())
            return;

        m_is_user_regist = CacheGetBool("IsUserRegist", false);
        m_username = CacheGetString("Username");
        // An unregistered but named profile retries its server registration on every load.
        if (!m_is_user_regist && m_username != string.Empty)
            HTTPServer.Instance.UserRegist(m_username);

        m_gp.SetValue(Mathf.Max(0, CacheGetInt("GP", 0)));
        m_cp.SetValue(Mathf.Max(0, CacheGetInt("CP", 0)));
        m_magic_key.SetValue(Mathf.Max(0, CacheGetInt("MagicKey", 0)));

        m_buy_gp = CacheGetInt("BuyGP", 0);
        m_buy_cp = CacheGetInt("BuyCP", 0);
        m_buy_magic_key = CacheGetInt("BuyMagicKey", 0);

        m_fill_money = CacheGetInt("FillMoney", 0);

        m_clear_times = CacheGetInt("ClearTimes", 0);

        m_max_str.SetValue(CacheGetInt("MaxStr", 100));
        m_remain_str.SetValue(Mathf.Max(0, CacheGetInt("RemainStr", 100)));
        m_rev_str_time = CacheGetString("RevStrTS", "2000-01-01");
        m_str_fill_times = CacheGetInt("StrFillTimes", 0);

        m_version_reward = CacheGetFloat("VersionReward", 1.0f);

        m_next_refresh_time = CacheGetString("NextRefTime", "2000-01-01");
        
        for (int i = 0; i < m_item_ball_ranks.Length; i++)
        {
            m_item_ball_ranks[i] = CacheGetInt(((Ball.ItemBallType)i).ToString(), 1);
        }
        for (int i = 0; i < m_effect_ball_ranks.Length; i++)
        {
            m_effect_ball_ranks[i] = CacheGetInt(((Ball.EffectBallType)i).ToString(), 1);
        }

        for (int i = 0; i < m_item_ball_powers.Length; i++)
        {
            m_item_ball_powers[i] = CacheGetFloat(((Ball.ItemBallType)i).ToString() + "_PW", 1.0f);
        }
        for (int i = 0; i < m_effect_ball_powers.Length; i++)
        {
            m_effect_ball_powers[i] = CacheGetFloat(((Ball.EffectBallType)i).ToString() + "_PW", 1.0f);
        }

        m_cur_vehicle = CacheGetString("CurVehicle");

        foreach(VehicleDB.Vehicle veh in VehicleDB.Instance.Vehicles)
        {
            if (CacheHasKey("Vehicle_" + veh.Key))
            {
                VehicleInfo vi = new VehicleInfo(veh.Key);
                vi.PowerupRanks = new float[3];

                for (int i = 0; i < 3; i++)
                {
                    // Both the "_BT_" and "_Boost_" keys are read, and the larger rank is kept.
                    vi.BoostRanks[i] = Mathf.Max(CacheGetInt("Vehicle_" + veh.Key + "_BT_" + i.ToString(), 0), CacheGetInt("Vehicle_" + veh.Key + "_Boost_" + i.ToString(), 0));
                    vi.PowerupRanks[i] = CacheGetFloat("Vehicle_" + veh.Key + "_PW_" + i.ToString(), 0);
                }

                vi.LifeCount = CacheGetInt("Vehicle_" + veh.Key + "_Life", 5);
                // HX defaults to three free skills when its key is absent, and every other vehicle
                // to zero.
                vi.FreeSkillCount = CacheGetInt("Vehicle_" + veh.Key + "_FSC", veh.Key == "HX" ? 3 : 0);
                vi.LifeRevTS = CacheGetString("Vehicle_" + veh.Key + "LifeRevTS", "2000-1-1");
                vi.IsFinalActive = CacheGetBool("Vehicle_" + veh.Key + "_FAct", false);
                vi.WorkingAide = CacheGetString("Vehicle_" + veh.Key + "_Aide", veh.Key + "_0");

                m_vehicle_infos[veh.Key] = vi;
            }
        }

        // Only levels that exist in WorldDB are restored, in WorldDB's city and level order. That
        // order is the one UpdateClearProg's chain walk relies on.
        foreach(WorldDB.CityInfo ci in WorldDB.Instance.Cities)
        {
            foreach(WorldDB.LevelInfo li in ci.Levels)
            {
                string str_key = ci.Key + "@" + li.Key;
                if (CacheHasKey(str_key))
                {
                    int star_mask = CacheGetInt(str_key, 0);
                    int clear_count = CacheGetInt(str_key + "_CC", 0);
                    int reset_count = CacheGetInt(str_key + "_RC", 0);
                    m_clear_infos.Add(new LevelClearInfo(ci.Key, li.Key, star_mask, clear_count, reset_count));
                }
            }
        }

        UpdateClearProg();

        m_foot_step_city = CacheGetString("FootStepCity");
        m_foot_step_level = CacheGetString("FootStepLevel");
        // -1 when there is no foot step. Since -1 is below every city index, the locker check
        // below then keeps every city's cached lock flag.
        int ci_idx = string.IsNullOrEmpty(m_foot_step_city) ? -1 : WorldDB.Instance.FindCityIndexByKey(m_foot_step_city);

        m_is_boost_hero_unlock = CacheGetBool("BoostHeroUnlock", false);
        m_is_boost_vehicle_unlock = CacheGetBool("BoostVehicleUnlock", false);
        m_is_boost_aide_unlock = CacheGetBool("BoostAideUnlock", false);

        // Restores the prefix-keyed collections in one pass over all entries. The first matching
        // prefix wins. For example, "Stuff_Gear_0" becomes m_stuffs["Gear_0"].
        foreach (KeyValuePair<string, string> kvp in m_cache_dic)
        {
            if(kvp.Key.IndexOf("Stuff_") == 0)
            {
                string s = kvp.Key.Substring("Stuff_".Length);
                m_stuffs[s] = CacheGetInt(kvp.Key, 0);
            }
            else if (kvp.Key.IndexOf("Achieve_") == 0 && kvp.Key.IndexOf("_Take") == -1 && kvp.Key.IndexOf("_Param") == -1)
            {
                int take = CacheGetInt(kvp.Key + "_Take", 0);
                int param = CacheGetInt(kvp.Key + "_Param", 0);
                // The stage is parsed from the stored value, so a non-integer value throws
                // FormatException.
                AchieveInfo ai = new AchieveInfo(kvp.Key, int.Parse(kvp.Value), param, take);
                m_achieve_infos[kvp.Key] = ai; 
            }
            else if (kvp.Key.IndexOf("Msn_Key_") == 0)
            {
                int prog = CacheGetInt("Msn_Prog_" + kvp.Value, 0);
                bool take = CacheGetBool("Msn_Take_" + kvp.Value, false);
                float bias = CacheGetFloat("Msn_Bias_" + kvp.Value, 0);
                m_mission_infos[kvp.Value] = new MissionInfo(kvp.Value, prog, take, bias);
            }
            else if (kvp.Key.IndexOf("Vehicle_Buff_Key_") == 0)
            {
                VehicleDB.BoostType bt = (VehicleDB.BoostType)CacheGetInt("Vehicle_Buff_Boost_" + kvp.Value, 0);
                string st = CacheGetString("Vehicle_Buff_Time_" + kvp.Value, DateTime.Now.ToString());
                int param = CacheGetInt("Vehicle_Buff_Param_" + kvp.Value, 0);
                int sec = CacheGetInt("Vehicle_Buff_Sec_" + kvp.Value, 0);
                VehicleBuffInfo vbi = new VehicleBuffInfo(kvp.Value,bt,param, st,sec);
                // Expired buffs are left out of memory, but their cache keys stay until
                // DelVehicleBuffInfo or ClearVehicleBuffInfo removes them.
                if (vbi.RemainTime > 0)
                {
                    m_vehicle_buffer_infos[kvp.Value] = vbi;
                }
            }
            else if(kvp.Key.IndexOf("Aide_Key_")== 0)
            {
                int rank = CacheGetInt("Aide_Rank_" + kvp.Value, 0);
                AideInfo ai = new AideInfo(kvp.Value, rank);
                m_aide_infos[kvp.Value] = ai;
            }
            else if (kvp.Key.IndexOf("Aide_Sole_") == 0)
            {
                string city_key = kvp.Key.Substring("Aide_Sole_".Length);
                // The suffix after the prefix is the key that SetAideSole was called with.
                m_aide_soles[city_key] = int.Parse(kvp.Value);
            }
            else if(kvp.Key.IndexOf("Gamble_Key_") == 0)
            {
                string act_time = CacheGetString("Gamble_Act_" + kvp.Value, DateTime.Now.ToString());
                GambleInfo gi = new GambleInfo(kvp.Value, act_time);
                m_gamble_infos[kvp.Value] = gi;
            }
            else if(kvp.Key.IndexOf("UnlockHero_") == 0)
            {
                m_unlock_hero_infos[kvp.Value] = new UnlockHeroInfo(kvp.Value);
            }
            else if (kvp.Key.IndexOf("UnlockMonster_") == 0)
            {
                m_unlock_mst_infos[kvp.Value] = new UnlockMonsterInfo(kvp.Value);
            }
            else if(kvp.Key.IndexOf("ShareFlags_") == 0)
            {
                m_share_flags[kvp.Value] = new ShareFlag(kvp.Value);
            }
            else if(kvp.Key.IndexOf("Flags_Str_") == 0)
            {
                string k_s = kvp.Key.Substring("Flags_Str_".Length);
                m_flags[k_s] = kvp.Value;
            }
        }

        // Leaderboard slots 0 to 9 are stored under the prefix, the city key and the slot number
        // concatenated. An empty name ends nothing, because every slot is checked.
        for (int i = 0; i < WorldDB.Instance.Cities.Count; i++)
        {
            WorldDB.CityInfo ci = WorldDB.Instance.Cities[i];

            List<CityStarGroupInfo.Member> ms = new List<CityStarGroupInfo.Member>();
            for (int j = 0; j < 10; j++)
            {
				string m_name = CacheGetString("CSG_Name_" + ci.Key + j);
				if (m_name != string.Empty)
                {
                    string star = CacheGetString("CSG_Star_" + ci.Key + j);
                    int t_time = CacheGetInt("CSG_TT_" + ci.Key + j, 0);
                    bool is_p = CacheGetBool("CSG_Player_" + ci.Key + j, false);
                    ms.Add(new CityStarGroupInfo.Member(m_name, int.Parse(star), t_time, is_p));
                }
            }

            CityStarGroupInfo csgi = new CityStarGroupInfo(ci.Key);
            csgi.City = ci.Key;
            csgi.Members = ms;
            csgi.Members.Sort(CompareCSG);
            m_csg_infos[ci.Key] = csgi;

            if (CacheGetInt("RewardCSG_" + ci.Key, 0) != 0)
            {
                // IsFirst is read from one key shared by all cities, not a per-city key.
                m_reward_csgs.Add(ci.Key, new RewardCSG(ci.Key, CacheGetString("RewardCSG_LastTakeTime" + ci.Key, DateTime.Now.ToString()), CacheGetBool("RewardCSG_IsFirst", false)));
            }

            if (CacheGetInt("CityLocker_" + ci.Key,0) != 0)
            {
                // A city keeps its cached lock only if it lies past the foot-step city, or is the
                // foot-step city with no level recorded. For example, with the foot step in city 2
                // at a level, cities 0 to 2 load unlocked and city 3 keeps its cached flag.
                bool is_locked = (ci_idx < i || (ci_idx == i && string.IsNullOrEmpty(m_foot_step_level))) && CacheGetBool("CityLocker_IsLocked_" + ci.Key, true);

                m_city_locker.Add(ci.Key, new CityLocker(ci.Key, CacheGetString("CityLocker_Time_" + ci.Key, DateTime.Now.ToString()), is_locked));
            }

            if (CacheGetInt("RewardPassCity_" + ci.Key, 0) != 0)
            {
                m_reward_pass.Add(ci.Key, new RewardPassCity(ci.Key, CacheGetInt("RewardPassCity_Star_" + ci.Key, 0), CacheGetBool("RewardPassCity_Take_" + ci.Key, false)));
            }
        }

        m_aide_gain_info.DayFetchCount = CacheGetInt("Aide_Gain_DFC", 0);
        m_aide_gain_info.DayResetCount = CacheGetInt("Aide_Gain_DRC", 0);
        m_aide_gain_info.DayResetFreeCount = CacheGetInt("Aide_Gain_DRC_Free", 0);

        for (int i = 0; i < m_aide_gain_info.DayFetchAides.Length; i++)
            m_aide_gain_info.DayFetchAides[i] = CacheGetString("Aide_Gain_Aides_" + i.ToString(), "HX_0");

        m_pet_feed_count = CacheGetInt("Pet_Feed_Count", 0);
        m_pet_feed_time = CacheGetString("Pet_Feed_Time", 2000.ToString() + "-1-1");
        m_pet_unlock = CacheGetBool("Pet_Unlock", false);

        m_tower_infos.TowerLevel = CacheGetInt("Tower_Level", 0);
        m_tower_infos.TowerLevelMax = CacheGetInt("Tower_LevelMax", 0);
        m_tower_infos.FieldIndex = CacheGetInt("Tower_FI", 0);
        m_tower_infos.StarCount = CacheGetInt("Tower_Star", 0);
        m_tower_infos.ForceCount = CacheGetInt("Tower_Force", 0);
        m_tower_infos.FreeCount = CacheGetInt("Tower_Free", 2);

        m_magic_stone.TakeTime = CacheGetString("MagStone_TT", 2000.ToString() + "-1-1");
        m_magic_stone.TakeCount = CacheGetInt("MagStone_TC", 1);

        m_goods_infos.RefreshCount = CacheGetInt("Goods_RC", 0);
        m_goods_infos.LastRefreshTime = CacheGetString("Goods_RT", "2000-01-01");

        // At most six goods are restored, stopping at the first missing index.
        for (int i = 0; i < 6; i++)
        {
            if (!CacheHasKey("Goods_Name_" + i))
                break;

            GoodsItem gi = new GoodsItem();

            gi.Name = CacheGetString("Goods_Name_"+i);
            gi.GT = (GoodsType)CacheGetInt("Goods_GT_" + i, 0);
            gi.SubType = CacheGetString("Goods_ST_" + i);
            gi.Count = CacheGetInt("Goods_CT_"+i,0);
            gi.PriceKey = CacheGetString("Goods_PK_" + i);
            gi.PriceValue = CacheGetInt("Goods_PV_" + i, 0);
            // A missing sale flag counts as sold.
            gi.HasSale = CacheGetBool("Goods_Sale_" + i, true);

            m_goods_infos.Items.Add(gi);
        }

        // Reconciles the derived state before loading achievements. OnLoadComplete fires last, so
        // subscribers see the finished profile.
        CheckUnlockInfo();

        Common.Instance.LoadAchieve();

        if (OnLoadComplete != null)
            OnLoadComplete();
    }

    public void UpdateInfo()
    {
        if (OnInfoUpdate != null)
            OnInfoUpdate();
    }

    /// <summary>
    /// Brings the derived state in line with the rules. It unlocks heroes and boost features from
    /// cleared levels, raises powers to their rank minimums, caps boost and aide ranks, ensures
    /// base aides and gamble entries exist, resets the pet feed count when it is stale, and fills
    /// empty goods. The file is written once at the end.
    /// </summary>
    public void CheckUnlockInfo()
    {
        bool auto_save_flag = AutoSave;
        AutoSave = false;

        foreach (KeyValuePair<string, LocalDataProvoider.HeroUnlockInfo> kvp in LocalDataProvoider.HeroUnlockInfos)
        {
            if (!UnlockHeroInfos.ContainsKey(kvp.Key) && GetLevelClearMask(kvp.Value.City, kvp.Value.Level) != 0)
                Instance.UnlockHero(kvp.Key);
        }
        if (!Instance.IsBoostHeroUnlock && Instance.GetLevelClearMask("THD","03") != 0)
            Instance.IsBoostHeroUnlock = true;
        if (!Instance.IsBoostVehicleUnlock && Instance.GetLevelClearMask("THD", "04") != 0)
            Instance.IsBoostVehicleUnlock = true;
        if (!Instance.IsBoostAideUnlock && Instance.GetLevelClearMask("THD", "06") != 0)
            Instance.IsBoostAideUnlock = true;

        for (int i = 0; i < m_item_ball_ranks.Length; i++)
        {
            // The table is indexed by rank minus 2, so rank 1 is skipped and rank 2 uses entry 0.
            // For example, at rank 3 with entry 1 above the current power, the power is raised to
            // entry 1.
            if (m_item_ball_ranks[i] > 1 && PartnerCfg.Inst.BallBoostToPower[m_item_ball_ranks[i] - 2] > m_item_ball_powers[i])
                SetItemBallPower((Ball.ItemBallType)i, PartnerCfg.Inst.BallBoostToPower[m_item_ball_ranks[i] - 2]);
        }
        for (int i = 0; i < m_effect_ball_ranks.Length; i++)
        {
            if (m_effect_ball_ranks[i] > 1 && PartnerCfg.Inst.BallBoostToPower[m_effect_ball_ranks[i] - 2] > m_effect_ball_powers[i])
                SetEffectBallPower((Ball.EffectBallType)i, PartnerCfg.Inst.BallBoostToPower[m_effect_ball_ranks[i] - 2]);
        }

        foreach (VehicleInfo vi in VehicleInfos.Values)
        {
            if(!m_aide_infos.ContainsKey(vi.Key + "_0"))
            {
                AddAide(vi.Key + "_0");
                SetVehicleWorkingAide(vi.Key, vi.Key + "_0");
            }
            for (int i = 0; i < 3; i++)
            {
                // The vehicle table is indexed by rank minus 1, so rank 1 uses entry 0. Powers are
                // only raised, never lowered.
                if (vi.BoostRanks[i] > 0 && VehicleCfg.Inst.BoostToPower[vi.BoostRanks[i] - 1] > vi.PowerupRanks[i])
                    SetVehiclePowerupInfo(vi.Key, i, VehicleCfg.Inst.BoostToPower[vi.BoostRanks[i] - 1]);
                // Caps the boost rank at the last valid index of BoostSpend.
                if(vi.BoostRanks[i] > VehicleCfg.Inst.BoostSpend.Length - 1)
                    SetVehicleBoostInfo(vi.Key, i, VehicleCfg.Inst.BoostSpend.Length - 1);
            }
            // A nonzero legacy-style "_Boost_3" entry turns on the final activation when it is not
            // already on.
            if(CacheGetInt("Vehicle_"+vi.Key+"_Boost_"+3,0)!=0 && !vi.IsFinalActive)
                SetVehicleFinalAct(vi.Key,true);
        }

        foreach (AideInfo ai in Instance.AideInfos.Values)
        {
            if (ai.Rank > AideCfg.Inst.AideBoostSpend.Length - 1)
                SetAideRank(ai.Key, AideCfg.Inst.AideBoostSpend.Length - 1);
        }

        if (!Instance.GambleInfos.ContainsKey(UI_GambleDial.GAMBLE_KEY))
            UpdateGambleInfo(UI_GambleDial.GAMBLE_KEY);
        if (!Instance.GambleInfos.ContainsKey(UI_GambleGBox.GAMBLE_KEY))
            UpdateGambleInfo(UI_GambleGBox.GAMBLE_KEY);
        if (!Instance.GambleInfos.ContainsKey(UI_GambleTiger.GAMBLE_KEY))
            UpdateGambleInfo(UI_GambleTiger.GAMBLE_KEY);


        // The feed count resets when more than twice PetFeedTime seconds have passed since the
        // last feed.
        if ((DateTime.Now - DateTime.Parse(m_pet_feed_time)).TotalSeconds > LocalDataProvoider.PetFeedTime * 2)
            PetFeedCount = 0;

        if (m_goods_infos.Items.Count == 0)
            Instance.CheckRefreshGoods();

        CacheSave();

        AutoSave = auto_save_flag;
    }

    #endregion

    #region 缓存管理
    public bool HasCache { get { return m_has_cache; } }

    public void Cache()
    {
        CacheLoad();
    }

    /// <summary>
    /// Fills the dictionary from the save file. A missing file returns false and leaves the
    /// dictionary and HasCache unchanged.
    /// </summary>
    private bool CacheLoad()
    {
		byte[] result = null;

		string path = Application.persistentDataPath + "/save";

        if (!File.Exists(path))
            return false;

        FileStream fs = File.Open(path, FileMode.Open);

        if (fs.Length > 0)
        {
            result = new byte[fs.Length];
            fs.Read(result, 0, (int)fs.Length);
        }

        fs.Close();

        m_has_cache = true;

        // The decrypted text can end in zero characters from padding. Its last fragment then has
        // no '#' and is skipped below.
        string decrypt = Decrypt(result);

        string[] kvps = decrypt.Split(';');

        foreach (string kvp in kvps)
        {
            // Splits at the first '#', so a value may contain '#' but a key may not. A later
            // duplicate key overwrites an earlier one.
            int split = kvp.IndexOf('#');
            if (split == -1)
                continue;
            string k = kvp.Substring(0, split);
            string v = kvp.Substring(split + 1);
            m_cache_dic[k] = v;
        }

        return true;
    }

    /// <summary>
    /// Rewrites the whole file from the dictionary. FileMode.Create truncates any previous content.
    /// </summary>
    public void CacheSave()
    {
        StringBuilder sb = new StringBuilder(1024 * 100);

		foreach (KeyValuePair<string, string> kvp in m_cache_dic)
		{
            sb.Append(kvp.Key);
            sb.Append("#");
            sb.Append(kvp.Value);
            sb.Append(";");
		}

        byte[] result = Encrypt(sb.ToString());

        FileStream fs = File.Open(Application.persistentDataPath + "/save", FileMode.Create);

        if (result.Length > 0)
            fs.Write(result, 0, result.Length);

        fs.Flush();
        fs.Close();

        // From here on, Decrypt uses GetCryptKey rather than GetCryptKeyOld.
        PlayerPrefs.SetInt("SaveDecryptFlag", 1);

        Debug.Log("CacheSave  " + DateTime.Now.ToString());
        if(Vehicle.Instance!=null)
            Debug.Log("CacheSave  Runtime  " + DateTime.Now.ToString());
    }
    
    public bool CacheHasKey(string k) { return m_cache_dic.ContainsKey(k); }
    public void CacheDelete(string k) { if(m_cache_dic.ContainsKey(k)) m_cache_dic.Remove(k); }
    /// <summary>
    /// Writes the now-empty dictionary to the file immediately.
    /// </summary>
    public void CacheDeleteAll() { m_cache_dic.Clear(); CacheSave(); }

    /// <summary>
    /// Missing keys return the default. Present values go through bool, int or float Parse with the
    /// current culture, and a malformed value throws FormatException.
    /// </summary>
    public bool CacheGetBool(string k, bool def) { return m_cache_dic.ContainsKey(k) ? bool.Parse(m_cache_dic[k]) : def; }
    public void CacheSetBool(string k, bool v) { m_cache_dic[k] = v.ToString(); }
    public int CacheGetInt(string k, int def) { return m_cache_dic.ContainsKey(k) ? int.Parse(m_cache_dic[k]) : def; }
    public void CacheSetInt(string k, int v) { m_cache_dic[k] = v.ToString(); }
    public float CacheGetFloat(string k, float def) { return m_cache_dic.ContainsKey(k) ? float.Parse(m_cache_dic[k]) : def; }
    public void CacheSetFloat(string k, float v) { m_cache_dic[k] = v.ToString(); }
    public string CacheGetString(string k) { return m_cache_dic.ContainsKey(k) ? m_cache_dic[k] : string.Empty; }
    public string CacheGetString(string k, string def) { return m_cache_dic.ContainsKey(k) ? m_cache_dic[k] : def; }
    public void CacheSetString(string k, string v) { m_cache_dic[k] = v; }

    /// <summary>
    /// Builds a DES key from Common.Instance.DeviceID, and GetCryptKey does the same from UniqueID.
    /// Only the ID differs between them.
    /// </summary>
    private DESCryptoServiceProvider GetCryptKeyOld()
    {
        string key = Common.Instance.DeviceID;
        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(key);
        byte[] crypt_key = new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88 };
        // The last up to eight ASCII bytes of the ID are copied in reverse. For example, an ID
        // ending "…JKLMNOPQ" gives Q,P,O,N,M,L,K,J. IDs shorter than eight bytes keep the fixed
        // default in the remaining positions.
        for (int i = 0; i < 8; i++)
        {
            if (i >= bytes.Length)
                break;
            crypt_key[i] = bytes[bytes.Length - i - 1];
        }
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        des.Key = crypt_key;
        des.IV = new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88 };
        return des;
    }
    private DESCryptoServiceProvider GetCryptKey()
    {
        string key = Common.Instance.UniqueID;
        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(key);
        byte[] crypt_key = new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88 };
        for (int i = 0; i < 8; i++)
        {
            if (i >= bytes.Length)
                break;
            crypt_key[i] = bytes[bytes.Length - i - 1];
        }
        DESCryptoServiceProvider des = new DESCryptoServiceProvider();
        des.Key = crypt_key;
        des.IV = new byte[] { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88 };
        return des;
    }
    /// <summary>
    /// Encodes the text as UTF-8 and runs it through DES with the provider's default CBC mode and
    /// PKCS7 padding. The result must be decrypted with the same ID-derived key.
    /// </summary>
    public byte[] Encrypt(string PlainText)
    {
        DESCryptoServiceProvider des = GetCryptKey();
        byte[] bs = System.Text.Encoding.UTF8.GetBytes(PlainText);
        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
        cs.Write(bs, 0, bs.Length);
        cs.FlushFinalBlock();
        byte[] result = ms.ToArray();
        cs.Close();
        ms.Close();
        return result;
    }

    public string Decrypt(byte[] datas)
    {
        MemoryStream ms = new MemoryStream(datas);
        DESCryptoServiceProvider des = null;
        // The key is chosen by SaveDecryptFlag, which is 0 until CacheSave has run on this device.
        if (PlayerPrefs.GetInt("SaveDecryptFlag", 0) == 0)
            des = GetCryptKeyOld();
        else
            des = GetCryptKey();
        CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Read);
        // The buffer is the ciphertext length, which is longer than the plaintext, so the string
        // keeps trailing zero characters that CacheLoad tolerates.
        byte[] bs = new byte[datas.Length];
        for (int n = 0, r; n < bs.Length && (r = cs.Read(bs, n, bs.Length - n)) > 0; n += r) { }
        string str = System.Text.Encoding.UTF8.GetString(bs);
        cs.Close();
        ms.Close();
        return str;
    }
	#endregion

	public float GetFightScore()
    {
        return GetFightScore(Instance.CurItemBalls, Instance.CurEffectBalls, Instance.CurVehicle);
    }

    /// <summary>
    /// Each ball adds rank/(BallBoostSpend.Length×6) and power/(BallPowerSpend.Length×6), weighted
    /// 0.4 and 0.6 and then halved. For example, one ball at rank 2 and power 5 with both lengths
    /// at 10 gives (0.4×2/60 + 0.6×5/60)×0.5 ≈ 0.0317.
    /// </summary>
    public float GetFightScoreBalls(List<Ball.ItemBallType> items, List<Ball.EffectBallType> effects)
    {
        float boost = 0.0f, pow = 0.0f;
        foreach (Ball.ItemBallType ibt in items)
        {
            boost += Instance.ItemBallRanks[(int)ibt] / (PartnerCfg.Inst.BallBoostSpend.Length * 6f);
            pow += Instance.ItemBallPowers[(int)ibt] / (PartnerCfg.Inst.BallPowerSpend.Length * 6f);
        }
        foreach (Ball.EffectBallType ebt in effects)
        {
            boost += Instance.EffectBallRanks[(int)ebt] / (PartnerCfg.Inst.BallBoostSpend.Length * 6f);
            pow += Instance.EffectBallPowers[(int)ebt] / (PartnerCfg.Inst.BallPowerSpend.Length * 6f);
        }

        float score = 0.0f;
        score += boost * 0.4f;
        score += pow * 0.6f;

        score *= 0.5f;

        return score;
    }

    /// <summary>
    /// The boost sum over the three slots is divided by BoostSpend.Length×3 and weighted 0.4. The
    /// power sum is divided by PowerSpendXP.Length×3 and weighted 0.5. The final activation adds
    /// 0.1, and the total is scaled by ScoreBias and 0.3.
    /// </summary>
    public float GetFightScoreVehicle(string vk)
    {
        VehicleDB.Vehicle v = VehicleDB.Instance.FindVehicle(vk);
        VehicleInfo vi = Instance.VehicleInfos[v.Key];

        float score = 0.0f;
        score += (vi.BoostRanks[0] + vi.BoostRanks[1] + vi.BoostRanks[2]) / (VehicleCfg.Inst.BoostSpend.Length * 3f) * 0.4f;
        score += (vi.PowerupRanks[0] + vi.PowerupRanks[1] + vi.PowerupRanks[2]) / (VehicleCfg.Inst.PowerSpendXP.Length * 3f) * 0.5f;
        score += vi.IsFinalActive ? 0.1f : 0.0f;

        score *= v.ScoreBias;

        score *= 0.3f;

        return score;

    }

    /// <summary>
    /// The same as GetFightScoreVehicle with one boost rank removed, so it is lower by exactly
    /// 0.4×ScoreBias×0.3/(BoostSpend.Length×3).
    /// </summary>
    public float GetFightScoreVehicleBoostDiff(string vk)
    {
        VehicleDB.Vehicle v = VehicleDB.Instance.FindVehicle(vk);
        VehicleInfo vi = Instance.VehicleInfos[v.Key];
        
        float score = 0.0f;
        score += (vi.BoostRanks[0] + vi.BoostRanks[1] + vi.BoostRanks[2] - 1) / (VehicleCfg.Inst.BoostSpend.Length * 3f) * 0.4f;
        score += (vi.PowerupRanks[0] + vi.PowerupRanks[1] + vi.PowerupRanks[2]) / (VehicleCfg.Inst.PowerSpendXP.Length * 3f) * 0.5f;
        score += vi.IsFinalActive ? 0.1f : 0.0f;

        score *= v.ScoreBias;

        score *= 0.3f;

        return score;
    }

    /// <summary>
    /// Blends the player's boost rank and the catalog rank, each counted from 1 and weighted 0.5,
    /// then scales by ScoreBias and 0.2. The aide must be in AideInfos.
    /// </summary>
    public float GetFightScoreAide(string ak)
    {
        AideDB.Aide a = AideDB.Instance.FindAide(ak);
        PlayerInfo.AideInfo ai = Instance.AideInfos[ak];

        float score_ai = 0.0f;
        score_ai += (ai.Rank + 1f) / AideCfg.Inst.AideBoostSpend.Length * 0.5f;
        score_ai += (a.Rank + 1f) / AideDB.AideRankMax * 0.5f;
        score_ai *= a.ScoreBias;

        score_ai *= 0.2f;

        return score_ai;
    }

    /// <summary>
    /// The vehicle must be owned and its WorkingAide present in AideInfos.
    /// </summary>
    public float GetFightScore(List<Ball.ItemBallType> items, List<Ball.EffectBallType> effects, string vk)
    {
        float score_balls = GetFightScoreBalls(items, effects);
        float score_vehi = GetFightScoreVehicle(vk);
        float score_aide = GetFightScoreAide(Instance.VehicleInfos[vk].WorkingAide);

        return score_balls + score_vehi + score_aide;
    }

    public Dictionary<string, GambleInfo> GambleInfos { get { return m_gamble_infos; } }
    /// <summary>
    /// The first call for a key stamps a long-past time, so RemainSec is 0 immediately. Later calls
    /// stamp the snapped current time.
    /// </summary>
    public void UpdateGambleInfo(string k)
    {
        string act_time = string.Empty;

        if (!Instance.GambleInfos.ContainsKey(k))
        {
            act_time = ((2000).ToString() + "-1-1");
        }
        else
        {
            DateTime curt = DateTime.Parse(Common.Instance.CurRealTime);
            act_time = Common.GetTimeSnap(curt, new int[] { -6, 6, 18, 24 }).ToString();
        }

		m_gamble_infos[k] = new GambleInfo(k, act_time);

		CacheSetString("Gamble_Key_" + k, k);
        CacheSetString("Gamble_Act_" + k, act_time);

        if (AutoSave)
            CacheSave();
    }

    #region Aide
    public Dictionary<string, AideInfo> AideInfos { get { return m_aide_infos; } }
    /// <summary>
    /// New aides start at rank 0 with a sole entry. If the aide's catalog rank is above 0 and its
    /// vehicle's working aide has catalog rank 0, the new aide takes over as working aide. Existing
    /// keys return without any effect.
    /// </summary>
    public void AddAide(string k)
    {
        if (m_aide_infos.ContainsKey(k))
            return;

        m_aide_infos.Add(k, new AideInfo(k, 0));

        if (!m_aide_soles.ContainsKey(k))
            SetAideSole(k, 0);

        CacheSetString("Aide_Key_" + k, k);
        CacheSetInt("Aide_Rank_" + k, 0);

        AideDB.Aide a = AideDB.Instance.FindAide(k);
        if (a.Rank > 0 && VehicleInfos.ContainsKey(a.VehicleKey))
        {
            AideDB.Aide working = AideDB.Instance.FindAide(VehicleInfos[a.VehicleKey].WorkingAide);
            if (working.Rank == 0)
                Instance.SetVehicleWorkingAide(a.VehicleKey, a.Key);
        }

        if (AutoSave)
            CacheSave();

        if (OnAideFetch != null)
            OnAideFetch(k);
    }
    public void SetAideRank(string k, int r)
    {
        if (!m_aide_infos.ContainsKey(k))
            return;

        m_aide_infos[k].Rank = r;

        CacheSetInt("Aide_Rank_" + k, r);

        if (AutoSave)
            CacheSave();
    }

    public Dictionary<string, int> AideSoles { get { return m_aide_soles; } }
    /// <summary>
    /// A missing key counts as 0, and results are stored unclamped, so DecreAideSole can go
    /// negative.
    /// </summary>
    public void IncreAideSole(string k, int c)
    {
        int cur = 0;
        m_aide_soles.TryGetValue(k, out cur);
        SetAideSole(k, cur + c);
    }
    public void DecreAideSole(string k, int c)
    {
        int cur = 0;
        m_aide_soles.TryGetValue(k, out cur);
        SetAideSole(k, cur - c);
    }
    public int GetAideSole(string k)
    {
        int cur = 0;
        m_aide_soles.TryGetValue(k, out cur);
        return cur;
    }
    public void SetAideSole(string k, int c)
    {
        m_aide_soles[k] = c;

        CacheSetInt("Aide_Sole_" + k, c);

        if (AutoSave)
            CacheSave();

        if (OnAideSoleUpdate != null)
            OnAideSoleUpdate(k);
    }

    /// <summary>
    /// Returns the first aide, in dictionary order, whose sole count covers its next cost. Owned
    /// aides below AideRankMax-1 check the boost cost, and unowned ones check the unlock cost for
    /// their catalog rank. It returns null when none qualify.
    /// </summary>
    public AideDB.Aide HasAideCanBoostOrUnlock()
    {
        foreach (KeyValuePair<string, int> kvp in Instance.AideSoles)
        {
            AideDB.Aide a = AideDB.Instance.FindAide(kvp.Key);
            if (Instance.AideInfos.ContainsKey(kvp.Key))
            {
                if (Instance.AideInfos[kvp.Key].Rank < AideDB.AideRankMax - 1)
                {
                    AideInfo ai = Instance.AideInfos[kvp.Key];
                    int dlt = AideCfg.Inst.GetAideBoostSpend(ai.Rank, a.Rank);
                    if (kvp.Value >= dlt)
                        return a;
                }
            }
            else if (kvp.Value >= AideCfg.Inst.AideUnlockSpend[a.Rank])
            {
                return a;
            }
        }
        return null;
    }

    public AideGainInfo AidGainInfo { get { return m_aide_gain_info; } }
    public void UpdateDayFetchCount(int count)
    {
        m_aide_gain_info.DayFetchCount = count;

        CacheSetInt("Aide_Gain_DFC", m_aide_gain_info.DayFetchCount);

        if (AutoSave)
            CacheSave();
    }
    public void UpdateAideGainDayResetCount(int count)
    {
        m_aide_gain_info.DayResetCount = count;

        CacheSetInt("Aide_Gain_DRC", m_aide_gain_info.DayResetCount);

        if (AutoSave)
            CacheSave();
    }
    public void UpdateAideGainDayResetFreeCount(int count)
    {
        m_aide_gain_info.DayResetFreeCount = count;

        CacheSetInt("Aide_Gain_DRC_Free", m_aide_gain_info.DayResetFreeCount);

        if (AutoSave)
            CacheSave();
    }
    /// <summary>
    /// The array length follows the input, and only indices that exist in it are cached.
    /// </summary>
    public void UpdateDayAides(AideDB.Aide[] aides)
    {
        m_aide_gain_info.DayFetchAides = new string[aides.Length];
        for (int i = 0; i < aides.Length; i++)
        {
            m_aide_gain_info.DayFetchAides[i] = aides[i].Key;
            CacheSetString("Aide_Gain_Aides_" + i.ToString(), aides[i].Key);
        }

        if (AutoSave)
            CacheSave();
    }
    #endregion

    #region passreward
    /// <summary>
    /// Records a pending pass reward for the city with its star count, replacing any earlier
    /// record.
    /// </summary>
    public bool AddRewardPassCity(string key, int star)
    {
        m_reward_pass[key] = new RewardPassCity(key, star, false);

        CacheSetInt("RewardPassCity_" + key, 1);
        CacheSetInt("RewardPassCity_Star_" + key, star);
        CacheSetBool("RewardPassCity_Take_" + key,false);

        if (AutoSave)
            CacheSave();

        return true;
    }

    /// <summary>
    /// The amount is the city's table value times the stored stars. For example, a table value of
    /// 100 and 7 stars gives 700. It returns 0 when there is no record or it has been taken.
    /// </summary>
    public int GetRewardPassCity(string key)
    {
        if (!m_reward_pass.ContainsKey(key))
            return 0;
        if (m_reward_pass[key].HasTake)
            return 0;
        return LocalDataProvoider.RewardPassCity[WorldDB.Instance.FindCityIndexByKey(key)] * m_reward_pass[key].StarCount;
    }
    /// <summary>
    /// The amount is computed before HasTake is set, because GetRewardPassCity returns 0 once the
    /// reward is taken.
    /// </summary>
    public void TakeRewardPassCity(string key)
    {
        if (!m_reward_pass.ContainsKey(key))
            return;

        if (m_reward_pass[key].HasTake)
            return;

        Instance.GP += GetRewardPassCity(key);

        m_reward_pass[key].HasTake = true;

        CacheSetBool("RewardPassCity_Take_" + key, true);

        if (AutoSave)
            CacheSave();
    }
    #endregion

    #region CSG
    public Dictionary<string, CityStarGroupInfo> CityStarGroupInfos { get { return m_csg_infos; } }
    /// <summary>
    /// Sorts the caller's list in place and keeps it. The "Tower" board stays in memory only, while
    /// other boards cache name, star and player flag per slot.
    /// </summary>
    public void UpdateCityStarInfo(string key, List<CityStarGroupInfo.Member> members)
    {
        CityStarGroupInfo csgi = new CityStarGroupInfo(key);
        csgi.City = key;
        csgi.Members = members;

        csgi.Members.Sort(CompareCSG);

        m_csg_infos[key] = csgi;

        if(key != "Tower")
        {
            for(int i = 0;i<csgi.Members.Count;i++)
            {
                CacheSetString("CSG_Name_" + key + i, csgi.Members[i].Name);
                CacheSetString("CSG_Star_" + key + i, csgi.Members[i].Star.ToString());
                CacheSetBool("CSG_Player_" + key + i, csgi.Members[i].IsPlayer);
            }
        }

        if (OnUpdateCSG != null)
            OnUpdateCSG(key);

        if (AutoSave)
            CacheSave();
    }

    /// <summary>
    /// Higher star counts come first. On a tie where the first argument is the player, the result
    /// is -1, placing the player ahead.
    /// </summary>
    private static int CompareCSG(CityStarGroupInfo.Member m0, CityStarGroupInfo.Member m1)
    {
        int ret = m1.Star - m0.Star;
        if (ret == 0 && m0.IsPlayer)
        {
            if (m0 != m1)
                ret = -1;
        }
        return ret;
    }

    /// <summary>
    /// The player's zero-based place on the board, or 9 when the board or the player is missing.
    /// </summary>
    public int GetRankCSG(string k)
    {
        if (!CityStarGroupInfos.ContainsKey(k))
            return 9;
        for (int i = 0; i < CityStarGroupInfos[k].Members.Count; i++)
        {
            if (CityStarGroupInfos[k].Members[i].IsPlayer)
                return i;
        }
        return 9;
    }

	#region RewardCSG

    /// <summary>
    /// Backdates the last take by CSGRewardSec/3600 whole hours, so a reward is due at once. For
    /// example, 7200 seconds gives two hours back.
    /// </summary>
    public bool AddRewardCSG(string key)
    {
        m_reward_csgs[key] = new RewardCSG(key, (DateTime.Parse(Common.Instance.CurRealTime) - new TimeSpan(LocalDataProvoider.CSGRewardSec / 3600, 0, 0)).ToString(), true);

        CacheSetInt("RewardCSG_" + key, 1);
        CacheSetString("RewardCSG_LastTakeTime" + key, m_reward_csgs[key].LastTakeTime);
        CacheSetBool("RewardCSG_IsFirst", true);

        if (AutoSave)
            CacheSave();

        return true;
    }

    public int GetRewardCSG(string key)
    {
        if (!m_reward_csgs.ContainsKey(key))
            return 0;

        DateTime dt = DateTime.Parse(m_reward_csgs[key].LastTakeTime);
        TimeSpan ts = DateTime.Parse(Common.Instance.CurRealTime) - dt;
        if (ts.Ticks < 0)
            return 0;

        // Whole elapsed hours are divided by the period in hours and capped at 1, so the result is
        // 0 or one table reward for the current rank. For example, with a two-hour period, 1h59
        // gives 0 and 5h gives 1.
        return Mathf.Min(1,(int)ts.TotalHours / (LocalDataProvoider.CSGRewardSec / 3600)) * LocalDataProvoider.RewardCSGTable[GetRankCSG(key)];
    }

    public bool IsFirstTakeRewardCSG(string key)
    {
        if (!m_reward_csgs.ContainsKey(key))
            return false;
        return m_reward_csgs[key].IsFirstTake;
    }

    /// <summary>
    /// Grants the current amount, which may be 0, and returns true. It then sets the last take to
    /// the snapped time and clears the first-take flag.
    /// </summary>
    public bool TakeRewardCSG(string key)
    {
        if (!m_reward_csgs.ContainsKey(key))
            return false;

        int v = GetRewardCSG(key);
        Instance.GP += v;

		DateTime current_time = DateTime.Parse(Common.Instance.CurRealTime);
		DateTime time_snap = Common.GetTimeSnap(current_time, new int[] { -6, 6, 18, 24 });
		
        m_reward_csgs[key].LastTakeTime = time_snap.ToString();
        m_reward_csgs[key].IsFirstTake = false;

        CacheSetString("RewardCSG_LastTakeTime" + key, m_reward_csgs[key].LastTakeTime);
        CacheSetBool("RewardCSG_IsFirst", false);

        if (AutoSave)
            CacheSave();

        if (OnTakeRewardCSG != null)
            OnTakeRewardCSG(key, v);

        return true;
    }

    /// <summary>
    /// Seconds until CSGRewardSec has passed since the last take, floored at zero.
    /// </summary>
    public int GetNextTimeCSG(string key)
    {
        if (!m_reward_csgs.ContainsKey(key))
            return 0;

        DateTime dt = DateTime.Parse(m_reward_csgs[key].LastTakeTime);
        TimeSpan ts = DateTime.Parse(Common.Instance.CurRealTime) - dt;
        return Mathf.Max(0, LocalDataProvoider.CSGRewardSec - (int)ts.TotalSeconds);
    }

    /// <summary>
    /// The first city in WorldDB order with a nonzero reward, or an empty string when there is
    /// none.
    /// </summary>
    public string GetFirstRewardCSG()
    {
        foreach(WorldDB.CityInfo ci in WorldDB.Instance.Cities)
        {
            if (GetRewardCSG(ci.Key) != 0)
                return ci.Key;
        }
        return string.Empty;
    }

    #endregion

    #region CityLocker

    /// <summary>
    /// A new locker starts locked with its time set to now. An existing locker is left untouched.
    /// </summary>
    public void AddCityLocker(string k)
    {
        if (m_city_locker.ContainsKey(k))
            return;
        
		m_city_locker[k] = new CityLocker(k, DateTime.Now.ToString(), true);

        CacheSetInt("CityLocker_" + k, 1);
        CacheSetString("CityLocker_Time_" + k, m_city_locker[k].LockTime);
        CacheSetBool("CityLocker_IsLocked_" + k, true);

        if (AutoSave)
            CacheSave();

    }
    /// <summary>
    /// Creates the locker first when it is missing, so an unlock always leaves a record behind.
    /// </summary>
    public void UnlockCity(string k)
    {
        if (!m_city_locker.ContainsKey(k))
            AddCityLocker(k);

        m_city_locker[k].IsLocked = false;

        CacheSetBool("CityLocker_IsLocked_" + k, false);

        if (AutoSave)
            CacheSave();
    }

    /// <summary>
    /// A null city returns false before its index is used.
    /// </summary>
    public bool IsCityLock(string k)
    {
        WorldDB.CityInfo ci = WorldDB.Instance.FindCityByKey(k);
        int city_index = WorldDB.Instance.FindCityIndexByKey(k);

        if (ci == null || WorldDB.UnlockCityTableGP.GetValue(city_index) == null)
            return false;

        // The first city, and cities with no positive GP unlock cost, are never locked. Any other
        // city with no locker record counts as locked.
        if (ci.Prev == null || WorldDB.UnlockCityTableGP[city_index] <= 0)
            return false;

		if (!m_city_locker.ContainsKey(k))
            return true;

        return m_city_locker[k].IsLocked;
    }

    /// <summary>
    /// Twenty-four hours minus the time since locking, in seconds, and negative once that time has
    /// passed. For example, a city locked 10 hours ago gives 50400.
    /// </summary>
    public int GetCityLockerRemainTime(string k)
    {
        if (!m_city_locker.ContainsKey(k))
            return 0;

        TimeSpan ts = DateTime.Now - DateTime.Parse(m_city_locker[k].LockTime);
        ts = new TimeSpan(24, 0, 0) - ts;
        return (int)ts.TotalSeconds;
    }

    #endregion
    #endregion
    #region Share

    public Dictionary<string, ShareFlag> ShareFlags { get { return m_share_flags; } }
    /// <summary>
    /// Idempotent: an existing flag returns before caching or saving.
    /// </summary>
    public void AddShareFlag(string k)
    {
        if (m_share_flags.ContainsKey(k))
            return;
        m_share_flags[k] = new ShareFlag(k);

        CacheSetString("ShareFlags_" + k, k);

        if (AutoSave)
            CacheSave();
    }
    public bool HasShareFlag(string k)
    {
        return ShareFlags.ContainsKey(k);
    }

    #endregion

    #region Flags

	public Dictionary<string, string> Flags { get { return m_flags; } }
	/// <summary>
	/// Overwrites any existing value and persists it under "Flags_Str_" plus the key.
	/// </summary>
	public void SetFlags(string k, string v)
	{
		m_flags[k] = v;
        CacheSetString("Flags_Str_" + k, v);

        DoAutoSave();
	}
	/// <summary>
	/// Unknown keys return without saving.
	/// </summary>
	public void RemoveFlags(string k)
	{
		if (!m_flags.ContainsKey(k))
			return;
		m_flags.Remove(k);

		CacheDelete("Flags_Str_" + k);

        DoAutoSave();
	}

	#endregion
}
