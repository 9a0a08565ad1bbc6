/*
 * Runs a shell game with five prize boxes. Start fills three prize lists; slot 0 draws from
 * Products_2, slot 1 from Products_1 and the rest from Products_0, and the parts are built left to
 * right. Update drives a timed state machine: after 2.5 s idle all boxes close, and after 2 s more
 * a swap sound loops while random pairs swap until the 40th ready tick, when every part starts
 * waiting for a click. A clicked part calls ShowReward, which brings it to the centre to open and
 * ends the others. Refresh picks Idle or Frozen from the gamble's RemainSec.
 */
using UnityEngine;
using System.Collections.Generic;


public class UI_GambleGBox : DialogBase
{
    public enum State
    {
        Idle,
        Switch,
        GoIn,
        Waiting,
        Frozen,
    }

    public class BoxItem
    {
        public string Key;
        public int Count;

        public BoxItem(string k, int c)
        {
            Key = k;
            Count = c;
        }
    }

    public GameObject PrefabPart;
    public GameObject RootPart;
    public UITweener[] UITweenRewardEnter;

    public GameObject RootGamble;
    public GameObject RootFinishMsg;
    public UILabel UILabelSpeak;
    public UILabel UILabelRemainTime;

    public GameObject MaskReward;

    /// <summary>
    /// Looping swap sound handle, kept so Update can stop it when swapping ends.
    /// </summary>
    AudioSource m_as_spin;
    public AudioClip AudioClipDropIn;
    public AudioClip AudioClipSwap;
    public AudioClip AudioClipReward;

    public static string GAMBLE_KEY = "GBox";

    private State m_state = State.Idle;
    /// <summary>
    /// Seconds spent in the current state; reset at each timed transition.
    /// </summary>
    private float m_state_counter = 0.0f;

    /// <summary>
    /// Indexed by current slot, not by creation order: each swap exchanges entries, so m_parts[i]
    /// is always the box at position i.
    /// </summary>
    UI_GambleGBoxPart[] m_parts = new UI_GambleGBoxPart[5];
    /// <summary>
    /// Counts ready ticks in Switch; the 40th ends the shuffling after 39 swaps.
    /// </summary>
    int m_switch_count = 0;

    /// <summary>
    /// Prize pools in which repeated entries act as weights, e.g. three of the five Products_1
    /// entries are 10000 GP_1, a 3 in 5 draw.
    /// </summary>
    public List<BoxItem> Products_0 = new List<BoxItem>();
    public List<BoxItem> Products_1 = new List<BoxItem>();
    public List<BoxItem> Products_2 = new List<BoxItem>();

    void Start()
    {
        Products_0.Add(new BoxItem("GP_1", 2000));
        Products_0.Add(new BoxItem("GP_1", 2000));
        Products_0.Add(new BoxItem("GP_1", 2000));
        Products_1.Add(new BoxItem("CP_1", 10));
        Products_1.Add(new BoxItem("GP_1", 10000));
        Products_1.Add(new BoxItem("GP_1", 10000));
        Products_1.Add(new BoxItem("GP_1", 10000));
        Products_1.Add(new BoxItem("KEY_1", 5));
        Products_2.Add(new BoxItem("CP_2", 50));
        Products_2.Add(new BoxItem("CP_2", 50));
        Products_2.Add(new BoxItem("GP_2", 50000));
        Products_2.Add(new BoxItem("GP_2", 50000));
        Products_2.Add(new BoxItem("GP_2", 50000));
        Products_2.Add(new BoxItem("GP_2", 50000));
        Products_2.Add(new BoxItem("KEY_2", 20));

        // Random.Range with int bounds excludes the upper bound, so it picks any entry of the
        // list.
        for (int i = 0; i < 5; i++)
        {
            BoxItem bi = null;
            if (i == 0)
            {
                bi = Products_2[Random.Range(0, Products_2.Count)];
            }
            else if (i == 1)
            {
                bi = Products_1[Random.Range(0, Products_1.Count)];
            }
            else
            {
                bi = Products_0[Random.Range(0, Products_0.Count)];
            }

            GameObject go = Common.CreateObject(PrefabPart, RootPart);
            UI_GambleGBoxPart part = go.GetComponent<UI_GambleGBoxPart>();
            part.Create(this, i, bi);
            m_parts[i] = part;
        }

        Refresh();

        Enter();
    }

    public override void Update()
    {
        base.Update();

        // While waiting, polls the timer and returns to the playable view once RemainSec is no
        // longer positive.
        if (RootFinishMsg.activeSelf &&
            PlayerInfo.Instance.GambleInfos.ContainsKey(GAMBLE_KEY))
        {
            int t = PlayerInfo.Instance.GambleInfos[GAMBLE_KEY].RemainSec;
            if(t > 0)
            {
                UILabelRemainTime.text = Localization.instance.Get("UI_RefreshTime_Gambel");
            }
            else
            {
                Refresh();
            }
        }

        m_state_counter += Time.deltaTime;

        if (m_state == State.Idle)
        {
            // On every idle frame in which RemainSec is zero, the play is reported to PlayerInfo
            // before the boxes close.
            if (PlayerInfo.Instance.GambleInfos[GAMBLE_KEY].RemainSec == 0)
            {
                PlayerInfo.Instance.UpdateGambleInfo(GAMBLE_KEY);
            }

            // After 2.5 seconds idle, every box closes over its prize together.
            if (m_state_counter > 2.5f)
            {
                m_state_counter = 0.0f;
                foreach (UI_GambleGBoxPart part in m_parts)
                {
                    part.GoIn();
                }

                m_state = State.GoIn;

                if (AudioClipDropIn != null)
                {
                    AudioManager.Instance.Play(AudioClipDropIn);
                }
            }
        }
        else if (m_state == State.GoIn)
        {
            // A fixed 2 second wait; Switch then also waits for each box to report GoIned before
            // the first swap.
            if (m_state_counter > 2.0f)
            {
                m_state = State.Switch;
                m_state_counter = 0.0f;

                if (AudioClipSwap != null)
                {
                    m_as_spin = AudioManager.Instance.Play(AudioClipSwap, true, true);
                }
            }
        }
        else if (m_state == State.Switch)
        {
            // A swap may start only when no switch tween is still enabled and every box is GoIned
            // or Switch; the scan stops at the first box in any other state.
            bool is_any_switching = false;
            bool is_all_goined_switch = true;
            foreach (UI_GambleGBoxPart part in m_parts)
            {
                if (part.UITweenSwitch.enabled)
                {
                    is_any_switching = true;
                }
                if (part.CurState != UI_GambleGBoxPart.State.GoIned &&
                    part.CurState != UI_GambleGBoxPart.State.Switch)
                {
                    is_all_goined_switch = false;
                    break;
                }
            }

            if (!is_any_switching &&
                is_all_goined_switch)
            {
                m_state_counter = 0.0f;
                m_switch_count++;

                if (m_switch_count >= 40)
                {
                    m_state = State.Waiting;
                    foreach (UI_GambleGBoxPart part in m_parts)
                    {
                        part.Waiting();
                    }
                    if (m_as_spin != null)
                    {
                        m_as_spin.Stop();
                        m_as_spin = null;
                    }
                }
                else
                {
                    // idx_b adds 1 to 4 slots to idx_a modulo 5, so it always differs, e.g. idx_a
                    // 4 plus 4 gives 3. Both boxes tween to each other's slot, and the array
                    // entries swap to keep slot order.
                    int idx_a = Random.Range(0, m_parts.Length);
                    int idx_b = ((idx_a + 1) + Random.Range(0, m_parts.Length - 1)) % m_parts.Length;
                    m_parts[idx_a].Switch(idx_b);
                    m_parts[idx_b].Switch(idx_a);

                    UI_GambleGBoxPart temp = m_parts[idx_a];
                    m_parts[idx_a] = m_parts[idx_b];
                    m_parts[idx_b] = temp;

                    Debug.Log("Switch: " + idx_a + idx_b);
                }
            }
        }
    }

    /// <summary>
    /// Clicking leaves once any box is open or the waiting message shows.
    /// </summary>
    void OnClick()
    {
        foreach (UI_GambleGBoxPart part in m_parts)
        {
            if (part.CurState == UI_GambleGBoxPart.State.OpenBox)
            {
                Leave();
                return;
            }
        }

        if (RootFinishMsg.activeSelf)
        {
            Leave();
        }
    }

    /// <summary>
    /// Playable only with a GambleInfos entry at RemainSec exactly zero; otherwise the state is
    /// Frozen, which no Update branch handles, so nothing advances.
    /// </summary>
    void Refresh()
    {
        if (PlayerInfo.Instance.GambleInfos.ContainsKey(GAMBLE_KEY) &&
            PlayerInfo.Instance.GambleInfos[GAMBLE_KEY].RemainSec == 0)
        {
            RootGamble.SetActive(true);
            RootFinishMsg.SetActive(false);
            UILabelSpeak.text = Localization.instance.Get("Gamble_Desc_GBox");
            m_state = State.Idle;
            m_state_counter = 0.0f;
        }
        else
        {
            RootGamble.SetActive(false);
            RootFinishMsg.SetActive(true);
            UILabelSpeak.text = Localization.instance.Get("Gamble_Wait_CC");
            m_state = State.Frozen;
        }
    }

    /// <summary>
    /// idx is the clicked box's slot, which equals its array index because of the swap bookkeeping.
    /// Colliders on every box are disabled so no second box can be picked.
    /// </summary>
    public void ShowReward(int idx)
    {
        MaskReward.SetActive(true);

        for (int i = 0; i < m_parts.Length; i++)
        {
            if (i == idx)
            {
                m_parts[idx].ToCenter();
            }
            else
            {
                m_parts[i].End();
            }

            m_parts[i].GetComponent<BoxCollider>().enabled = false;
        }

        foreach (UITweener tw in UITweenRewardEnter)
        {
            tw.enabled = true;
            tw.Reset();
            tw.Play(true);
        }

        if (AudioClipReward != null)
        {
            AudioManager.Instance.Play(AudioClipReward, false, true);
        }
    }
}
