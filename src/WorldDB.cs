/*
 * Holds the world's city and level data as a scene component, along with static balance tables for
 * towers, city unlocks and level resets. Awake publishes the component as Instance and links each
 * city and level to its parent and neighbours, because those links live in private fields that
 * Unity does not serialize. The lookup methods search Cities in list order, and the progress
 * methods turn a level or tower position into a fraction. The AutoFill methods overwrite tuning
 * fields on Main-mode levels based on each level's position across the whole world.
 * GetExtTextDescrib turns a level's extra objective into localized text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class WorldDB : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy. Because of ExecuteInEditMode it is also set while the
    /// scene is open in the editor.
    /// </summary>
    public static WorldDB Instance;

    [SerializeField]
    [HideInInspector]
    public List<CityInfo> Cities = new List<CityInfo>();

    /// <summary>
    /// The per-tower and per-city tables below each hold 16 entries, which matches this count.
    /// </summary>
    public static int MainCityCount = 16;
    public static int FightScoreBias = 10000;
    public static int TowerFreeTime = 21600;
    public static int MagicStoneTime = 21600;
    /// <summary>
    /// Per-tower values indexed by tower level, from 100 up to 400 in steps of 20.
    /// </summary>
    public static int[] TowerRewards = new int[] { 100, 120, 140, 160, 180, 200, 220, 240, 260, 280, 300, 320, 340, 360, 380, 400 };
    /// <summary>
    /// Stars needed at each tower level. GetMaxTowerStar sums them, and GetTowerProgress uses the
    /// length as the tower count.
    /// </summary>
    public static int[] TowerStarRequire = new int[] { 3, 3, 3, 3, 6, 6, 6, 6, 9, 9, 9, 9, 12, 12, 12, 12 };
    public static int[] UnlockCityTableGP = new int[] { 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000 };
    public static int[] UnlockCityTableKey = new int[] { 5, 5, 10, 10, 20, 30, 40, 60, 90, 120, 120, 150, 180, 210, 240, 270 };
    public static int GoodsRefreshTime = 43200;
    public static string TowerOpenCity = "JT";
    public static string CombinOpenCity = "YC";
    public static int DayClearTimes = 20;
    public static int BossDayClears = 3;
    /// <summary>
    /// Cost of each successive reset. GetLevelResetSpend repeats the last entry for every reset
    /// past the table's end.
    /// </summary>
    public static int[] LevelResetSpend = new int[] { 20, 50, 100 };

    /// <summary>
    /// Returns the running total of star requirements up to and including the given level. For
    /// example, level 5 gives 3+3+3+3+6+6 = 24, any level of 15 or more gives the full 120, and a
    /// negative level gives 0.
    /// </summary>
    public static int GetMaxTowerStar(int level)
    {
        int result = 0;

        for (int i = 0; i <= level && i < TowerStarRequire.Length; i++)
        {
            result += TowerStarRequire[i];
        }

        return result;
    }

    /// <summary>
    /// Maps a reset count to a cost: 0 gives 20, 1 gives 50, and 2 or more gives 100. The count
    /// must not be negative, because the index is clamped only from above.
    /// </summary>
    public static int GetLevelResetSpend(int times)
    {
        return LevelResetSpend[Mathf.Min(times, LevelResetSpend.Length - 1)];
    }

    /// <summary>
    /// Rebuilds the non-serialized Parent, Prev and Next links, which every neighbour walk depends
    /// on, each time the component wakes.
    /// </summary>
    private void Awake()
    {
        Instance = this;

        for (int i = 0; i < Cities.Count; i++)
        {
            CityInfo city = Cities[i];
            city.Parent = this;

            // Next is set only for cities before the last two, so neither of the last two cities
            // gets a Next link here. Prev is set for every city except the first.
            if (i < Cities.Count - 2)
            {
                city.Next = Cities[i + 1];
            }

            if (i > 0)
            {
                city.Prev = Cities[i - 1];
            }

            // Within a city, levels form a complete chain: the first level has no Prev and the
            // last has no Next.
            for (int j = 0; j < city.Levels.Count; j++)
            {
                LevelInfo level = city.Levels[j];
                level.Parent = city;

                if (j != city.Levels.Count - 1)
                {
                    level.Next = city.Levels[j + 1];
                }

                if (j > 0)
                {
                    level.Prev = city.Levels[j - 1];
                }
            }
        }
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Picks the localized template for the objective type and fills in its placeholders. QuickKill
    /// uses Param1, QuickDoor uses both Param0 and Param1, and the other templated types use
    /// Param0. Every declared ExtType has a case, so the empty string comes back only for a value
    /// outside the enum.
    /// </summary>
    public static string GetExtTextDescrib(Ext ext)
    {
        string result = string.Empty;

        switch (ext.ET)
        {
            case ExtType.FullHP:
                result = Localization.instance.Get("ExtFullHP");
                break;

            case ExtType.Perfect:
                result = Localization.instance.Get("ExtPerfect");
                break;

            case ExtType.QuickPass:
                result = StringHelper.ParseKeyString(Localization.instance.Get("ExtQuickPass"), ext.Param0.ToString());
                break;

            case ExtType.QuickKill:
                result = StringHelper.ParseKeyString(Localization.instance.Get("ExtQuickKill"), ext.Param1.ToString());
                break;

            case ExtType.QuickDoor:
                result = StringHelper.ParseKeyString(Localization.instance.Get("ExtQuickDoor"), ext.Param0.ToString(), ext.Param1.ToString());
                break;

            case ExtType.AllStar:
                result = StringHelper.ParseKeyString(Localization.instance.Get("ExtAllStar"), ext.Param0.ToString());
                break;

            case ExtType.AllKill:
                result = StringHelper.ParseKeyString(Localization.instance.Get("ExtAllKill"), ext.Param0.ToString());
                break;

            case ExtType.AidKill:
                result = StringHelper.ParseKeyString(Localization.instance.Get("ExtAidKill"), ext.Param0.ToString());
                break;

            case ExtType.ReactionKill:
                result = StringHelper.ParseKeyString(Localization.instance.Get("ExtReactionKill"), ext.Param0.ToString());
                break;

            case ExtType.Rescue:
                result = StringHelper.ParseKeyString(Localization.instance.Get("ExtRescue"), ext.Param0.ToString());
                break;

            case ExtType.GetMorale:
                result = StringHelper.ParseKeyString(Localization.instance.Get("ExtGetMorale"), ext.Param0.ToString());
                break;

            case ExtType.AllMorale:
                result = Localization.instance.Get("ExtAllMorale");
                break;

            case ExtType.Capture:
                result = StringHelper.ParseKeyString(Localization.instance.Get("ExtCapture"), ext.Param0.ToString());
                break;

            case ExtType.Pass:
                result = Localization.instance.Get("ExtPass");
                break;
        }

        return result;
    }

    /// <summary>
    /// Linear search that returns the first city with a matching Name, or null if none matches.
    /// </summary>
    public CityInfo FindCityByName(string name)
    {
        foreach (CityInfo city in Cities)
        {
            if (city.Name == name)
            {
                return city;
            }
        }

        return null;
    }

    public CityInfo FindCityByKey(string key)
    {
        foreach (CityInfo city in Cities)
        {
            if (city.Key == key)
            {
                return city;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the list position of the first city whose Key matches, or -1 if none does.
    /// </summary>
    public int FindCityIndexByKey(string key)
    {
        foreach (CityInfo city in Cities)
        {
            if (city.Key == key)
            {
                return Cities.IndexOf(city);
            }
        }

        return -1;
    }

    /// <summary>
    /// Searches only the given city's levels, so ci must not be null.
    /// </summary>
    public LevelInfo FindLevelByKey(CityInfo ci, string key)
    {
        foreach (LevelInfo level in ci.Levels)
        {
            if (level.Key == key)
            {
                return level;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the 1-based position of the level among the levels of all cities except the last,
    /// divided by that total. For example, the 10th of 40 levels gives 0.25. A level that is not
    /// found gives 0.
    /// </summary>
    public float GetLevelProgress(LevelInfo cur_li)
    {
        if (cur_li == null)
        {
            return 0f;
        }

        // Levels in the city keyed "Secret" take the position of a fixed Boss level in another
        // city, so they report progress in the main sequence.
        if (cur_li.Parent.Key == "Secret")
        {
            if (cur_li.Key == "DL")
            {
                cur_li = FindLevelByKey(FindCityByKey("YC"), "Boss");
            }
            else if (cur_li.Key == "JY")
            {
                cur_li = FindLevelByKey(FindCityByKey("BH"), "Boss");
            }
            else if (cur_li.Key == "CT")
            {
                cur_li = FindLevelByKey(FindCityByKey("HLK"), "Boss");
            }
        }

        int total = 0;
        int reached = 0;

        for (int i = 0; i < Cities.Count - 1; i++)
        {
            CityInfo city = Cities[i];

            for (int j = 0; j < city.Levels.Count; j++)
            {
                total++;

                LevelInfo level = city.Levels[j];

                if (level == cur_li)
                {
                    reached = total;
                }
            }
        }

        return (float)reached / (float)total;
    }

    /// <summary>
    /// (TowerLevel + 1) divided by the 16 tower entries, clamped to 0..1. For example, tower level
    /// 7 gives 8/16 = 0.5.
    /// </summary>
    public float GetTowerProgress()
    {
        return Mathf.Clamp01((float)(PlayerInfo.Instance.TowerInfos.TowerLevel + 1) / (float)TowerStarRequire.Length);
    }

    /// <summary>
    /// Returns the second-to-last entry of Cities, which needs at least two cities.
    /// </summary>
    public CityInfo CityLast
    {
        get
        {
            return Cities[Cities.Count - 2];
        }
    }

    /// <summary>
    /// Walks levels in world order and remembers the latest level whose loot list contains k. It
    /// stops as soon as it inspects a loot entry of a level the player has not cleared (clear mask
    /// 0), returning whatever it has found so far. Levels with an empty loot list are passed
    /// without that check.
    /// </summary>
    public LevelInfo FindUnlockLevelByStuff(string k)
    {
        LevelInfo result = null;

        foreach (CityInfo city in Cities)
        {
            foreach (LevelInfo level in city.Levels)
            {
                foreach (string stuff in level.LootBallStuff)
                {
                    if (stuff == k)
                    {
                        result = level;
                    }

                    if (PlayerInfo.Instance.GetLevelClearMask(city.Key, level.Key) == 0)
                    {
                        return result;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Total number of levels in Main-mode cities. The AutoFill passes use it as the denominator
    /// for a level's position.
    /// </summary>
    public int GetMainLevelCount()
    {
        int result = 0;

        for (int i = 0; i < Cities.Count; i++)
        {
            if (Cities[i].Mode == CityMode.Main)
            {
                result += Cities[i].Levels.Count;
            }
        }

        return result;
    }

    /// <summary>
    /// Sets both difficulty biases to (n / total)^1.4 × 1000, where n counts Main levels from 1.
    /// The last level gets 1000, and with 100 levels the 50th gets about 379.
    /// </summary>
    public void AutoFillDifficult()
    {
        int levelCount = GetMainLevelCount();
        int levelNumber = 0;

        for (int i = 0; i < Cities.Count; i++)
        {
            if (Cities[i].Mode == CityMode.Main)
            {
                for (int j = 0; j < Cities[i].Levels.Count; j++)
                {
                    levelNumber++;
                    Cities[i].Levels[j].DifficultBias0 = Cities[i].Levels[j].DifficultBias1 = Mathf.Pow((float)levelNumber / (float)levelCount, 1.4f) * 1000f;
                }
            }
        }
    }

    /// <summary>
    /// Only cities at list index 6 or later are written, but levelNumber still counts the earlier
    /// Main levels, so the curve uses each level's global position.
    /// </summary>
    public void AutoFillRefScore()
    {
        int levelCount = GetMainLevelCount();
        int levelNumber = 0;

        for (int i = 0; i < Cities.Count; i++)
        {
            if (Cities[i].Mode == CityMode.Main)
            {
                for (int j = 0; j < Cities[i].Levels.Count; j++)
                {
                    levelNumber++;

                    if (i >= 6)
                    {
                        // Ranges up to 1500 + 7500 = 9000 at the last level. At the halfway point,
                        // 0.5^1.1 ≈ 0.467, which gives about 5000.
                        Cities[i].Levels[j].RefScore = 1500 + Mathf.RoundToInt(Mathf.Pow((float)levelNumber / (float)levelCount, 1.1f) * (FightScoreBias - 2500));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Interpolates each city's loot quality from qualities[i] to qualities[i + 1] across its
    /// levels. For example, the middle level of five in the city at index 2 gets Lerp(2, 2.2, 0.5)
    /// = 2.1. Here i is the index in the full Cities list, so a Main city must sit below index 16.
    /// </summary>
    public void AutoFillStuffQA()
    {
        float[] qualities = new float[] { 1f, 1.2f, 2f, 2.2f, 2.4f, 2.6f, 2.8f, 3.2f, 3.4f, 3.6f, 3.8f, 4.1f, 4.2f, 4.2f, 4.3f, 4.4f, 4.5f };

        for (int i = 0; i < Cities.Count; i++)
        {
            if (Cities[i].Mode == CityMode.Main)
            {
                for (int j = 0; j < Cities[i].Levels.Count; j++)
                {
                    Cities[i].Levels[j].LootBallStuffQA = Mathf.Lerp(qualities[i], qualities[i + 1], (float)j / (float)(Cities[i].Levels.Count - 1));
                }
            }
        }
    }

    /// <summary>
    /// levelNumber is incremented after use, so the first Main level gets t = 0, which means
    /// durations of 30 and a GP value of 100.
    /// </summary>
    public void AutoFillLootGP()
    {
        int levelNumber = 0;

        for (int i = 0; i < Cities.Count; i++)
        {
            if (Cities[i].Mode == CityMode.Main)
            {
                for (int j = 0; j < Cities[i].Levels.Count; j++)
                {
                    LevelInfo level = Cities[i].Levels[j];

                    level.LootBallStuffDuration = (int)Mathf.Lerp(30f, 200f, Mathf.Clamp01((float)levelNumber / (float)GetMainLevelCount()));
                    level.LootGP_Duration = (int)Mathf.Lerp(30f, 100f, Mathf.Clamp01((float)levelNumber / (float)GetMainLevelCount()));
                    level.LootGP_MaxCount = 3;
                    level.LootGP_Value = (int)Mathf.Lerp(100f, 1000f, Mathf.Clamp01((float)levelNumber / (float)GetMainLevelCount()));
                    // Dividing and then multiplying by 100 with integers rounds the value down to
                    // a multiple of 100. For example, t = 0.5 gives 550, which becomes 500.
                    level.LootGP_Value /= 100;
                    level.LootGP_Value *= 100;
                    level.LootBallStuffMaxCount = 3;

                    levelNumber++;
                }
            }
        }
    }

    /// <summary>
    /// Assigns two ball-type loot keys to each non-Boss Main level. A rotation spreads them out:
    /// every key's wait count grows by one per Main level, and a key's count drops by one each time
    /// it is chosen.
    /// </summary>
    public void AutoFillLootStuff()
    {
        string[] stuffKeys = new string[]
        {
            Ball.ItemBallType.LineArea.ToString(),
            Ball.ItemBallType.LineMulti.ToString(),
            Ball.ItemBallType.LinePenetrate.ToString(),
            Ball.ItemBallType.CurveArea.ToString(),
            Ball.ItemBallType.CurveMulti.ToString(),
            Ball.ItemBallType.CurvePenetrate.ToString(),
            Ball.ItemBallType.TraceArea.ToString(),
            Ball.ItemBallType.TraceMulti.ToString(),
            Ball.ItemBallType.TracePenetrate.ToString(),
            Ball.EffectBallType.AmmorBreak.ToString(),
            Ball.EffectBallType.Blood.ToString(),
            Ball.EffectBallType.Crazy.ToString(),
            Ball.EffectBallType.Dizzy.ToString(),
            Ball.EffectBallType.ExplodeCorpse.ToString(),
            Ball.EffectBallType.Hamstring.ToString(),
            Ball.EffectBallType.Poison.ToString(),
            Ball.EffectBallType.Stone.ToString(),
            Ball.EffectBallType.Translate.ToString()
        };

        Dictionary<string, int> waitCounts = new Dictionary<string, int>();

        foreach (string key in stuffKeys)
        {
            waitCounts[key] = 0;
        }

        for (int i = 0; i < Cities.Count; i++)
        {
            for (int j = 0; j < Cities[i].Levels.Count; j++)
            {
                // The mode check sits inside the level loop, so non-Main cities neither age the
                // wait counts nor get loot lists.
                if (Cities[i].Mode != CityMode.Main)
                {
                    continue;
                }

                foreach (string key in stuffKeys)
                {
                    waitCounts[key]++;
                }

                // Only balls the level actually offers become candidates, ordered with the
                // longest-waiting first.
                List<string> candidates = new List<string>();
                LevelInfo level = Cities[i].Levels[j];

                foreach (Ball.ItemBallType itemBall in level.ItemBalls)
                {
                    if (itemBall == Ball.NoItemBall)
                    {
                        continue;
                    }

                    InsertByWaitCount(candidates, waitCounts, itemBall.ToString());
                }

                foreach (Ball.EffectBallType effectBall in level.EffectBalls)
                {
                    if (effectBall == Ball.NoEffectBall)
                    {
                        continue;
                    }

                    InsertByWaitCount(candidates, waitCounts, effectBall.ToString());
                }

                level.LootBallStuff = new string[3];

                // Boss levels get "MB" in all three slots and use up no candidates, so their keys
                // keep waiting.
                if (level.Key == "Boss")
                {
                    level.LootBallStuff[0] = level.LootBallStuff[1] = level.LootBallStuff[2] = "MB";
                }
                else
                {
                    // Takes the two longest-waiting candidates, which requires the level to offer
                    // at least two balls, and lowers their wait so the others are favoured next.
                    // The third slot is always "Gear".
                    for (int k = 0; k < 2; k++)
                    {
                        level.LootBallStuff[k] = candidates[k];
                        waitCounts[candidates[k]]--;
                    }

                    level.LootBallStuff[2] = "Gear";
                }
            }
        }
    }

    /// <summary>
    /// Inserts key before the first entry with a strictly lower wait count, which keeps the list in
    /// descending order with ties in arrival order. For example, waits A = 5, B = 3, C = 5 give the
    /// order A, C, B.
    /// </summary>
    private static void InsertByWaitCount(List<string> candidates, Dictionary<string, int> waitCounts, string key)
    {
        for (int n = 0; n < candidates.Count; n++)
        {
            if (waitCounts[key] > waitCounts[candidates[n]])
            {
                candidates.Insert(n, key);
                return;
            }
        }

        candidates.Add(key);
    }

    /// <summary>
    /// Serialized per-city data edited on the component. Only the public fields survive
    /// serialization, and WorldDB.Awake restores the links.
    /// </summary>
    [Serializable]
    public class CityInfo
    {
        public string Name;
        public string Key;
        public CityMode Mode;
        public Vector2 Location;
        public string Boss;
        public int UnlockExpend;
        public LooterSign.LootType[] LootItems;

        private WorldDB m_parent;
        private CityInfo m_prev;
        private CityInfo m_next;

        public List<LevelInfo> Levels = new List<LevelInfo>();
        /// <summary>
        /// A value of 100 is used for cities that do not set their own.
        /// </summary>
        public int LootRate = 100;

        public WorldDB Parent
        {
            get { return m_parent; }
            set { m_parent = value; }
        }

        public CityInfo Prev
        {
            get { return m_prev; }
            set { m_prev = value; }
        }

        public CityInfo Next
        {
            get { return m_next; }
            set { m_next = value; }
        }
    }

    /// <summary>
    /// An optional level objective. Its type selects the text template, and the two parameters fill
    /// the template's numbers.
    /// </summary>
    [Serializable]
    public class Ext
    {
        public ExtType ET;
        public int Param0;
        public int Param1;
    }

    [Serializable]
    public class LevelInfo
    {
        public string Key;
        public LevelMode Mode;
        public int ModeParam0;
        public float DifficultBias0;
        public float DifficultBias1;
        public Ball.ItemBallType ItemBallMask;
        public Ball.EffectBallType EffectBallMask;
        public int RefScore;
        public bool FreeSwapBall;
        public int LootGP_Value;
        public float LootGP_Duration;
        public string[] LootBallStuff;

        private CityInfo m_parent;
        private LevelInfo m_prev;
        private LevelInfo m_next;

        public Ball.ItemBallType[] ItemBalls = new Ball.ItemBallType[3];
        public Ball.EffectBallType[] EffectBalls = new Ball.EffectBallType[3];
        public int MaxBallRank = 5;
        public int RefBallRank = 5;
        public int LootGP_MaxCount = 3;
        public float LootBallStuffQA = 1f;
        public float LootBallStuffDuration = 30f;
        public int LootBallStuffMaxCount = 3;
        public int StrSpend = 8;
        public Ext[] Exts = new Ext[2];

        /// <summary>
        /// Each new level starts with a FullHP objective and a QuickPass objective whose Param0 is
        /// 100. Serialized values replace these when data is loaded.
        /// </summary>
        public LevelInfo()
        {
            Exts[0] = new Ext();
            Exts[0].ET = ExtType.FullHP;
            Exts[1] = new Ext();
            Exts[1].ET = ExtType.QuickPass;
            Exts[1].Param0 = 100;
        }

        private bool IsValid
        {
            get
            {
                return ItemBalls[0] == Ball.NoItemBall && ItemBalls[1] == Ball.NoItemBall && ItemBalls[2] == Ball.NoItemBall;
            }
        }

        /// <summary>
        /// Linear scan over the level's ball slots (three by default).
        /// </summary>
        public bool HasItemBall(Ball.ItemBallType it)
        {
            foreach (Ball.ItemBallType itemBall in ItemBalls)
            {
                if (itemBall == it)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasEffectBall(Ball.EffectBallType it)
        {
            foreach (Ball.EffectBallType effectBall in EffectBalls)
            {
                if (effectBall == it)
                {
                    return true;
                }
            }

            return false;
        }

        public CityInfo Parent
        {
            get { return m_parent; }
            set { m_parent = value; }
        }

        public LevelInfo Prev
        {
            get { return m_prev; }
            set { m_prev = value; }
        }

        public LevelInfo Next
        {
            get { return m_next; }
            set { m_next = value; }
        }
    }

    /// <summary>
    /// Only Main cities are counted by GetMainLevelCount and written by the AutoFill passes.
    /// </summary>
    public enum CityMode
    {
        Main = 0,
        Secret = 1,
    }

    public enum ExtType
    {
        FullHP = 0,
        QuickPass = 1,
        QuickKill = 2,
        AllStar = 3,
        Rescue = 4,
        AidKill = 5,
        ReactionKill = 6,
        AllKill = 7,
        Pass = 8,
        AllMorale = 9,
        GetMorale = 10,
        QuickDoor = 11,
        Capture = 12,
        Perfect = 13,
    }

    public enum LevelMode
    {
        Normal = 0,
        Boss = 1,
        Insist = 2,
        Rescue = 3,
        Smash = 4,
        Rush = 5,
        Tower = 6,
    }
}
