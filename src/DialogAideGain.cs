/*
 * Runs a daily spinning wheel that hands out aide soles. Four heads sit at the bottom, left, right
 * and top, worth 1, 2, 2 and 10, and every value doubles while the double activity runs. A spin
 * charges GP, turns the arrow for four seconds to an accumulated angle, and then resolves the
 * head, aide and scale under the arrow. It shows a fetch popup, replaces that head with a new
 * random owned aide, and saves the four aides through PlayerInfo. The heads are generated on the
 * first open of a day and loaded from saved state after that. Spin cost, free counts and the reset
 * flow come from AideCfg and PlayerInfo's daily counters.
 */
using UnityEngine;

using System.Collections.Generic;
using System.IO;


public class DialogAideGain : DialogBase
{
    /// <summary>
    /// OnPreClickActive is raised after the GP check but before GP is deducted. OnAideFetch is
    /// raised after the fetch popup closes.
    /// </summary>
    public delegate void DgtPreClickActive(DialogAideGain dlg);
    public delegate void DgtAideFetch(DialogAideGain dlg);

    public DgtPreClickActive OnPreClickActive;
    public DgtAideFetch OnAideFetch;

    /// <summary>
    /// 单例
    /// </summary>
    public static DialogAideGain Instance;

    public GameObject PrefabDlgAideSel;

    public GameObject PrefabAideHead;

    public GameObject PrefabSoleFetch;

    public GameObject PrefabSpendConfirm;

    public GameObject RootT;
    public GameObject RootL;
    public GameObject RootR;
    public GameObject RootB;

    /// <summary>
    /// The saved order is bottom, left, right, top (indices 0-3), with scales 1, 2, 2 and 10.
    /// </summary>
    private DialogAideGainHead m_node_l;
    private DialogAideGainHead m_node_r;
    private DialogAideGainHead m_node_t;
    private DialogAideGainHead m_node_b;

    public GameObject RootArrow;

    /// <summary>
    /// 元件
    /// </summary>
    public UIButtonMessage UIBtnMsgActive;
    public UIButtonMessage UIBtnMsgRefresh;
    public UIButtonMessage UIBtnMsgAideList;

    public UILabel UILabelHeader;

    public UILabel UILabel_L;
    public UILabel UILabel_R;
    public UILabel UILabel_T;
    public UILabel UILabel_B;

    public GameObject RootSpend;
    public GameObject RootFree;
    public UILabel UILabelSpend;
    public UILabel UILabelFree;
    public UILabel UILabelReset;

    public GameObject RootResetHint;

    public UITweener[] TweenAideFetch;

    public GameObject RootAideFetchHint;
    public GameObject RootAideFreeHint;

    /// <summary>
    /// The arrow's accumulated rotation in degrees. Every spin subtracts at least ten full turns,
    /// so the value keeps falling, and lookups reduce it modulo 360.
    /// </summary>
    private float m_tgt_angle = 0.0f;
    /// <summary>
    /// The aide from the most recent fetch, used by OnClickAideList when nothing can be boosted or
    /// unlocked.
    /// </summary>
    private string m_last_fetch_aide = "HX_1";

    void Awake()
    {
        Instance = this;
    }

    public void Create()
    {
        UIBtnMsgActive.target = this.gameObject;
        UIBtnMsgActive.functionName = "OnClickActive";

        UIBtnMsgRefresh.target = this.gameObject;
        UIBtnMsgRefresh.functionName = "OnClickRefresh";

        UIBtnMsgAideList.target = this.gameObject;
        UIBtnMsgAideList.functionName = "OnClickAideList";

        // A DayResetCount of zero means no set exists yet today, so one is generated. BuildAides
        // increments the count, so later opens load the saved set.
        if (PlayerInfo.Instance.AidGainInfo.DayResetCount == 0)
        {
            GenerateAides();
        }
        else
        {
            LoadAides();
        }

        Refresh();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public override void Update()
    {
        base.Update();

        int remain_sec = AideDB.Instance.GetActivityDoubleSec();

        if (remain_sec > 0)
        {
            // Shows the remaining double-activity time as minutes:seconds. For example, 125
            // seconds becomes "2:05".
            UILabelHeader.text = StringHelper.ParseKeyString(Localization.instance.Get("UI_Activity_AD_Msg"),
                                                            (remain_sec / 60).ToString() + ":" + string.Format("{0:D2}", remain_sec % 60));
        }
        else
        {
            // Once the activity ends, Refresh runs every frame so the labels return to normal
            // values.
            Refresh();
        }
    }

    void OnRotateOver(UITweener tw)
    {
        // Removes the input mask that OnClickActive enabled for the spin.
        Common.Instance.DisableMask();

        // Head, aide and scale all come from the same normalized final angle, so they always
        // agree.
        AideDB.Aide aide = this.FindAide(m_tgt_angle);
        int scale = this.FindScale(m_tgt_angle);
        DialogAideGainHead head = this.FindHead(m_tgt_angle);

        // 转速抓取
        GameObject go = Common.CreateObject(PrefabSoleFetch, this.gameObject);
        UI_AideSoleFetch fetch = go.GetComponent<UI_AideSoleFetch>();
        fetch.Create(aide.Key, scale);
        fetch.OnLeave = OnFetchLeaved;

        m_last_fetch_aide = aide.Key;

        // 当前刷新节点的位置
        if (head == m_node_b)
        {
            // The landed head is replaced by a new random owned aide at the same scale, and the
            // old head then plays its leave animation.
            GameObject h = Common.CreateObject(PrefabAideHead, RootB);
            m_node_b = h.GetComponent<DialogAideGainHead>();
            m_node_b.Create(RandAide(head.Scale, true), head.Scale);
            m_node_b.Enter();
        }
        else if (head == m_node_l)
        {
            GameObject h = Common.CreateObject(PrefabAideHead, RootL);
            m_node_l = h.GetComponent<DialogAideGainHead>();
            m_node_l.Create(RandAide(head.Scale, true), head.Scale);
            m_node_l.Enter();
        }
        else if (head == m_node_t)
        {
            GameObject h = Common.CreateObject(PrefabAideHead, RootT);
            m_node_t = h.GetComponent<DialogAideGainHead>();
            m_node_t.Create(RandAide(head.Scale, true), head.Scale);
            m_node_t.Enter();
        }
        else if (head == m_node_r)
        {
            GameObject h = Common.CreateObject(PrefabAideHead, RootR);
            m_node_r = h.GetComponent<DialogAideGainHead>();
            m_node_r.Create(RandAide(head.Scale, true), head.Scale);
            m_node_r.Enter();
        }

        head.Leave();

        // 更新信息
        UpdatePlayerAidesInfo();
        
    }

    public void Refresh()
    {
        // Double
        int remain_sec = AideDB.Instance.GetActivityDoubleSec();
        // Normal values are 2, 2, 10 and 1 for left, right, top and bottom, and they double during
        // the activity.
        if (remain_sec <= 0)
        {
            UILabelHeader.text = Localization.instance.Get("UI_DayResetMsg");
            UILabel_L.text = StringHelper.ParseKeyString(Localization.instance.Get("Aide_Gain_Scale"), "2");
            UILabel_R.text = StringHelper.ParseKeyString(Localization.instance.Get("Aide_Gain_Scale"), "2");
            UILabel_T.text = StringHelper.ParseKeyString(Localization.instance.Get("Aide_Gain_Scale"), "10");
            UILabel_B.text = StringHelper.ParseKeyString(Localization.instance.Get("Aide_Gain_Scale"), "1");
        }
        else
        {
            UILabel_L.text = StringHelper.ParseKeyString(Localization.instance.Get("Aide_Gain_Scale"), "4");
            UILabel_R.text = StringHelper.ParseKeyString(Localization.instance.Get("Aide_Gain_Scale"), "4");
            UILabel_T.text = StringHelper.ParseKeyString(Localization.instance.Get("Aide_Gain_Scale"), "20");
            UILabel_B.text = StringHelper.ParseKeyString(Localization.instance.Get("Aide_Gain_Scale"), "2");
        }

        // 是否存在可解锁或升级的超能
        this.RootAideFetchHint.SetActive(PlayerInfo.Instance.HasAideCanBoostOrUnlock() != null);

        // 免费刷新
        this.RootAideFreeHint.SetActive(PlayerInfo.Instance.AidGainInfo.DayFetchCount < AideCfg.Inst.AideDayFreeCount);
        
        // 费用
        if (PlayerInfo.Instance.AidGainInfo.DayFetchCount >= 3)
        {
            // From the third fetch of the day the GP cost is shown. Before that the label shows
            // the free fetches left as 3 - DayFetchCount, so after one fetch it shows 2.
            RootSpend.SetActive(true);
            RootFree.SetActive(false);

            UILabelSpend.text = this.GetSpendGP().ToString();
        }
        else
        {
            RootSpend.SetActive(false);
            RootFree.SetActive(true);

            UILabelFree.text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideFetchFree"), 
                                                                                      (3 - PlayerInfo.Instance.AidGainInfo.DayFetchCount).ToString());
        }

        // A green label and a hint appear while free resets remain. Otherwise the reset label
        // offers a paid reset.
        if (PlayerInfo.Instance.AidGainInfo.DayResetFreeCount > 0)
        {
            UILabelReset.text = Localization.instance.Get("UI_AideGain_FreeRefesh");
            UILabelReset.color = new Color(0, 1, 0, 1);
            RootResetHint.SetActive(true);
        }
        else
        {
            UILabelReset.text = Localization.instance.Get("UI_AideGain_ForceRefresh");
            UILabelReset.color = new Color(1, 1, 0.8f, 1);
            RootResetHint.SetActive(false);
        }
    }

    private AideDB.Aide RandAide(float scale, bool must_unlock)
    {
        // Skips owned aides already at rank AideRankMax - 1 or higher, rank-0 aides whose vehicle
        // the player lacks, and, when must_unlock is set, aides the player doesn't own.
        List<AideDB.Aide> list = new List<AideDB.Aide>();
        foreach (AideDB.Aide aide in AideDB.Instance.Aides)
        {
            if (PlayerInfo.Instance.AideInfos.ContainsKey(aide.Key) && 
                PlayerInfo.Instance.AideInfos[aide.Key].Rank >= AideDB.AideRankMax - 1)
            {
                continue;
            }

            if (aide.Rank == 0)
            {
                if (!PlayerInfo.Instance.VehicleInfos.ContainsKey(aide.VehicleKey))
                {
                    continue;
                }
            }

            if (must_unlock)
            {
                if (!PlayerInfo.Instance.AideInfos.ContainsKey(aide.Key))
                {
                    continue;
                }
            }

            list.Add(aide);
        }

        // If the filters leave nothing, any aide in the database can be picked.
        if (list.Count == 0)
        {
            list = AideDB.Instance.Aides;
        }

        // The integer Random.Range excludes its upper bound, so every index from 0 to Count - 1 is
        // possible.
        return list[Random.Range(0, list.Count)];
    }

    private bool IsFirst()
    {
        // True until the player both lacks HX_1 and holds none of its soles, which is the
        // first-spin case.
        return !PlayerInfo.Instance.AideInfos.ContainsKey("HX_1") && 
                PlayerInfo.Instance.GetAideSole("HX_1") == 0;
    }

    private void UpdatePlayerAidesInfo()
    {
        // The order must match the indices LoadAides reads back: bottom, left, right, top.
        AideDB.Aide[] aides = new AideDB.Aide[4];
        aides[0] = m_node_b.Aide;
        aides[1] = m_node_l.Aide;
        aides[2] = m_node_r.Aide;
        aides[3] = m_node_t.Aide;

        PlayerInfo.Instance.UpdateDayAides(aides);
    }

    private void GenerateAides()
    {
        // 生成四个
        AideDB.Aide[] aides = new AideDB.Aide[4];
        // Bottom, left and right are random. On the first spin the top slot is forced to HX_1.
        aides[0] = RandAide(1, false);
        aides[1] = RandAide(2, false);
        aides[2] = RandAide(2, false);
        aides[3] = this.IsFirst() ? AideDB.Instance.FindAide("HX_1") : RandAide(10.0f, false);

        BuildAides(aides);
    }

    /// <summary>
    /// Sends any current heads out with their leave animation, then builds and enters four new
    /// ones. It then saves the set and increments DayResetCount.
    /// </summary>
    public void BuildAides(AideDB.Aide[] aides)
    {
        if (m_node_b != null)
        {
            m_node_b.Leave();
        }
        
        if (m_node_l != null)
        {
            m_node_l.Leave();
        }

        if (m_node_r != null)
        {
            m_node_r.Leave();
        }

        if (m_node_t != null)
        {
            m_node_t.Leave();
        }

        GameObject go = Common.CreateObject(PrefabAideHead, RootB);
        m_node_b = go.GetComponent<DialogAideGainHead>();
        m_node_b.Create(aides[0], 1);
        m_node_b.Enter();

        go = Common.CreateObject(PrefabAideHead, RootL);
        m_node_l = go.GetComponent<DialogAideGainHead>();
        m_node_l.Create(aides[1], 2);
        m_node_l.Enter();

        go = Common.CreateObject(PrefabAideHead, RootR);
        m_node_r = go.GetComponent<DialogAideGainHead>();
        m_node_r.Create(aides[2], 2);
        m_node_r.Enter();

        go = Common.CreateObject(PrefabAideHead, RootT);
        m_node_t = go.GetComponent<DialogAideGainHead>();
        m_node_t.Create(aides[3], 10);
        m_node_t.Enter();

        // 更新现有
        this.UpdatePlayerAidesInfo();

        // 刷新次数
        PlayerInfo.Instance.UpdateAideGainDayResetCount(PlayerInfo.Instance.AidGainInfo.DayResetCount + 1);
    }

    /// <summary>
    /// Destroys any existing heads immediately and rebuilds them from the saved day set without
    /// enter animations. On the first spin the top head is replaced with HX_1.
    /// </summary>
    private void LoadAides()
    {
        if (m_node_b != null)
        {
            GameObject.DestroyObject(m_node_b.gameObject);
        }

        if (m_node_l != null)
        {
            GameObject.DestroyObject(m_node_l.gameObject);
        }

        if (m_node_r != null)
        {
            GameObject.DestroyObject(m_node_r.gameObject);
        }

        if (m_node_t != null)
        {
            GameObject.DestroyObject(m_node_t.gameObject);
        }

        GameObject go = Common.CreateObject(PrefabAideHead, RootB);
        m_node_b = go.GetComponent<DialogAideGainHead>();
        m_node_b.Create(AideDB.Instance.FindAide(PlayerInfo.Instance.AidGainInfo.DayFetchAides[0]), 1);

        go = Common.CreateObject(PrefabAideHead, RootL);
        m_node_l = go.GetComponent<DialogAideGainHead>();
        m_node_l.Create(AideDB.Instance.FindAide(PlayerInfo.Instance.AidGainInfo.DayFetchAides[1]), 2);

        go = Common.CreateObject(PrefabAideHead, RootR);
        m_node_r = go.GetComponent<DialogAideGainHead>();
        m_node_r.Create(AideDB.Instance.FindAide(PlayerInfo.Instance.AidGainInfo.DayFetchAides[2]), 2);

        go = Common.CreateObject(PrefabAideHead, RootT);
        m_node_t = go.GetComponent<DialogAideGainHead>();

        if (this.IsFirst())
        {
            m_node_t.Create(AideDB.Instance.FindAide("HX_1"), 10);
        }
        else
        {
            m_node_t.Create(AideDB.Instance.FindAide(PlayerInfo.Instance.AidGainInfo.DayFetchAides[3]), 10);
        }
    }

    private DialogAideGainHead FindHead(float angle)
    {
        // The angle is reduced to the range 0-360: 0-180 maps to bottom, 240-300 to top, 180-240
        // to right, and above 300 to left. For example, -3700 gives -100 after modulo, which
        // becomes 260 and lands on top.
        angle %= 360.0f;
        if (angle < 0)
        {
            angle += 360.0f;
        }

        if (angle <= 180)
        {
            return m_node_b;
        }
        else if (angle <= 300.0f && angle >= 240.0f)
        {
            return m_node_t;
        }
        else if (angle < 240.0f)
        {
            return m_node_r;
        }
        else
        {
            return m_node_l;
        }
    }

    /// <summary>
    /// Uses the same angle ranges as FindHead and returns that head's aide.
    /// </summary>
    private AideDB.Aide FindAide(float angle)
    {
        angle %= 360.0f;
        if (angle < 0.0f)
        {
            angle += 360.0f;
        }

        if (angle <= 180)
        {
            return m_node_b.Aide;
        }
        else if (angle <= 300.0f && angle >= 240.0f)
        {
            return m_node_t.Aide;
        }
        else if (angle < 240.0f)
        {
            return m_node_r.Aide;
        }
        else
        {
            return m_node_l.Aide;
        }
    }

    /// <summary>
    /// Uses the same ranges as FindHead to give 1, 10, 2 or 2, then doubles the value while the
    /// activity is active. Outside the activity, bottom is the only result of 1.
    /// </summary>
    private int FindScale(float angle)
    {
        int scale = 1;

        angle %= 360.0f;
        if (angle < 0.0f)
        {
            angle += 360.0f;
        }

        if (angle <= 180.0f)
        {
            scale = 1;
        }
        else if (angle <= 300.0f && angle >= 240.0f)
        {
            scale = 10;
        }
        else if (angle < 240.0f)
        {
            scale = 2;
        }
        else
        {
            scale = 2;
        }

        if (AideDB.Instance.GetActivityDoubleSec() > 0)
        {
            scale *= 2;
        }

        return scale;
    }

    private int GetSpendGP()
    {
        // Spins below AideDayFreeCount cost nothing.
        if (PlayerInfo.Instance.AidGainInfo.DayFetchCount < AideCfg.Inst.AideDayFreeCount)
        {
            return 0;
        }

        // The cost rises by AideGainSpendBias for every 5 paid spins. For example, with 3 free
        // spins and DayFetchCount 9, (9 - 3) / 5 = 1, so the cost is base + bias.
        return AideCfg.Inst.AideGainSpendBase + AideCfg.Inst.AideGainSpendBias * ((PlayerInfo.Instance.AidGainInfo.DayFetchCount - 
                     AideCfg.Inst.AideDayFreeCount) / 5);
    }

    private void OnClickActive()
    {
        int spend = this.GetSpendGP();

        // If the player lacks GP, the spin stops before anything changes.
        if (PlayerInfo.Instance.GP < spend)
        {
            Common.Instance.MsgBox(Localization.instance.Get("UI_LeakGP"), 2.0f);
            return;
        }

        if (OnPreClickActive != null)
        {
            OnPreClickActive(this);
        }

        PlayerInfo.Instance.GP -= spend;

        // 锚定屏幕
        Common.Instance.EnableMask();

        // The tween starts from the previous target, so the arrow continues from where it last
        // stopped.
        float last_angle = m_tgt_angle;

        if (this.IsFirst() && m_node_t.Aide.Key == "HX_1")
        {
            // On the first spin, the turn of 260-279 degrees ends between 260 and 279 after
            // normalizing, which is always the top head holding HX_1. For example, -3600 + 270 =
            // -3330, which becomes 270.
            m_tgt_angle = -3600 + Random.Range(260, 280);
        }
        else
        {
            // Turns ten to nearly twelve full circles backwards. If the result lands on a scale-1
            // slot, one roll in five redraws once, and the redraw is kept whatever it hits.
            float temp = m_tgt_angle - Random.Range(3600, 4320);
            if (UnityEngine.Random.Range(0, 5) == 0 && this.FindScale(temp) == 1)
            {
                temp = m_tgt_angle - Random.Range(3600, 4320);
            }
            m_tgt_angle = temp;
        }

        TweenRotation tw = RootArrow.GetComponent<TweenRotation>();
        tw.from = new Vector3(0, 0, last_angle);
        tw.to = new Vector3(0, 0, m_tgt_angle);
        tw.duration = 4.0f;
        tw.Play(true);
        tw.Reset();
        // OnRotateOver runs when the arrow stops and resolves the prize.
        tw.onFinished = OnRotateOver;

        // 更新
        PlayerInfo.Instance.UpdateDayFetchCount(PlayerInfo.Instance.AidGainInfo.DayFetchCount + 1);

        // The fetch count is raised before Refresh, so the cost label already shows the next
        // spin's price.
        Refresh();
    }

    private void OnClickRefresh()
    {
        // With free resets left, the selection dialog opens directly. Otherwise a CP confirmation
        // comes first, priced by GetResetSpend at the current DayResetCount.
        if (PlayerInfo.Instance.AidGainInfo.DayResetFreeCount > 0)
        {
            GameObject go = Common.CreateObject(PrefabDlgAideSel, this.gameObject);
            go.GetComponent<DialogAideSelForGain>().Create(this);
        }
        else
        {
            // Shows how many resets remain today, never below zero.
            string msg = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideGainRefreshConfirm"),
                                                     Mathf.Max(0, AideCfg.Inst.AideResetDayCount - PlayerInfo.Instance.AidGainInfo.DayResetCount).ToString());

            GameObject go = Common.CreateObject(PrefabSpendConfirm, this.gameObject);
            UI_SpendConfirm confirm = go.GetComponent<UI_SpendConfirm>();
            confirm.Create(msg, "CP", AideCfg.Inst.GetResetSpend(PlayerInfo.Instance.AidGainInfo.DayResetCount));
            confirm.OnConfirm = OnSpendConfirm;
        }        
    }

    private void OnSpendConfirm()
    {
        GameObject go = Common.CreateObject(PrefabDlgAideSel, this.gameObject);
        go.GetComponent<DialogAideSelForGain>().Create(this);
    }

    private void OnClickAideList()
    {
        // Prefers an aide that can be boosted or unlocked right now and falls back to the last
        // fetched one.
        AideDB.Aide aide = PlayerInfo.Instance.HasAideCanBoostOrUnlock();
        if (aide == null)
        {
            aide = AideDB.Instance.FindAide(m_last_fetch_aide);
        }

        SceneWorld.Instance.ShowAideBoost(aide.VehicleKey);
        // Opens the boost screen for that aide's vehicle and scrolls to its card.
        SceneWorld.Instance.CurContent.GetComponent<DialogAideBoost>().SetContentIndexByAide(aide.Key);
    }

    private void OnFetchLeaved(DialogBase db)
    {        
        foreach (UITweener tw in TweenAideFetch)
        {
            tw.Play(true);
            tw.Reset();
        }

        Refresh();

        if (OnAideFetch != null)
        {
            OnAideFetch(this);
        }

        // 活动检查
        int sec = AideDB.Instance.GetActivityDoubleSec();
        // Each finished fetch has a 1-in-30 chance to try starting the double activity. It only
        // starts when no activity is running, meaning the remaining time is 0 or at least 600
        // seconds past its end, and the level clear mask is nonzero.
        if (UnityEngine.Random.Range(0, 30) == 0)
        {
            if (sec <= -600 || sec == 0)
            {
                // 开启超能翻倍
                if (PlayerInfo.Instance.GetLevelClearMask("DJS", "Boss") != 0)
                {
                    Common.Instance.EnableMask(Color.black, 0.5f, Localization.instance.Get("UI_Activity_AD_Prompt"));
                    // The handler removes itself and the mask on the first click.
                    MaskUI.OnStaticClick += OnClickActivity;
                    AideDB.Instance.ActActivityDouble();
                    Refresh();
                }
            }
        }
    }

    private void OnClickActivity()
    {
        MaskUI.OnStaticClick -= OnClickActivity;
        Common.Instance.DisableMask();
    }
}
