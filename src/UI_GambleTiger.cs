/*
 * Runs a three-reel slot machine whose reels are placed 150 units apart. While the game view is
 * shown, the first click sets every reel running, starts a looping spin sound and records the play
 * through PlayerInfo.UpdateGambleInfo. Each later click, spaced more than 0.5 s apart, stops the
 * next reel from left to right. After the third stop the sound ends, and ShowReward turns the
 * reels' target icons into vehicle buffs, one per distinct boost type. Refresh picks between the
 * game view and a waiting message from the gamble's RemainSec, and clicks leave once a reward or
 * that message is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_GambleTiger : DialogBase
{
    public GameObject PrefabUnit;
    public GameObject RootUnit;

    public GameObject RootReward;
    public GameObject[] RootRewardUnits;
    public UISprite[] UISpriteRewardBoost;
    public UILabel[] UILabelRewardText;
    public UITweener[] UITweenRewardEnter;
    public UITweener[] UITweenRewardLeave;

    public GameObject RootGamble;
    public GameObject RootFinishMsg;
    public UILabel UILabelSpeak;
    public UILabel UILabelRemainTime;

    public GameObject MaskReward;

    AudioSource m_as_spin;

    public AudioClip AudioClipClick;
    public AudioClip AudioClipSpin;
    public AudioClip AudioClipReward;

    public static string GAMBLE_KEY = "Tiger";

    /// <summary>
    /// Seconds since the last counted stop click; it grows from Start, and the starting click does
    /// not reset it.
    /// </summary>
    private float m_click_counter = 0;
    UI_GambleTigerPart[] m_parts = new UI_GambleTigerPart[3];
    /// <summary>
    /// -1 before the spin starts, then the index of the next reel to stop; reaching 3 ends the
    /// spin.
    /// </summary>
    private int m_idx_unit = -1;

    void Start()
    {
        for (int i = 0; i < 3; i++)
        {
            GameObject go = Common.CreateObject(PrefabUnit, RootUnit);
            go.transform.localPosition = new Vector3(i * 150, 0.0f, 0.0f);
            UI_GambleTigerPart part = go.GetComponent<UI_GambleTigerPart>();
            part.Create();
            m_parts[i] = part;
        }

        Refresh();

        Enter();
    }

    public override void Update()
    {
        base.Update();

        // Polls the timer while waiting and swaps to the game view once RemainSec is no longer
        // positive.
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

        m_click_counter += Time.deltaTime;
    }

    void Refresh()
    {
        if (PlayerInfo.Instance.GambleInfos.ContainsKey(GAMBLE_KEY) &&
            PlayerInfo.Instance.GambleInfos[GAMBLE_KEY].RemainSec == 0)
        {
            RootGamble.SetActive(true);
            RootFinishMsg.SetActive(false);
            UILabelSpeak.text = Localization.instance.Get("Gamble_Desc_Tiger");
        }
        else
        {
            RootGamble.SetActive(false);
            RootFinishMsg.SetActive(true);
            UILabelSpeak.text = Localization.instance.Get("Gamble_Wait_LB");
        }
    }

    void OnClick()
    {
        if (RootReward.activeSelf ||
            RootFinishMsg.activeSelf)
        {
            Leave();
        }
        else if (RootGamble.activeSelf)
        {
            if (m_idx_unit == -1)
            {
                for (int i = 0; i < m_parts.Length; i++)
                {
                    m_parts[i].Run();
                }
                m_idx_unit = 0;

                if (AudioClipSpin != null)
                {
                    m_as_spin = AudioManager.Instance.Play(AudioClipSpin, true, true);
                }

                PlayerInfo.Instance.UpdateGambleInfo(GAMBLE_KEY);
            }
            else if (m_click_counter > 0.5f)
            {
                m_click_counter = 0.0f;

                if (AudioClipClick != null)
                {
                    AudioManager.Instance.Play(AudioClipClick);
                }

                // Stop only fixes the reel's target; the reel coasts on to it over the following
                // frames.
                m_parts[m_idx_unit].Stop();
                m_idx_unit++;

                if (m_idx_unit == m_parts.Length)
                {
                    if (m_as_spin != null)
                    {
                        m_as_spin.Stop();
                        m_as_spin = null;
                    }
                    // The reward reads the targets, so it is shown before the last reel finishes
                    // coasting.
                    ShowReward();
                }
            }
        }
    }

    public void ShowReward()
    {
        RootReward.SetActive(true);
        MaskReward.SetActive(true);

        foreach (UITweener tw in UITweenRewardEnter)
        {
            tw.enabled = true;
            tw.Reset();
            tw.Play(true);
        }

        // Previous vehicle buffs are cleared before the new ones are added.
        PlayerInfo.Instance.ClearVehicleBuffInfo();
        Dictionary<VehicleDB.BoostType, int> buff_record = new Dictionary<VehicleDB.BoostType, int>();
        // Tallies how many reels landed on each boost type, e.g. ReactionCrit, ReactionCrit,
        // VehicleUpperHP gives ReactionCrit 2 and VehicleUpperHP 1.
        for (int i = 0; i < m_parts.Length; ++i)
        {
            VehicleDB.BoostType bt = UI_GambleTigerPart.UnitBoost[m_parts[i].CurIndex];
            if (!buff_record.ContainsKey(bt))
            {
                buff_record[bt] = 1;
            }
            else
            {
                buff_record[bt]++;
            }
        }

        int reward_count = 0;

        // Walks the reels in order, showing each distinct type once in the next row and removing
        // it from the tally so later repeats are skipped; its strength is count times
        // VehicleBuffBias, so a pair doubles it.
        for (int i = 0; i < m_parts.Length; ++i)
        {
            VehicleDB.BoostType bt = UI_GambleTigerPart.UnitBoost[m_parts[i].CurIndex];

            if (!buff_record.ContainsKey(bt))
            {
                // same buff only display once
                continue;
            }

            RootRewardUnits[reward_count].SetActive(true);
            UISpriteRewardBoost[reward_count].spriteName = bt.ToString();
            UISpriteRewardBoost[reward_count].MakePixelPerfect();
            // The percentage is wrapped in NGUI colour tags: [ff2222] opens red and [-] closes it.
            UILabelRewardText[reward_count].text = Localization.instance.Get("Vehicle_" + bt.ToString())
            + "[ff2222]" + (buff_record[bt] * LocalDataProvoider.VehicleBuffBias) + "%[-]";

            // Each buff is named Gamble_ plus the boost type and stamped with the current local
            // time as a string.
            PlayerInfo.Instance.NewVehicleBuffInfo("Gamble_" + bt.ToString(), bt, buff_record[bt] * LocalDataProvoider.VehicleBuffBias, System.DateTime.Now.ToString(), 1200);

            ++reward_count;
            buff_record.Remove(bt);
        }

        // Rows past the number of distinct types are hidden, e.g. three matching reels leave rows
        // 1 and 2 hidden.
        for (int i = reward_count; i < 3; ++i)
        {
            RootRewardUnits[i].SetActive(false);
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

        // Only the first leave tween's completion hides the reward root.
        UITweenRewardLeave[0].onFinished = this.OnHideFinish;
    }

    void OnHideFinish(UITweener tw)
    {
        RootReward.SetActive(false);
    }
}
