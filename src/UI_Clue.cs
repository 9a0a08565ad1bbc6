/*
 * Stacked clue notice. Each new clue is shifted 100 units lower for every clue still live, counted
 * in the static InstCount. Clicking one leaves, opens the monster dialog for Param and fires the
 * instance callback, then the static one. Leave and OnDestroy share the decrement so each clue
 * lowers the count exactly once.
 */
using UnityEngine;

public class UI_Clue : DialogBase
{
    public enum InfoType
    {
        Monster,
    };

    public delegate void DgtInfoShow(UI_Clue clue);
    public DgtInfoShow OnInfoShow;
    public static DgtInfoShow OnStaticInfoShow = null;

    public static int InstCount = 0;

    private InfoType m_info;
    public InfoType Info { get { return m_info; } }
    private string m_param;
    public string Param { get { return m_param; } }
    private bool m_attention;
    public bool Attention { get { return m_attention; } }

    public GameObject PrefabDlgMonster;
    public GameObject RootAttention;
    public UIButtonMessage UIBtnMsgBody;
    public UIButtonMessage UIBtnMsgAttention;

    public void Create(InfoType t, string p, bool attention)
    {
        m_info = t;
        m_param = p;
        m_attention = attention;

        RootAttention.SetActive(attention);

        UIBtnMsgAttention.target = gameObject;
        UIBtnMsgAttention.functionName = "OnClick";

        UIBtnMsgBody.target = gameObject;
        UIBtnMsgBody.functionName = "OnClick";

        foreach (var v in UITweenEnter)
        {
            TweenPosition tween_pos;
            tween_pos = v as TweenPosition;
            if (tween_pos != null)
            {
                // Both ends of the enter and leave position tweens move together, so with two
                // clues already live this one sits 200 units down.
                tween_pos.from += Vector3.down * InstCount * 100;
                tween_pos.to += Vector3.down * InstCount * 100;
            }

        }

        foreach (var v in UITweenLeave)
        {
            TweenPosition tween_pos;
            tween_pos = v as TweenPosition;
            if (tween_pos != null)
            {
                tween_pos.from += Vector3.down * InstCount * 100;
                tween_pos.to += Vector3.down * InstCount * 100;
            }

        }

        // Counted after the offsets are applied, so the first clue has no offset.
        InstCount++;

        Enter(0f);

    }

    bool m_is_flag = false;

    void OnDestroy()
    {
        // Skips the decrement when Leave has already done it.
        if (!m_is_flag)
            InstCount--;
    }

    override public float Leave()
    {
        InstCount--;
        m_is_flag = true;
        return base.Leave();
    }

    void OnClick()
    {
        // After Leave a clue ignores further clicks, so it opens at most one dialog.
        if (m_is_flag)
            return;

        Leave();

        GameObject go;

        switch (m_info)
        {
            case InfoType.Monster:
                go = Common.CreateObject(PrefabDlgMonster, GUILayerAnchor.Instance.gameObject);
                go.GetComponent<UI_Monster>().Create(MonsterDB.Instance.FindMonster(Param));
                break;
            default:
                break;
        }

        if (OnInfoShow != null)
            OnInfoShow(this);

        if (OnStaticInfoShow != null)
            OnStaticInfoShow(this);
    }
}
