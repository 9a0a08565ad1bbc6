/*
 * Spins one reel by scrolling the icon texture's UV y through the five boost types in UnitBoost,
 * each covering a fifth of the texture.
 */
using UnityEngine;

public class UI_GambleTigerPart : MonoBehaviour
{
    public static VehicleDB.BoostType[] UnitBoost = new VehicleDB.BoostType[] {
        VehicleDB.BoostType.ReactionCrit,
        VehicleDB.BoostType.ReactionFreq,
        VehicleDB.BoostType.AideShootCrit,
        VehicleDB.BoostType.AideShootSpeed,
        VehicleDB.BoostType.VehicleUpperHP
    };

    public UITexture UITextureIcon;

    private float m_cur_vel = 0.0f;
    private bool m_is_stop = false;

    public bool IsStop { get { return m_is_stop; } }

    private int m_idx_target = -1;
    public int CurIndex
    {
        get { return m_idx_target; }
    }

    public void Create()
    {

    }

    void Update()
    {
        if (m_cur_vel > 0)
        {
            // Speed falls by 1 per second but never below 2 while running, so a stopping reel
            // keeps moving until it reaches its target; y wraps at 1, and the icon index is
            // floor(y * 5).
            m_cur_vel = Mathf.Max(2.0f, m_cur_vel - Time.deltaTime);

            Rect rect = UITextureIcon.uvRect;
            rect.y += (m_cur_vel * Time.deltaTime);
            rect.y = rect.y % 1.0f;

            int idx = (int)(rect.y * UnitBoost.Length) % UnitBoost.Length;

            // On reaching the target the reel halts and snaps y to target / 5, e.g. target 3 gives
            // 0.6.
            if (m_is_stop && idx == m_idx_target)
            {
                m_cur_vel = 0;
                rect.y = (float)idx / (float)UnitBoost.Length;
            }

            UITextureIcon.uvRect = rect;
        }
    }

    public void Run()
    {
        // Random.Range with float bounds gives a start speed from 2 to 6 texture heights per
        // second.
        m_cur_vel = 4.0f + Random.Range(-2.0f, 2.0f);
        m_is_stop = false;
    }

    public void Stop()
    {
        m_is_stop = true;
        // The target is the icon after the one now showing, e.g. y 0.5 shows index 2 and targets
        // 3, and index 4 wraps to 0; CurIndex stays -1 until this runs.
        m_idx_target = ((int)(UITextureIcon.uvRect.y * UnitBoost.Length) + 1) % UnitBoost.Length;
    }
}
