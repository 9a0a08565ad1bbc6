/*
 * Shows one mission row: icon, description, progress percentage, reward widgets and a take button.
 * The row is filled from the player's mission record, the mission definition and the live mission
 * object. Create plays the enter tweens and fills the row once. Leave plays the leave tweens, and
 * when the first one finishes it calls OnLeaveFinish and destroys the row. Take clicks are
 * forwarded to the owning list.
 */
using System;
using UnityEngine;

public class DialogMissionListItem : MonoBehaviour
{
    /// <summary>
    /// Called with this row just before the row's object is destroyed.
    /// </summary>
    public DgtLeaveFinish OnLeaveFinish;

    public GameObject PrefabRewardPoint, PrefabRewardStuff;
    public UISprite UISpriteIcon;
    public UILabel UILabelDesc, UILabelProg;
    public GameObject RootReward;
    public UIButtonMessage UIBtnMsgTake;
    public UITweener[] TweenEnter, TweenLeave;

    public delegate void DgtLeaveFinish(DialogMissionListItem item);

    private MissionDB.Mission m_ms;
    private PlayerInfo.MissionInfo m_mi;
    private MissionBase m_mb;
    private DialogMissionList m_parent;

    public MissionDB.Mission Proto
    {
        get { return m_ms; }
    }

    public PlayerInfo.MissionInfo Info
    {
        get { return m_mi; }
    }

    public void Create(PlayerInfo.MissionInfo mi, DialogMissionList parent)
    {
        Enter();
        m_mi = mi;
        m_ms = MissionDB.Instance.FindMission(mi.Key);
        m_mb = MissionManager.Instance.Missions[mi.Key];
        m_parent = parent;
        UIBtnMsgTake.target = gameObject;
        UIBtnMsgTake.functionName = "OnTake";

        Refresh();
    }

    private void OnDestroy()
    {
    }

    private void Refresh()
    {
        // The atlas comes from the parent's lookup, so the parent must have indexed its atlases
        // before Create.
        UISpriteIcon.atlas = m_parent.DicAtlas[m_ms.AtlasKey];
        UISpriteIcon.spriteName = m_ms.IconKey;
        UISpriteIcon.MakePixelPerfect();
        UILabelDesc.text = m_mb.GetDescText();
        UIBtnMsgTake.gameObject.SetActive(m_mi.IsComplete && !m_mi.IsTake);
        UILabelProg.gameObject.SetActive(!m_mi.IsComplete);
        // The percentage is progress over target, rounded. A progress of 7 against a target of 20
        // gives 35%.
        UILabelProg.text = (Mathf.RoundToInt(m_mi.Progress / (float)m_ms.Target * 100f).ToString() + "%");
        for (int i = 0; i < m_ms.RewardCate.Length; i++)
        {
            GameObject go = null;
            // GP, CP, Key and Str rewards use the point widget, and any other category uses the
            // stuff widget. Reward widgets stack upward 100 units apart.
            if (m_ms.RewardCate[i] == "GP" || m_ms.RewardCate[i] == "CP" || m_ms.RewardCate[i] == "Key" || m_ms.RewardCate[i] == "Str")
            {
                go = Common.CreateObject(PrefabRewardPoint, RootReward);
                go.GetComponent<UI_PointUnit>().Create(m_ms.RewardCate[i], m_ms.RewardValue[i]);
            }
            else
            {
                go = Common.CreateObject(PrefabRewardStuff, RootReward);
                go.GetComponent<UI_StuffUnit>().Create(m_ms.RewardCate[i], m_ms.RewardValue[i]);
            }
            go.transform.localPosition = new Vector3(0f, i * 100f, 0f);
        }
    }

    public void Enter()
    {
        foreach (UITweener tw in TweenEnter)
        {
            tw.Play(true);
            tw.Reset();
        }
    }

    public void Leave()
    {
        foreach (UITweener tw in TweenLeave)
        {
            tw.Play(true);
            tw.Reset();
        }
        // Only the first leave tween's finish triggers OnFinishLeave, so TweenLeave needs at least
        // one entry.
        TweenLeave[0].onFinished = OnFinishLeave;
    }

    private void OnFinishLeave(UITweener tw)
    {
        if (OnLeaveFinish != null)
            OnLeaveFinish(this);
        DestroyObject(gameObject);
    }

    private void OnTake()
    {
        m_parent.Take(this);
    }
}
