using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stage-wide loot director: listens for creature deaths and bullet kills, spawns loot balls at the
/// dead creature's position, and tallies rewards until FlushReward moves them to PlayerInfo.
/// </summary>
public class LooterMainMode : MonoBehaviour {
    public static LooterMainMode Instance;
    public GameObject PrefabLootEnergy;
    public GameObject PrefabLootBlood;
    public GameObject PrefabLootAccel;
    public GameObject PrefabLootMorale;
    public GameObject PrefabLootMoraleStatic;
    public GameObject[] PrefabLootCP;
    public GameObject[] PrefabLootCoin;
    public GameObject PrefabLootMagicKey;
    public GameObject PrefabLootToken;

    private float m_coin_loot_counter;
    private float m_coin_loot_next = 100;
    private float m_coin_loot_count;
    private string m_looter_token_key = string.Empty;
    private string m_override_loot = string.Empty;
    private float m_token_loot_counter;
    private float m_token_loot_next = 100;
    private int m_looter_token_rank;
    private int m_token_loot_count;
    private int m_override_rank;
    private int m_loot_count_gp;
    private int m_loot_count_cp;
    private int m_loot_count_key;
    /// <summary>
    /// Keyed by stuff key plus "_" plus rank, so the same key at two ranks counts as two entries.
    /// </summary>
    private Dictionary<string, int> m_loot_count_token = new Dictionary<string, int>();
    public float LootMoraleInterval = 5;

    void Awake() {
        Instance = this;
    }

    public int LootCountGP {
        get { return m_loot_count_gp; }
        set {
            if (m_loot_count_gp != value)
            {
                m_loot_count_gp = value;
            }
        }
    }

    public int LootCountCP {
        get { return m_loot_count_cp; }
        set {
            if (m_loot_count_cp != value)
            {
                m_loot_count_cp = value;
            }
        }
    }

    public int LootCountKey {
        get { return m_loot_count_key; }
        set {
            if (m_loot_count_key != value)
            {
                m_loot_count_key = value;
            }
        }
    }

    public Dictionary<string, int> LootCountToken {
        get { return m_loot_count_token; }
    }

    /// <summary>
    /// Builds the "key_rank" entry; for example AddToken("X", 2) twice leaves "X_2" at 2.
    /// </summary>
    public void AddToken(string k, int r)
    {
        if (!m_loot_count_token.ContainsKey(k + "_" + r))
        {
            m_loot_count_token[k + "_" + r] = 1;
        }
        else
        {
            m_loot_count_token[k + "_" + r]++;
        }
    }
    
    /// <summary>
    /// Counts reward categories, not amounts: one each for nonzero CP, GP and key, plus one per
    /// distinct token entry.
    /// </summary>
    public int LootCateCount {
        get {
            int res = 0;
            if (LootCountCP > 0)
            {
                res++;
            }
            if (LootCountGP > 0)
            {
                res++;
            }
            if (LootCountKey > 0)
            {
                res++;
            }
            res += m_loot_count_token.Count;
            return res;
        }
    }

    /// <summary>
    /// Adds the tallies to PlayerInfo but never clears them, so a second call pays out the same
    /// amounts again.
    /// </summary>
    public void FlushReward()
    {
        PlayerInfo.Instance.CP += m_loot_count_cp;
        PlayerInfo.Instance.GP += m_loot_count_gp;
        PlayerInfo.Instance.MagicKey += m_loot_count_key;
        foreach (var p in m_loot_count_token)
        {
            PlayerInfo.Instance.SetStuffCount(p.Key, PlayerInfo.Instance.GetStuffCount(p.Key) + p.Value);
        }

    }
    
    void Start() {
        Creature.OnStaticDead += OnCreatureDead;
        Bullet.OnStaticKillCreature += OnKillCreatrue;

        // Every run starts with one key already in the tally.
        LootCountKey = 1;

        // Both timers need CurLevel loaded, since they read its duration and max-count fields.
        NextCoinLoot();
        NextTokenLoot();

        // Stops at the first unlock entry matching the current city and level. The forced token is
        // only set while that level has never been cleared (mask 0).
        foreach (var p in LocalDataProvoider.HeroUnlockInfos)
        {
            var k = p.Key;
            var v = p.Value;
            if (PlayerInfo.Instance.CurCity.Key == v.City
                && PlayerInfo.Instance.CurLevel.Key == v.Level)
            {
                if (PlayerInfo.Instance.GetLevelClearMask(v.City, v.Level) == 0)
                {
                    m_override_loot = k.ToString();
                    m_override_rank = 0;
                }
                break;
            }
        }

    }

    void OnDestroy() {
        Instance = null;
        Creature.OnStaticDead -= OnCreatureDead;
        Bullet.OnStaticKillCreature -= OnKillCreatrue;
    }

    void Update() {
        m_coin_loot_counter += Time.deltaTime;
        m_token_loot_counter += Time.deltaTime;
    }

    /// <summary>
    /// In Tower mode the cap is raised by TowerLootBias, truncated to int.
    /// </summary>
    public int GetLootStuffMaxCount()
    {
        if (PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Tower)
        {
            return PlayerInfo.Instance.CurLevel.LootBallStuffMaxCount + (int)PlayerInfo.Instance.TowerLootBias;
        }

        return PlayerInfo.Instance.CurLevel.LootBallStuffMaxCount;
    }

    /// <summary>
    /// Picks a random wait in [0, LootGP_Duration). Once the coin cap is hit, the wait becomes
    /// float.MaxValue so the timer never fires again.
    /// </summary>
    private void NextCoinLoot()
    {
        if (m_coin_loot_count < PlayerInfo.Instance.CurLevel.LootGP_MaxCount)
        {
            m_coin_loot_next = Random.Range(0, PlayerInfo.Instance.CurLevel.LootGP_Duration);
        }
        else
        {
            m_coin_loot_next = float.MaxValue;
        }
        m_coin_loot_counter = 0;
    }

    private void NextTokenLoot()
    {
        // An empty LootBallStuff list drops no token.
        if (PlayerInfo.Instance.CurLevel.LootBallStuff.Length == 0)
        {
            m_token_loot_next = float.MaxValue;
            return;
        }

        // The forced first-clear token always uses a fixed 20-second wait at rank 0 and replaces
        // the random pick while under the cap.
        if (m_override_loot != string.Empty && m_token_loot_count < GetLootStuffMaxCount())
        {
            m_token_loot_next = 20;
            m_looter_token_key = m_override_loot;
            m_looter_token_rank = m_override_rank;
            m_token_loot_counter = 0;
            return;
        }

        if (m_token_loot_count < GetLootStuffMaxCount())
        {
            m_token_loot_next = Random.Range(0, PlayerInfo.Instance.CurLevel.LootBallStuffDuration);
        }
        else
        {
            m_token_loot_next = float.MaxValue;
        }
        m_token_loot_counter = 0;

        // THD and Tower cycle through the list in order by drop count (count 4 with 3 entries
        // gives index 1); other cities pick at random.
        int ind = 0;
        if (PlayerInfo.Instance.CurCity.Key == "THD" || PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Tower)
        {
            ind = m_token_loot_count % PlayerInfo.Instance.CurLevel.LootBallStuff.Length;
        }
        else
        {
            ind = Random.Range(0, PlayerInfo.Instance.CurLevel.LootBallStuff.Length);
        }

        m_looter_token_key = PlayerInfo.Instance.CurLevel.LootBallStuff[ind];
        m_looter_token_rank = 0;
        if (m_looter_token_key == PartnerDB.BoostStuffStr)
        {
            // Boost stuff never rolls rank 0. The float Range result is truncated, so the top QA
            // value is effectively excluded.
            m_looter_token_rank = (int)Random.Range(1, PlayerInfo.Instance.CurLevel.LootBallStuffQA);
        }
        else if (m_looter_token_key.IndexOf(VehicleDB.BoostKey) == 0)
        {
            m_looter_token_rank = 0;
        }
        else if (PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Tower)
        {
            // Tower rolls only within the top three ranks below QA; for example QA 7 gives ranks 4
            // to 6.
            m_looter_token_rank = (int)Random.Range(Mathf.Max(0, PlayerInfo.Instance.CurLevel.LootBallStuffQA - 3), PlayerInfo.Instance.CurLevel.LootBallStuffQA);
        }
        else
        {
            m_looter_token_rank = (int)Random.Range(0, PlayerInfo.Instance.CurLevel.LootBallStuffQA);
        }
    }

    /// <summary>
    /// Drop priority per death: LooterSign drops, then the timed coin, then the timed token. Each
    /// later step runs only if nothing dropped yet. The Tower hero flush runs regardless of the
    /// others.
    /// </summary>
    private void OnCreatureDead(Creature obj_crt) {
        Creature crt = obj_crt.GetComponent<Creature>();

        bool isLoot = false;
        LooterSign[] ls = crt.GetComponents<LooterSign>();
        foreach (LooterSign looter in ls)
        {
            // 如果是只有第一次通关才掉落
            for (int i = 0; i < looter.LootCount; i++)
            {
                switch (looter.Loot)
                {
                    case LooterSign.LootType.CP_1:
                    case LooterSign.LootType.GP_1:
                    case LooterSign.LootType.GP_2:
                    case LooterSign.LootType.GP_3:
                    case LooterSign.LootType.CP_2:
                    case LooterSign.LootType.CP_3:

                        {
                            GameObject pf_ball = null;
                            if (looter.Loot == LooterSign.LootType.CP_1)
                            {
                                pf_ball = PrefabLootCP[0];
                            }
                            else if (looter.Loot == LooterSign.LootType.CP_2)
                            {
                                pf_ball = PrefabLootCP[1];
                            }
                            else if (looter.Loot == LooterSign.LootType.CP_3)
                            {
                                pf_ball = PrefabLootCP[2];
                            }
                            else
                            {
                                // Relies on GP_1..GP_3 being enum values 1..3, so they map to coin
                                // prefab indices 0..2.
                                pf_ball = PrefabLootCoin[(int)looter.Loot - 1];
                            }

                            int grade = PlayerInfo.Instance.GetLevelClearMask(PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key);
                            // A clear mask of 0 means the level was never cleared; OnlyFirstDown
                            // drops appear only then.
                            if (grade == 0 || !looter.OnlyFirstDown)
                            {
                                {
                                    var obj = Common.CreateObject(pf_ball, CameraHandle.Instance.gameObject, crt.transform.localPosition);
                                    var item = obj.GetComponent<LootItem>();
                                    item.Loot = looter.Loot;
                                    item.Create();
                                }
                            }
                            break;
                        }
                    case LooterSign.LootType.MagicKey:
                        {
                            int grade = PlayerInfo.Instance.GetLevelClearMask(PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key);
                            if (grade == 0 || !looter.OnlyFirstDown)
                            {
                                {
                                    var obj = Common.CreateObject(PrefabLootMagicKey, CameraHandle.Instance.gameObject, crt.transform.localPosition);
                                    var item = obj.GetComponent<LootItem>();
                                    item.Loot = looter.Loot;
                                    item.Create();
                                }
                            }
                            break;
                        }
                    case LooterSign.LootType.Morale:
                        {
                            var obj = Common.CreateObject(PrefabLootMorale, CameraHandle.Instance.gameObject, crt.transform.localPosition);
                            var item = obj.GetComponent<LootItem>();
                            item.Loot = looter.Loot;
                            item.Create();
                            break;
                        }
                    case LooterSign.LootType.MoraleStatic:
                        {
                            var obj = Common.CreateObject(PrefabLootMoraleStatic, CameraHandle.Instance.gameObject, crt.transform.localPosition);
                            var item = obj.GetComponent<LootItem>();
                            item.Loot = looter.Loot;
                            item.Create();
                            break;
                        }
                    case LooterSign.LootType.Energy:
                        {
                            var obj = Common.CreateObject(PrefabLootEnergy, CameraHandle.Instance.gameObject, crt.transform.localPosition);
                            var item = obj.GetComponent<LootItem>();
                            item.Loot = looter.Loot;
                            item.Create();
                            break;
                        }
                    case LooterSign.LootType.Blood:
                        {
                            // Health drops only when the vehicle is below full HP.
                            if (Vehicle.Instance.Crt.RemainHP < Vehicle.Instance.Crt.CurHP)
                            {
                                var obj = Common.CreateObject(PrefabLootBlood, CameraHandle.Instance.gameObject, crt.transform.localPosition);
                                var item = obj.GetComponent<LootItem>();
                                item.Loot = looter.Loot;
                                item.Create();
                            }
                            break;
                        }
                    case LooterSign.LootType.Accel:
                        {
                            // Outside PreOver, rnd stays at 100 and always passes the check. In
                            // PreOver the drop chance is 24 in 100 (values 76 to 99). Either way
                            // it needs Accel under 400.
                            int rnd = 100;
                            if (FightGenerator.Instance.CurState == FightGenerator.State.PreOver)
                            {
                                rnd = Random.Range(0,100);
                            }
                            if (Vehicle.Instance.Accel < 400 && rnd > 75)
                            {
                                var obj = Common.CreateObject(PrefabLootAccel, CameraHandle.Instance.gameObject, crt.transform.localPosition);
                                var item = obj.GetComponent<LootItem>();
                                item.Loot = looter.Loot;
                                item.Create();
                            }
                            break;
                        }
                }
            }
            // Any LooterSign marks the creature as looted, even if every case above declined to
            // spawn, which blocks the timed coin and token.
            isLoot = true;
        }

        if (!isLoot && crt.tag == "Monster")
        {
            if (m_coin_loot_counter >= m_coin_loot_next)
            {
                // 如果没有第一关选球的完成掩码， 则不掉落任何额外的奖励
                if (PlayerInfo.Instance.GetLevelClearMask("THD", "01") != 0)
                {
                    NextCoinLoot();
                    // Maps creature level to coin size: levels 0 to 2 give GP_1, levels 3 to 4
                    // give GP_2, level 5 and above give GP_3. The value scales by level, so level
                    // 4 pays LootGP_Value times 4.
                    int[] loot_migrete = { 0, 0, 0, 1, 1, 2 };

                    GameObject pf_ball = PrefabLootCoin[loot_migrete[Mathf.Clamp(crt.Level, 0, 5)]];

                    var obj = Common.CreateObject(pf_ball, CameraHandle.Instance.gameObject, crt.transform.localPosition);
                    var item = obj.GetComponent<LootItem>();
                    item.Loot = (LooterSign.LootType)(1 + loot_migrete[Mathf.Clamp(crt.Level, 0, 5)]);
                    item.LootParam0 = PlayerInfo.Instance.CurLevel.LootGP_Value * crt.Level;
                    item.Create();

                    m_coin_loot_count++;
                    isLoot = true;
                }
            }
        }

        if (!isLoot && crt.tag == "Monster")
        {
            if (m_token_loot_counter >= m_token_loot_next)
            {
                // Re-rolls before spawning, so this ball carries the key and rank of the new roll,
                // not the previous one.
                NextTokenLoot();

                var obj = Common.CreateObject(PrefabLootToken, CameraHandle.Instance.gameObject, crt.transform.localPosition);
                var item = obj.GetComponent<LootItem>();
                item.LootParam0 = m_looter_token_rank;
                item.LootParamStr = m_looter_token_key;
                item.Create();


                m_token_loot_count++;
                isLoot = true;
            }
        }

        if (PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Tower)
        {
            Monster mons = crt.gameObject.GetComponent<Monster>();
            if (mons != null && mons.Proto.Key.Contains("Hero") && PlayerInfo.Instance.CurLevel.LootBallStuff.Length > 0)
            {
                // Killing a Tower hero dumps every remaining token up to the cap at once, spread
                // vertically by plus or minus 10.
                for (int i = m_token_loot_count; i < GetLootStuffMaxCount(); i++)
                {
                    NextTokenLoot();

                    var obj = Common.CreateObject(PrefabLootToken, CameraHandle.Instance.gameObject, crt.transform.localPosition + Vector3.up * Random.Range(-10.0f, 10.0f));
                    var item = obj.GetComponent<LootItem>();
                    item.JumpRangX = 300;
                    item.LootParam0 = m_looter_token_rank;
                    item.LootParamStr = m_looter_token_key;
                    item.Create();


                    m_token_loot_count++;
                }
            }
        }
    }

    /// <summary>
    /// Only the vehicle's own kills of monsters release energy.
    /// </summary>
    private void OnKillCreatrue(Bullet blt, GameObject obj)
    {
        if (blt.Shooter == Vehicle.Instance.gameObject && obj.tag == "Monster")
        {
            Creature crt = obj.GetComponent<Creature>();
            int idx_itv_eng = -1;
            if (blt.ShooterFlag.Contains("aide"))
            {
                // Expects a flag like "aideN"; the characters after the first four are parsed as
                // the aide index and will throw if not numeric.
                idx_itv_eng = int.Parse(blt.ShooterFlag.Substring(4));
            }
            else if (Vehicle.Instance.CombateEngToAideRate > 0
                && blt.ShooterFlag.Contains("combat")
                && Vehicle.Instance.CombateEngToAideRate >= Random.Range(0,1.0f))
            {
                // Random.Range with ints excludes the upper bound, so the aide index is 0 or 1.
                idx_itv_eng = Random.Range(0,2);
            }

            float scale = Vehicle.Instance.Aides[0].EngFetchScale;
            if (idx_itv_eng != -1 && Vehicle.Instance.Aides[idx_itv_eng].CurLevel == Vehicle.Instance.Aides[idx_itv_eng].MaxLevel)
            {
                idx_itv_eng = -1;
            }

            // Indexed by creature level minus 1, so levels must stay between 1 and 5.
            float[] engs = { 5, 5, 15, 15, 40 };

            if (PlayerInfo.Instance.IsBoostHeroUnlock)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (idx_itv_eng != -1)
                    {
                        // A targeted aide gets four unassigned energy orbs plus four aimed at that
                        // aide. If the aide is at max level, only the four unassigned orbs are
                        // spawned.
                        FlyEnergyPool.Instance.Alloc(obj.transform.localPosition, FlyEnergy.FlyType.Energy, engs[crt.Level - 1] * scale, -1);
                    }

                    FlyEnergyPool.Instance.Alloc(obj.transform.localPosition, FlyEnergy.FlyType.Energy, engs[crt.Level - 1] * scale, idx_itv_eng);
                }
            }
        }
    }
}
