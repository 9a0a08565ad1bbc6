/*
 * One selectable result rank in DialogCombin's ring. It shows that rank's icon, slides between the
 * ring centre and a fixed spot on a circle, and hands its rank to the parent when clicked.
 */
using UnityEngine;

public class DialogCombinRetNode : MonoBehaviour 
{
    public UITweener[] TweenRetEnter;
    public UITweener[] TweenRetLeave;

    public UISprite UISpriteIcon;
    public UIButtonMessage UIBtnMsgSelf;

    private int m_rank;
    private DialogCombin m_parent;

    /// <summary>
    /// Angle in degrees for each rank from 0 to 4, where 0 points straight up.
    /// </summary>
    private static float[] s_rank_to_angles = { 0.0f, 0.0f, -120.0f, 0.0f, 120.0f };

    public void Create(DialogCombin parent, int rank)
    {
        m_rank = rank;
        m_parent = parent;

        UISpriteIcon.spriteName = PartnerDB.BoostStuffStr + "_" + rank.ToString();
        UISpriteIcon.MakePixelPerfect();
    }

    void Update()
    {
    }

    /// <summary>
    /// A point on a circle of radius 120. Rank 2 at -120° gives about (-104, -60), rank 3 gives (0,
    /// 120), and rank 4 gives about (104, -60).
    /// </summary>
    private Vector3 GetPos()
    {
        return new Vector3(Mathf.Sin(Mathf.Deg2Rad * s_rank_to_angles[m_rank]) * 120.0f, Mathf.Cos(Mathf.Deg2Rad * s_rank_to_angles[m_rank]) * 120.0f, 0.0f);
    }

    /// <summary>
    /// Only TweenPosition tweens get the circle point, used here as the end point; Leave uses it as
    /// the start point.
    /// </summary>
    public void Enter()
    {
        foreach (var tw in TweenRetEnter)
        {
            TweenPosition p = tw as TweenPosition;
            if (p != null)
            {
                p.to = GetPos();
            }

            tw.Play(true);
            tw.Reset();
        }
    }

    public void Leave()
    {
        foreach (var tw in TweenRetLeave)
        {
            TweenPosition p = tw as TweenPosition;
            if (p != null)
            {
                p.from = GetPos();
            }

            tw.Play(true);
            tw.Reset();
        }
    }

    void OnClick()
    {
        m_parent.SelectRetRank(m_rank);
    }
}
