/*
 * Combines boost stuff, turning StuffSubs.Length units of one rank into one unit of the next rank.
 * StuffRet holds the chosen result rank, and the StuffSubs slots show the ingredient rank just
 * below it. A ring of DialogCombinRetNode buttons, opened and closed with the result button, lets
 * the player pick a rank through SelectRetRank. OnClickCombin changes the counts in PlayerInfo at
 * once, then flies one icon per slot into the result and shows the confirmation when the first
 * flight ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogCombin : DialogBase 
{
    public static DialogCombin Instance;

    public GameObject PrefabRetNode;
    public GameObject PrefabFlyStuffEx;
    public GameObject PrefabDlgStuffDesc;

    public UI_StuffUnit StuffRet;

    public UI_StuffUnit[] StuffSubs;

    public UITweener[] TweenFetch;

    public UIButtonMessage UIBtnRet;

    public UIButtonMessage UIBtnCombin;
    public UIButtonMessage[] UIBtnStuffs;

    /// <summary>
    /// One node per selectable result rank, from 2 up to the length of
    /// PartnerCfg.Inst.BallBoostSpend minus one.
    /// </summary>
    public List<DialogCombinRetNode> m_nodes = new List<DialogCombinRetNode>();

    /// <summary>
    /// One hidden fly icon per ingredient slot, reused by every combine.
    /// </summary>
    private List<GameObject> m_stuff_fly = new List<GameObject>();

    private bool m_is_expend = false;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Builds the rank nodes already collapsed, sets StuffRet to rank r with the owned count, then
    /// fills the ingredient slots. Every button is wired by method name.
    /// </summary>
    public void Create(int r)
    {
        for (int i = 2; i < PartnerCfg.Inst.BallBoostSpend.Length; ++i)
        {
            GameObject go = Common.CreateObject(PrefabRetNode, StuffRet.gameObject);

            DialogCombinRetNode node = go.GetComponent<DialogCombinRetNode>();
            node.Create(this, i);
            node.Leave();

            m_nodes.Add(node);
        }

        StuffRet.Create(PartnerDB.BoostStuffStr, r, PlayerInfo.Instance.GetStuffCount(PartnerDB.BoostStuffStr, r));
        StuffRet.Disable = false;

        for (int i = 0; i < StuffSubs.Length; ++i)
        {
            GameObject go = Common.CreateObject(PrefabFlyStuffEx, StuffSubs[i].gameObject);
            go.SetActive(false);
            m_stuff_fly.Add(go);
        }

        RefreshStuffs();

        UIBtnRet.target = gameObject;
        UIBtnRet.functionName = "OnClickRet";

        UIBtnCombin.target = gameObject;
        UIBtnCombin.functionName = "OnClickCombin";

        foreach (var btn in UIBtnStuffs)
        {
            btn.target = gameObject;
            btn.functionName = "OnClickStuff";
        }

        Enter(0f);
    }

    public override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Each slot shows the rank below the result, or 0 when the result is 0, and counts as filled
    /// when the owned count exceeds its index. Example: result rank 3, 2 units of rank 2 and four
    /// slots give slots 0 and 1 showing 2 and enabled, and slots 2 and 3 showing 0 and disabled.
    /// With result rank 0 every slot is enabled.
    /// </summary>
    public void RefreshStuffs()
    {
        int i = 0;
        for (i = 0; i < StuffSubs.Length; ++i )
        {
            int r = Mathf.Max(0, StuffRet.Rank - 1);
            int n = PlayerInfo.Instance.GetStuffCount(PartnerDB.BoostStuffStr, r);
            StuffSubs[i].Create(PartnerDB.BoostStuffStr, r, n <= i ? 0 : n);
            StuffSubs[i].Disable = !(StuffRet.Rank == 0 || n > i);
        }

        StuffRet.Create(PartnerDB.BoostStuffStr, StuffRet.Rank, PlayerInfo.Instance.GetStuffCount(PartnerDB.BoostStuffStr, StuffRet.Rank));
    }

    void SetExpend(bool v)
    {
        m_is_expend = v;

        if (m_is_expend)
        {
            foreach(var node in m_nodes)
            {
                node.Enter();
            }
        }
        else
        {
            foreach (var node in m_nodes)
            {
                node.Leave();
            }
        }
    }

    /// <summary>
    /// Called by a node. StuffRet is first created with a count of 0; RefreshStuffs then redraws it
    /// with the real owned count before the ring closes.
    /// </summary>
    public void SelectRetRank(int r)
    {
        StuffRet.Create(PartnerDB.BoostStuffStr, r, 0);
        StuffRet.Disable = false;

        RefreshStuffs();
        SetExpend(false);
    }

    void OnClickRet()
    {
        SetExpend(!m_is_expend);
    }

    /// <summary>
    /// Always describes slot 0's stuff, whichever stuff button was clicked.
    /// </summary>
    void OnClickStuff()
    {
        GameObject go = Common.CreateObject(PrefabDlgStuffDesc, this.gameObject);
        UI_StuffDesc desc = go.GetComponentInChildren<UI_StuffDesc>();

        desc.CreateForCollect(StuffSubs[0].Key, StuffSubs[0].Rank);
    }

    /// <summary>
    /// Rank 0 means no result has been chosen. The second check needs at least StuffSubs.Length
    /// units of the rank below. On success one unit is added and that many are removed before any
    /// animation plays.
    /// </summary>
    void OnClickCombin()
    {
        if (StuffRet.Rank == 0)
        {
            Common.Instance.MsgBox(Localization.instance.Get("UI_NeedSetCombin"), 2.0f);
            return;
        }

        if (PlayerInfo.Instance.GetStuffCount(
            PartnerDB.BoostStuffStr, 
            StuffRet.Rank - 1) < StuffSubs.Length)
        {
            Common.Instance.MsgBox(Localization.instance.Get("UI_LeakStuffMB"), 2.0f);
            return;
        }

        PlayerInfo.Instance.ModifyStuffCount(PartnerDB.BoostStuffStr, StuffRet.Rank, 1);
        PlayerInfo.Instance.ModifyStuffCount(PartnerDB.BoostStuffStr, StuffRet.Rank - 1, -StuffSubs.Length);

        for (int i = 0; i < m_stuff_fly.Count; ++i )
        {
            GameObject go = m_stuff_fly[i];

            go.SetActive(true);

            go.transform.localPosition = Vector3.zero;
            go.GetComponentInChildren<UISprite>().spriteName = PartnerDB.BoostStuffStr + "_" + StuffSubs[i].Rank.ToString();
            go.GetComponentInChildren<UISprite>().MakePixelPerfect();

            foreach (var tw in go.GetComponentsInChildren<UITweener>())
            {
                if (tw is TweenPosition)
                {
                    TweenPosition tp = tw as TweenPosition;

                    tp.from = Vector3.back * 10.0f;
                    // The target is the result's world position in the slot's local space, pulled
                    // back 10 on z like the start point.
                    tp.to = StuffSubs[i].transform.InverseTransformPoint(
                        StuffRet.transform.position) + ((Vector3.back) * 10.0f);

                    // Only slot 0's flight reports completion, so the confirmation appears once
                    // per combine.
                    if (i == 0)
                    { 
                        tp.onFinished = OnStuffFlyExFinish; 
                    }
                }

                tw.Play(true);
                tw.Reset();
            }
        }

        RefreshStuffs();
    }

    void OnStuffFlyExFinish(UITweener uitw)
    {
        foreach (var tw in TweenFetch)
        {
            tw.Play(true);
            tw.Reset();
        }
        // The colour tag comes from ColorStrQA at Rank + 1.
        Common.Instance.MsgBox(StringHelper.ParseKeyString(Localization.instance.Get("UI_FetchMB"),
            Common.ColorStrQA[StuffRet.Rank + 1] + Localization.instance.Get("Stuff_MB_" + StuffRet.Rank) + "[-]"), 2.0f);
    }
}
