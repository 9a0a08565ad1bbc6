/*
 * Drives one helper card. Create reads the helper's static entry and the player's record for it,
 * and Refresh then fills the name, rank art, a shard progress bar and a table of stat rows. The
 * table uses one of three layouts: locked, boostable or maxed. A missing player record means the
 * helper is locked. SoleInject starts a shard-injection animation that Update advances frame by
 * frame: ten homing effects spawn a quarter second apart, and a second later InjectFinish restores
 * the card, re-reads the player's record, refreshes and raises OnInjectFinish. Create must run
 * before Refresh or any property that reads Aide.
 */
using System;
using UnityEngine;

public class UI_AideCardInVehicle : MonoBehaviour
{
    public enum State
    {
        Init,
        Select,
    };
    public delegate void DgtCardClick();
    public DgtCardClick OnCardClick;

    public delegate void DgtOnInjectFinish(UI_AideCardInVehicle self);
    public DgtOnInjectFinish OnInjectFinish;
    public static DgtOnInjectFinish OnStaticInjectFinish;  

    public GameObject RootCard;
    public GameObject RootSoleProg;
    public GameObject PrefabFxInject;
    public GameObject PrefabFxInjectFinish;
    public UITweener[] TweenUpon;
    public UITweener[] TweenSoleFull;
    public UISprite UISpriteSoleProg;
    public UILabel UILabelSoleProg;
    public UITexture UITexAide;
    public UITexture UITexAideGray;
    public UILabel UILabelAideName;
    public UILabel UILabelAideDesc;
    public UILabel UILabelAideSkill;
    public UILabel UILabelAideRank;
    public UISprite UISpriteAideBG;
    public GameObject[] RootStars;
    public UILabel[] UILabelCurt;
    public UILabel[] UILabelNext;
    public GameObject[] RootDesc;
    public UILabel[] UILabelMax;
    public GameObject[] RootDescMax;

    public UITweener[] TweenShowDesc;
    public UITweener[] TweenBoost;
    public UILabel UILabelSoleMsg;
    public GameObject RootInjectMask;

    /// <summary>
    /// Static helper entry, assigned only in Create and read by nearly every other member.
    /// </summary>
    private AideDB.Aide m_aide;

    public AideDB.Aide Aide { get { return m_aide; } }

    public UISprite UISpriteNext;

    /// <summary>
    /// Player's record for this helper. It stays null while the helper is locked, which is exactly
    /// what IsUnlock tests.
    /// </summary>
    private PlayerInfo.AideInfo m_aide_info;

    /// <summary>
    /// Set when the last injection effect spawns. Update then counts m_counter_inject_over past one
    /// second before calling InjectFinish.
    /// </summary>
    private bool m_is_inject_over;
    private float m_counter_inject_over;

    public bool IsUnlock { get { return m_aide_info != null; } }
    /// <summary>
    /// True when held shards reach the next cost. For an unlocked helper that is the boost cost for
    /// the player's rank; for a locked one it is the unlock cost indexed by the helper's rank.
    /// </summary>
    public bool IsFull
    {
        get
        {
            if (IsUnlock)
                return PlayerInfo.Instance.GetAideSole(Aide.Key) >= AideCfg.Inst.GetAideBoostSpend(AideInfo.Rank, Aide.Rank);
            else
            {
                // A locked rank-0 helper is never reported full, whatever its shard count.
                if (Aide.Rank == 0)
                    return false;
                return PlayerInfo.Instance.GetAideSole(Aide.Key) >= AideCfg.Inst.AideUnlockSpend[Aide.Rank];
            }
        }
    }
    public PlayerInfo.AideInfo AideInfo { get { return m_aide_info; } }

    public void Create(string k)
    {
        m_aide = AideDB.Instance.GetAide(k);
        // TryGetValue leaves m_aide_info null when the player does not own this helper, which puts
        // the card in its locked layout.
        PlayerInfo.Instance.AideInfos.TryGetValue(k, out m_aide_info);
        RootInjectMask.SetActive(false);
        Refresh();
    }

    /// <summary>
    /// Injection state: m_inject_count counts effects still to spawn, and m_inject_counter
    /// accumulates time since the last spawn.
    /// </summary>
    bool m_is_injecting;
    int m_inject_count;
    float m_inject_counter;

    void Update()
    {
        if (m_is_injecting)
        {
            m_inject_counter += Time.deltaTime;
            // Spawns at most one effect per frame once more than 0.25 s has built up. The
            // overshoot is discarded by resetting to zero, so each gap is slightly over 0.25 s.
            if (m_inject_counter > 0.25f && m_inject_count > 0)
            {
                m_inject_counter = 0;
                GameObject go = Common.CreateObject(PrefabFxInject, RootCard);
                TweenPosition tp = go.GetComponentInChildren<TweenPosition>();
                // Range with int arguments yields 0 to 359. The effect starts 1000 units out along
                // that angle and tweens to the card centre; with ang = 30 it starts near (866,
                // 500, 0) and is rotated to 120 degrees.
                float ang = UnityEngine.Random.Range(0, 360);
                go.transform.localEulerAngles = new Vector3(0, 0, ang + 90);
                tp.from = new Vector3(Mathf.Cos(Mathf.Deg2Rad * ang), Mathf.Sin(Mathf.Deg2Rad * ang), 0) * 1000;
                tp.to = Vector3.zero;
                // Each arriving effect flashes the card through ShowFlash.
                tp.onFinished = OnInjectFxFinish;

                m_inject_count--;

                // The last spawn hands over to the one-second tail below instead of finishing at
                // once.
                if (m_inject_count == 0)
                {
                    m_is_injecting = false;
                    m_is_inject_over = true;
                }

            }

        }

        if (m_is_inject_over)
        {
            m_counter_inject_over += Time.deltaTime;
            // Finishes once the tail passes one second, then clears the tail state so InjectFinish
            // runs once per injection.
            if (m_counter_inject_over > 1f)
            {
                InjectFinish();
                m_is_inject_over = false;
                m_counter_inject_over = 0;
            }
        }
    }

    /// <summary>
    /// Rebuilds every visual from m_aide, m_aide_info and the player's shard counts, so it can be
    /// called again whenever any of them change.
    /// </summary>
    public void Refresh()
    {
        UILabelAideName.text = Localization.instance.Get("Aide_" + Aide.Key);
        // The colour index is 1 when locked and rank + 1 when owned, so an owned rank-0 helper
        // shares the locked colour.
        UILabelAideName.color = Common.ColorQA[m_aide_info == null ? 1 : m_aide_info.Rank + 1];

        UISpriteAideBG.spriteName = "Rank_" + (m_aide_info == null ? "0" : m_aide_info.Rank.ToString());

        if (UILabelAideDesc != null)
            UILabelAideDesc.text = Localization.instance.Get("Aide_Desc_" + Aide.Key);
        if (UILabelAideSkill != null)
            UILabelAideSkill.text = Localization.instance.Get("Aide_Skill_" + Aide.Key);

        // Only the star at index rank - 1 is shown, so rank 2 lights just the second star and rank
        // 0 lights none.
        for (int i = 0; i < RootStars.Length; i++)
            RootStars[i].gameObject.SetActive(i == m_aide.Rank - 1);

        // The next-rank marker is hidden at the top index of the unlock table. Otherwise it is
        // green when the player already owns this vehicle's helper of the next rank, and red when
        // not.
        if (m_aide.Rank >= AideCfg.Inst.AideUnlockSpend.Length - 1)
            UISpriteNext.gameObject.SetActive(false);
        else
        {
            bool has = PlayerInfo.Instance.AideInfos.ContainsKey(AideDB.FindAideByVehicle(m_aide.VehicleKey, m_aide.Rank + 1));
            UISpriteNext.color = has ? Color.green : Color.red;
        }

        RootSoleProg.SetActive(true);
        // A player with no shard entry for this helper counts as holding zero.
        int has_sole = PlayerInfo.Instance.AideSoles.ContainsKey(m_aide.Key) ? PlayerInfo.Instance.AideSoles[m_aide.Key] : 0;
        int max_sole = m_aide_info == null ? AideCfg.Inst.AideUnlockSpend[Aide.Rank] : AideCfg.Inst.GetAideBoostSpend(m_aide_info.Rank, m_aide.Rank);
        // The zero guard avoids dividing by zero; with 3 of 10 shards the bar fills to 0.3 and
        // reads 3/10.
        UISpriteSoleProg.fillAmount = max_sole == 0 ? 0 : (float)has_sole / max_sole;
        UILabelSoleProg.text = has_sole.ToString() + "/" + max_sole.ToString();

        // A full bar plays the full-state tweens. Otherwise those tweens are disabled and reset,
        // and the bar's alpha is set back to 1.
        if (has_sole >= max_sole)
        {
            foreach (var v in TweenSoleFull)
            {
                v.Play(true);
                v.Reset();
            }
        }
        else
        {
            foreach (var v in TweenSoleFull)
            {
                v.enabled = false;
                v.Reset();
            }
            UISpriteSoleProg.alpha = 1f;
        }

        // Locked layout: grey art, no stat rows, and the unlock prompt only while shards fall
        // short of the unlock cost.
        if (!IsUnlock)
        {
            UITexAide.gameObject.SetActive(false);
            UITexAideGray.gameObject.SetActive(true);
            UITexAideGray.mainTexture = Resources.Load("Aide/" + Aide.TextureKey) as Texture;
            UITexAideGray.MakePixelPerfect();

            foreach (var v in RootDesc)
                v.SetActive(false);

            foreach (var v in RootDescMax)
                v.SetActive(false);

            UILabelSoleMsg.gameObject.SetActive(PlayerInfo.Instance.GetAideSole(Aide.Key) < AideCfg.Inst.AideUnlockSpend[Aide.Rank]);
            UILabelSoleMsg.text = Localization.instance.Get("UI_FillSoleToUnlock");
        }
        else
        {
            UITexAide.gameObject.SetActive(true);
            UITexAideGray.gameObject.SetActive(false);
            UITexAide.mainTexture = Resources.Load("Aide/" + Aide.TextureKey) as Texture;
            UITexAide.MakePixelPerfect();

            // idx is the next free stat row. Each present stat takes one row, so rows stay packed
            // with no gaps.
            int idx = 0;
            // The maxed layout applies once the player's rank reaches the last boost-table index.
            // It hides the progress bar and ends with only RootDescMax rows carrying UILabelMax
            // texts.
            if (m_aide_info.Rank >= AideCfg.Inst.AideBoostSpend.Length - 1)
            {
                UILabelSoleMsg.gameObject.SetActive(true);
                UILabelSoleMsg.text = Localization.instance.Get("UI_AideBoost_Max");

                RootSoleProg.SetActive(false);

                UILabelMax[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_Max_Damage"),
                    AideDB.GetDamage(m_aide, m_aide_info.Rank).ToString());

                RootDescMax[idx].SetActive(true);
                idx++;

                // Each optional stat gets a row only when its bias is positive. Percentages are
                // the value times 100, rounded, so 0.153 shows as 15%.
                if (m_aide.BoostCritBias > 0f)
                {
                    RootDesc[idx].gameObject.SetActive(true);
                    UILabelMax[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_Max_Crit"),
                        Mathf.RoundToInt(AideDB.GetCrit(m_aide, m_aide_info.Rank) * 100f).ToString() + "%");

                    RootDescMax[idx].SetActive(true);
                    idx++;
                }

                if (m_aide.BoostSlowBias > 0f)
                {
                    RootDesc[idx].gameObject.SetActive(true);
                    UILabelMax[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_Max_Slow"),
                        Mathf.RoundToInt(AideDB.GetSlow(m_aide, m_aide_info.Rank) * 100f).ToString() + "%");

                    RootDescMax[idx].SetActive(true);
                    idx++;
                }

                if (m_aide.BoostRageScaleBias > 0f)
                {
                    RootDesc[idx].gameObject.SetActive(true);
                    UILabelMax[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_Max_RageScale"),
                        Mathf.RoundToInt(AideDB.GetRageScale(m_aide, m_aide_info.Rank) * 100f).ToString() + "%");

                    RootDescMax[idx].SetActive(true);
                    idx++;
                }

                if (m_aide.BoostEngIncreBias > 0f)
                {
                    RootDesc[idx].gameObject.SetActive(true);
                    UILabelMax[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_Max_EngIncre"),
                        Mathf.RoundToInt(AideDB.GetEngIncre(m_aide, m_aide_info.Rank) * 100f).ToString() + "%");

                    RootDescMax[idx].SetActive(true);
                    idx++;
                }

                if (m_aide.BoostEasyDamageBias > 0f)
                {
                    RootDesc[idx].gameObject.SetActive(true);
                    UILabelMax[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_Max_EasyDamage"),
                        Mathf.RoundToInt(AideDB.GetEasyDamage(m_aide, m_aide_info.Rank) * 100f).ToString() + "%");

                    RootDescMax[idx].SetActive(true);
                    idx++;
                }

                if (m_aide.BoostReactDamageBias > 0f)
                {
                    RootDesc[idx].gameObject.SetActive(true);
                    UILabelMax[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_Max_ReactDamage"),
                        Mathf.RoundToInt(AideDB.GetReactDamage(m_aide, m_aide_info.Rank)).ToString());

                    RootDescMax[idx].SetActive(true);
                    idx++;
                }


                // The boost count interpolates from 1 to 3 by rank and truncates. With five boost
                // entries, rank 1 gives t = 0.4, Lerp 1.8, shown as 1; rank 4 gives t = 1, shown
                // as 3.
                int rand = (int)Mathf.Lerp(1, 3, (float)(PlayerInfo.Instance.AideInfos[m_aide.Key].Rank + 1) / AideCfg.Inst.AideBoostSpend.Length);
                RootDesc[idx].gameObject.SetActive(true);
                UILabelMax[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_Max_Boost"), rand.ToString());
                RootDescMax[idx].SetActive(true);
                idx++;

                // Max rows past idx are hidden, with the loop bounded by RootDesc.Length.
                for (int i = idx; i < RootDesc.Length; i++)
                    RootDescMax[i].gameObject.SetActive(false);

                // Turning off every RootDesc row here undoes the activations above, leaving only
                // the max rows visible.
                foreach (var v in RootDesc)
                    v.SetActive(false);
            }
            else
            {
                // Boostable layout: the prompt names the next rank's title and shows only while
                // shards fall short of the boost cost.
                UILabelSoleMsg.gameObject.SetActive(PlayerInfo.Instance.GetAideSole(Aide.Key) < AideCfg.Inst.GetAideBoostSpend(AideInfo.Rank, Aide.Rank));
                UILabelSoleMsg.text = StringHelper.ParseKeyString(Localization.instance.Get("UI_FillSoleToBoost"), Localization.instance.Get("UI_Title_Aide_" + (m_aide_info.Rank + 1).ToString()));

                // Each row pairs the value at the current rank with the value at rank + 1.
                UILabelCurt[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_Damage"),
                    Mathf.RoundToInt(AideDB.GetDamage(m_aide, m_aide_info.Rank)).ToString());

                UILabelNext[idx].text = Mathf.RoundToInt(AideDB.GetDamage(m_aide, m_aide_info.Rank + 1)).ToString();

                RootDesc[idx].SetActive(true);
                idx++;

                if (m_aide.BoostCritBias > 0f)
                {
                    RootDesc[idx].gameObject.SetActive(true);
                    UILabelCurt[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_Crit"),
                        Mathf.RoundToInt(AideDB.GetCrit(m_aide, m_aide_info.Rank) * 100f).ToString() + "%");
                    UILabelNext[idx].text = Mathf.RoundToInt(AideDB.GetCrit(m_aide, m_aide_info.Rank + 1) * 100f).ToString() + "%";
                    RootDesc[idx].SetActive(true);
                    idx++;
                }

                if (m_aide.BoostSlowBias > 0f)
                {
                    RootDesc[idx].gameObject.SetActive(true);
                    UILabelCurt[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_Slow"),
                        Mathf.RoundToInt(AideDB.GetSlow(m_aide, m_aide_info.Rank) * 100f).ToString() + "%");
                    UILabelNext[idx].text = Mathf.RoundToInt(AideDB.GetSlow(m_aide, m_aide_info.Rank + 1) * 100f).ToString() + "%";
                    RootDesc[idx].SetActive(true);
                    idx++;
                }

                // In this layout the rage-scale row is gated on BasicRageScale; the maxed layout
                // gates it on BoostRageScaleBias.
                if (m_aide.BasicRageScale > 0f)
                {
                    RootDesc[idx].gameObject.SetActive(true);
                    UILabelCurt[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_RageScale"),
                        Mathf.RoundToInt(AideDB.GetRageScale(m_aide, m_aide_info.Rank) * 100f).ToString() + "%");
                    UILabelNext[idx].text = Mathf.RoundToInt(AideDB.GetRageScale(m_aide, m_aide_info.Rank + 1) * 100f).ToString() + "%";
                    RootDesc[idx].SetActive(true);
                    idx++;
                }

                if (m_aide.BoostEngIncreBias > 0f)
                {
                    RootDesc[idx].gameObject.SetActive(true);
                    UILabelCurt[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_EngIncre"),
                        Mathf.RoundToInt(AideDB.GetEngIncre(m_aide, m_aide_info.Rank) * 100f).ToString() + "%");
                    UILabelNext[idx].text = Mathf.RoundToInt(AideDB.GetEngIncre(m_aide, m_aide_info.Rank + 1) * 100f).ToString() + "%";
                    RootDesc[idx].SetActive(true);
                    idx++;
                }

                if (m_aide.BoostEasyDamageBias > 0f)
                {
                    RootDesc[idx].gameObject.SetActive(true);
                    UILabelCurt[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_EasyDamage"),
                        Mathf.RoundToInt(AideDB.GetEasyDamage(m_aide, m_aide_info.Rank) * 100f).ToString() + "%");
                    UILabelNext[idx].text = Mathf.RoundToInt(AideDB.GetEasyDamage(m_aide, m_aide_info.Rank + 1) * 100f).ToString() + "%";
                    RootDesc[idx].SetActive(true);
                    idx++;
                }

                if (m_aide.BoostReactDamageBias > 0f)
                {
                    RootDesc[idx].gameObject.SetActive(true);
                    UILabelCurt[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_ReactDamage"),
                        Mathf.RoundToInt(AideDB.GetReactDamage(m_aide, m_aide_info.Rank)).ToString());
                    UILabelNext[idx].text = Mathf.RoundToInt(AideDB.GetReactDamage(m_aide, m_aide_info.Rank + 1)).ToString();
                    RootDesc[idx].SetActive(true);
                    idx++;
                }

                // Uses the same 1-to-3 interpolation as the maxed layout, taken at rank + 1 for
                // the current count and rank + 2 for the next.
                int rank = (int)Mathf.Lerp(1, 3, (float)(PlayerInfo.Instance.AideInfos[m_aide.Key].Rank + 1) / AideCfg.Inst.AideBoostSpend.Length);
                int next_rank = (int)Mathf.Lerp(1, 3, (float)(PlayerInfo.Instance.AideInfos[m_aide.Key].Rank + 1 + 1) / AideCfg.Inst.AideBoostSpend.Length);
                RootDesc[idx].gameObject.SetActive(true);
                UILabelCurt[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_Boost"), rank.ToString());
                UILabelNext[idx].text = StringHelper.ParseKeyString(Localization.instance.Get("UI_AideBoost_BoostNext"), next_rank.ToString());
                idx++;

                // Rows past idx are hidden, and all max rows are turned off.
                for (int i = idx; i < RootDesc.Length; i++)
                    RootDesc[i].gameObject.SetActive(false);

                foreach (var v in RootDescMax)
                    v.SetActive(false);
            }
        }
    }

    bool m_selected;
    /// <summary>
    /// Setting the same value does nothing, so the description tweens replay only on a real change.
    /// True plays them forward and false plays them in reverse.
    /// </summary>
    public bool Selected
    {
        set
        {
            if (m_selected == value)
                return;
            if (value)
            {
                foreach (var v in TweenShowDesc)
                {
                    v.Play(true);
                    v.Reset();
                }
            }
            else
            {
                foreach (var v in TweenShowDesc)
                {
                    v.Play(false);
                    v.Reset();
                }
            }

            m_selected = value;
        }
        get { return m_selected; }
    }


    /// <summary>
    /// Replays the boost flash tweens; the injection effects call it once each on arrival.
    /// </summary>
    public void ShowFlash()
    {
        foreach (var v in TweenBoost)
        {
            v.Play(true);
            v.Reset();
        }
    }

    /// <summary>
    /// Does nothing while an injection runs. Otherwise it shows the input mask, queues ten effects
    /// for Update and shifts the card 100 units along Vector3.back, a shift that InjectFinish
    /// reverses.
    /// </summary>
    public void SoleInject()
    {
        // A helper with no shard entry at all counts as holding no shards.
        if (m_is_injecting || !PlayerInfo.Instance.AideSoles.ContainsKey(m_aide.Key) || PlayerInfo.Instance.AideSoles[m_aide.Key] == 0)
            return;

        RootInjectMask.SetActive(true);

        m_is_injecting = true;
        m_inject_count = 10;
        RootCard.transform.localPosition += Vector3.back * 100;

        foreach (var v in TweenUpon)
        {
            v.Play(true);
            v.Reset();
        }
    }

    /// <summary>
    /// Undoes SoleInject's offset and tweens and spawns the finish effect. It then re-reads the
    /// player's record before Refresh, so any unlock or rank change made meanwhile shows up, and
    /// tells listeners last, once the card is current.
    /// </summary>
    private void InjectFinish()
    {
        m_is_injecting = false;
        RootCard.transform.localPosition -= Vector3.back * 100;

        foreach (var v in TweenUpon)
        {
            v.Play(false);
            v.Reset();
        }

        Common.CreateObject(PrefabFxInjectFinish, RootCard);

        PlayerInfo.Instance.AideInfos.TryGetValue(Aide.Key, out m_aide_info);
        RootInjectMask.SetActive(false);
        Refresh();

        if (OnInjectFinish != null)
            OnInjectFinish(this);
    }

    void OnInjectFxFinish(UITweener uitw)
    {
        ShowFlash();
    }

}
