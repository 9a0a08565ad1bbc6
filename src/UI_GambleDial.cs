/*
 * Runs a one-spin prize wheel of 24 segments, each 15 degrees wide and labelled with a vehicle key
 * and a multiplier. Drag events add up a drag speed that decays each frame. Releasing in OnPress
 * with enough of it sets a signed rotation speed and records the play through
 * PlayerInfo.UpdateGambleInfo. Update slows the wheel, turns the dial and arrow, and clicks at
 * each segment boundary. On the frame the speed reaches zero it moves to Over and passes the
 * segment under the angle to ShowReward, which raises that vehicle's free skill count. Refresh
 * picks between the playable view and a waiting message from the gamble's RemainSec.
 */
using UnityEngine;
using System.Collections.Generic;


public class UI_GambleDial : DialogBase
{
    public enum State
    {
        Idle,
        Draging,
        Running,
        Over,
    }

    public GameObject PrefabDialPart;
    public GameObject RootHandleDial;
    public GameObject RootHandleArrow;

    public GameObject RootReward;
    public UISprite UISpriteRewardVehicle;
    public UISprite UISpriteRewardVehicleSkill;
    public UILabel UILabelRewardText;
    public UITweener[] UITweenRewardEnter;
    public UITweener[] UITweenRewardLeave;

    public GameObject RootGamble;
    public GameObject RootFinishMsg;
    public UILabel UILabelSpeak;
    public UILabel UILabelRemainTime;

    public GameObject MaskReward;

    public AudioClip AudioClipClick;
    public AudioClip AudioClipStop;
    public AudioClip AudioClipReward;

    /// <summary>
    /// Key into PlayerInfo.GambleInfos for this game's timer, and the key passed to
    /// UpdateGambleInfo when a spin starts.
    /// </summary>
    public static string GAMBLE_KEY = "Dial";

    /// <summary>
    /// Signed spin speed in degrees per second; its sign sets the direction, and it decays to
    /// exactly zero in Update.
    /// </summary>
    private float m_cur_rot_vel = 0.0f;
    /// <summary>
    /// Total turned angle in degrees, unbounded and possibly negative; each 15 degrees is one
    /// segment.
    /// </summary>
    private float m_cur_angle = 0.0f;
    private bool m_final = false;
    private State m_state = State.Idle;

    private bool m_is_draging = false;
    /// <summary>
    /// Accumulated drag distance, decaying by 200 per second, so only a fast recent drag gets past
    /// the spin threshold of 80.
    /// </summary>
    private float m_vel_drag = 0.0f;

    private Vector3 m_start_pos;

    /// <summary>
    /// Multiplier per segment, indexed the same way as the segments built in Start; the 12-value
    /// pattern repeats, so segments 180 degrees apart carry the same value.
    /// </summary>
    private static int[] m_reward_bias =
    {
        1, 1, 1, 2, 1, 1, 1, 1, 2, 1, 1, 3,
        1, 1, 1, 2, 1, 1, 1, 1, 2, 1, 1, 3
    };

    /// <summary>
    /// Maps a segment index to a vehicle key by cycling through the player's vehicle keys in
    /// enumeration order, e.g. index 5 with three vehicles gives the third key (5 % 3 = 2); with no
    /// vehicles the modulo divides by zero and throws.
    /// </summary>
    string GetRewardKey(int idx)
    {
        // Negative indexes come from a negative dial angle; adding 24 until the index is
        // non-negative turns -2 into 22.
        if (idx < 0)
        {
            for (; idx < 0; idx += 24) { }
        }

        List<string> keys = new List<string>();
        foreach (PlayerInfo.VehicleInfo info in PlayerInfo.Instance.VehicleInfos.Values)
        {
            keys.Add(info.Key);
        }

        return keys[idx % keys.Count];
    }

    /// <summary>
    /// Wraps the index like GetRewardKey, then reads the multiplier table.
    /// </summary>
    int GetRewardBias(int idx)
    {
        if (idx < 0)
        {
            for (; idx < 0; idx += 24) { }
        }

        return m_reward_bias[idx % 24];
    }

    void Start()
    {
        m_state = State.Idle;

        // Builds 24 segments 15 degrees apart to cover the full circle; segment i sits at 15*i
        // degrees, so segment 3 is at 45.
        for (int i = 0; i < 24; i++)
        {
            GameObject go = Common.CreateObject(PrefabDialPart, RootHandleDial);
            go.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 15 * i);
            UI_GambleDialPart part = go.GetComponent<UI_GambleDialPart>();
            part.Create(GetRewardKey(i), GetRewardBias(i));
        }

        Refresh();

        Enter();
    }

    public override void Update()
    {
        base.Update();

        // While the waiting message is up, polls the timer each frame and switches to the playable
        // view once RemainSec is no longer positive.
        if (RootFinishMsg.activeSelf && PlayerInfo.Instance.GambleInfos.ContainsKey(GAMBLE_KEY))
        {
            int t = PlayerInfo.Instance.GambleInfos[GAMBLE_KEY].RemainSec;
            if (t > 0)
            {
                UILabelRemainTime.text = Localization.instance.Get("UI_RefreshTime_Gambel");
            }
            else
            {
                Refresh();
            }
        }

        if (m_cur_rot_vel != 0.0f)
        {
            // Linear slowdown of 25 degrees per second each second, clamped at zero so the sign
            // never flips; a start speed of 200 takes 8 seconds and turns 800 degrees (200² / 50).
            if (!m_final)
            {
                if (m_cur_rot_vel > 0)
                {
                    m_cur_rot_vel = Mathf.Max(m_cur_rot_vel - Time.deltaTime * 25.0f, 0.0f);
                }
                else
                {
                    m_cur_rot_vel = Mathf.Min(m_cur_rot_vel + Time.deltaTime * 25.0f, 0.0f);
                }
            }

            float last = m_cur_angle;

            m_cur_angle += m_cur_rot_vel * Time.deltaTime;

            // The clamps make the speed land on exactly zero, so this block runs once per spin, on
            // the frame the wheel stops.
            if (m_cur_rot_vel == 0)
            {
                // The stopped segment is the floor of angle / 15: 800 degrees gives 53, and 53 %
                // 24 = 5; a negative angle leaves a negative remainder, which ShowReward's lookups
                // wrap.
                int d_idx = Mathf.FloorToInt(m_cur_angle / 15);

                m_cur_rot_vel = 0;

                // Show Reward
                m_final = false;
                m_state = State.Over;

                ShowReward(d_idx % 24);
            }
            // The dial turns against the angle, while the arrow tilts by twice the angle within
            // the current segment (0 to 30 degrees) and snaps back each time a boundary passes.
            RootHandleDial.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -m_cur_angle);
            RootHandleArrow.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, m_cur_angle % 15 * 2);

            // Clicks when the floor index before and after this frame's move differ, i.e. when a
            // segment boundary was crossed.
            if (Mathf.FloorToInt(last / 15) != Mathf.FloorToInt(m_cur_angle / 15))
            {
                AudioManager.Instance.Play(AudioClipClick);
            }
        }

        if (m_vel_drag != 0.0f)
        {
            // Drag speed bleeds off at 200 per second between drag events.
            m_vel_drag = Mathf.Max(0, m_vel_drag - Time.deltaTime * 200.0f);
        }
    }

    /// <summary>
    /// Shows the game only when a GambleInfos entry exists with RemainSec exactly zero; a missing
    /// entry or time left shows the waiting message instead.
    /// </summary>
    void Refresh()
    {
        if (PlayerInfo.Instance.GambleInfos.ContainsKey(GAMBLE_KEY) &&
            PlayerInfo.Instance.GambleInfos[GAMBLE_KEY].RemainSec == 0)
        {
            RootGamble.SetActive(true);
            RootFinishMsg.SetActive(false);
            UILabelSpeak.text = Localization.instance.Get("Gamble_Desc_Dial");
        }
        else
        {
            RootGamble.SetActive(false);
            RootFinishMsg.SetActive(true);
            UILabelSpeak.text = Localization.instance.Get("Gamble_Wait_SQ");
        }
    }

    /// <summary>
    /// The press position is kept so that release can tell the drag direction from the vertical
    /// movement.
    /// </summary>
    void OnPress(bool press)
    {
        if (press)
        {
            m_start_pos = Input.mousePosition;
        }
        else
        {
            Vector2 delta = Input.mousePosition - m_start_pos;

            if (m_is_draging)
            {
                m_is_draging = false;

                // A drag total above 80 starts a spin, and upward drags (positive y) spin
                // negative. Speed is capped at ±200, and a capped spin gets an integer jitter of
                // -10 to 9 so maximal flings do not always land on the same segment.
                if (m_vel_drag > 80.0f)
                {
                    m_cur_rot_vel = delta.y > 0 ? -m_vel_drag : m_vel_drag;
                    m_cur_rot_vel = Mathf.Clamp(m_cur_rot_vel, -200, 200);
                    if (Mathf.Abs(m_cur_rot_vel) == 200)
                    {
                        m_cur_rot_vel += Random.Range(-10, 10);
                    }

                    m_state = State.Running;

                    // The play is reported to PlayerInfo when the spin starts, before any result.
                    PlayerInfo.Instance.UpdateGambleInfo(GAMBLE_KEY);
                }
                else
                {
                    // A weak drag returns to Idle so the player can try again.
                    m_state = State.Idle;
                }

                m_vel_drag = 0;
            }
        }
    }

    void OnDrag(Vector2 delta)
    {
        // Drags are taken only before a spin; Running and Over ignore them, which allows a single
        // spin per dialog.
        if ((m_state == State.Idle || m_state == State.Draging))
        {
            m_is_draging = true;
            m_state = State.Draging;

            m_vel_drag += delta.magnitude;
        }
    }

    /// <summary>
    /// Clicking closes the dialog only once a reward or the waiting message is shown.
    /// </summary>
    void OnClick()
    {
        if (RootReward.activeSelf ||
            RootFinishMsg.activeSelf)
        {
            Leave();
        }
    }

    /// <summary>
    /// idx may be negative and is wrapped by the lookups. The vehicle's free skill count rises by
    /// the segment's multiplier but is capped at 3, e.g. 2 plus a x2 segment gives 3 and the
    /// full-text variant; a key not in VehicleInfos gets only the plain text.
    /// </summary>
    public void ShowReward(int idx)
    {
        RootReward.SetActive(true);
        MaskReward.SetActive(true);

        foreach (UITweener tw in UITweenRewardEnter)
        {
            tw.enabled = true;
            tw.Reset();
            tw.Play(true);
        }

        // Set Info
        string k = GetRewardKey(idx);
        int b = GetRewardBias(idx);
        UISpriteRewardVehicle.spriteName = "Icon_" + k;
        UISpriteRewardVehicleSkill.spriteName = "Skill_" + k;

        if (PlayerInfo.Instance.VehicleInfos.ContainsKey(k))
        {
            PlayerInfo.Instance.UpdateVehicleFreeSkillCount(
                k, Mathf.Min(3, PlayerInfo.Instance.VehicleInfos[k].FreeSkillCount + b));

            if (PlayerInfo.Instance.VehicleInfos[k].FreeSkillCount == 3)
            {
                UILabelRewardText.text = StringHelper.ParseKeyString(
                    Localization.instance.Get("Gamble_Reward_Dial_Full"), b.ToString());
            }
            else
            {
                UILabelRewardText.text = StringHelper.ParseKeyString(
                    Localization.instance.Get("Gamble_Reward_Dial"), b.ToString());
            }
        }
        else
        {
            UILabelRewardText.text = StringHelper.ParseKeyString(
                    Localization.instance.Get("Gamble_Reward_Dial"), b.ToString());
        }

        if (AudioClipReward != null)
        {
            AudioManager.Instance.Play(AudioClipReward, false, true);
        }
    }

    public void HideReward()
    {
        foreach (UITweener tw in UITweenRewardLeave)
        {
            tw.enabled = true;
            tw.Reset();
            tw.Play(true);
        }

        // Only the first leave tween reports completion, which then hides the reward root; the
        // array must not be empty.
        UITweenRewardLeave[0].onFinished = this.OnHideFinish;
    }

    void OnHideFinish(UITweener tw)
    {
        RootReward.SetActive(false);
    }
}
