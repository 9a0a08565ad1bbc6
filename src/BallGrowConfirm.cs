/*
 * Grows a partner's ball in two ways. Power-up feeds owned ball stuff into a fractional power
 * value that is capped by the current rank, and boost spends boost stuff to raise the rank by one.
 * Create wires the buttons and builds one hidden flying icon per power slot, then UpdateState
 * redraws everything from PlayerInfo. After a power-up the filled slots fly to RootBoostFX, and
 * when a flight ends Update counts the level up from the old power to the new one before
 * redrawing. A boost flies one icon while input is masked, then shows effects and a
 * DialogConfirmBoost comparing the old and new rank.
 */
using System.Collections.Generic;
using UnityEngine;

public class BallGrowConfirm : DialogBase
{
    /// <summary>
    /// Raised after a successful power-up or boost, once PlayerInfo has been changed.
    /// </summary>
    public delegate void DgtGrowUp();
    public DgtGrowUp OnGrowUp;

    private PartnerDB.Partner Partner;

    public GameObject RootPower;
    public GameObject RootBoost;

    public GameObject PrefabBoostConfirm;
    public GameObject PrefabBoostFX;
    public GameObject PrefabPowerupFX;
    public GameObject RootBoostFX;
    public GameObject PrefabStuffDesc;

    public UITexture UITextureHero;
    public UILabel UILabelHeroName;
    public UILabel UILabelBallName;

    public UILabel UILabelAsk;

    public UISprite UISpriteBallBG;
    public UISprite UISpriteBallIcon;

    public GameObject SpendPowerRoot;
    public UI_StuffUnit[] UIStuffPower;

    public GameObject PrefabFlyStuff;
    public GameObject PrefabFlyStuffEx;

    public GameObject SpendBoostRoot;
    public UILabel UILabelBoostSpend;
    public UI_StuffUnit UIStuffBoost;

    public UIButtonMessage UIBtnMsgYes;
    public UIButtonMessage UIBtnMsgClose;
    public UIButtonMessage UIBtnMsgBoost;
    public UIButtonMessage UIBtnMsgPower;
    public UIButtonMessage[] UIBtnMsgStuff;
    public UITweener[] TweenCanBoost;
    public UITweener[] TweenCanPower;

    public GameObject DescRoot;
    public GameObject DescRootFinal;
    public UILabel UILabelLevel;
    public UILabel UILabelCurt;
    public UILabel UILabelNext;
    public UILabel UILabelFinal;
    public UILabel UILabelTitle;
    public UISlider UISliderPowerProg;

    public AudioClip AudioClipLevelup;

    /// <summary>
    /// Single flying icon reused by every boost animation; created hidden in Create.
    /// </summary>
    private GameObject m_stuff_ex_fly;

    /// <summary>
    /// True while Update is counting m_counter_power up toward m_curt_power; the two are equal when
    /// no animation runs, which UpdateState checks before setting the slider.
    /// </summary>
    private bool m_is_showing = false;
    private float m_curt_power;
    private float m_counter_power;
    /// <summary>
    /// One flying icon per UIStuffPower slot, matched by index.
    /// </summary>
    private List<GameObject> m_stuff_fly = new List<GameObject>();

    public void Create(PartnerDB.Partner partner)
    {
        // UpdateState runs before the flying icons exist; it reads only the slot units, not
        // m_stuff_fly.
        Enter(0);
        Partner = partner;
        UpdateState();

        UIBtnMsgPower.target = gameObject;
        UIBtnMsgPower.functionName = "OnClickPower";
        UIBtnMsgBoost.target = gameObject;
        UIBtnMsgBoost.functionName = "OnClickBoost";
        UIBtnMsgClose.target = gameObject;
        UIBtnMsgClose.functionName = "OnClickClose";
        UIBtnMsgYes.target = gameObject;
        // The Yes button only closes the dialog; UpdateState shows it when neither the power-up
        // nor the boost panel is active.
        UIBtnMsgYes.functionName = "OnClickClose";
        for (int i = 0; i < UIBtnMsgStuff.Length; ++i)
        {
            UIBtnMsgStuff[i].target = gameObject;
            UIBtnMsgStuff[i].functionName = "OnClickStuff";
        }

        m_stuff_ex_fly = Common.CreateObject(PrefabFlyStuffEx, gameObject);
        m_stuff_ex_fly.SetActive(false);

        // m_stuff_fly gets exactly one entry per UIStuffPower slot, because PowerupShow indexes
        // both with the same i.
        for (int i = 0; i < UIStuffPower.Length; ++i)
        {
            GameObject obj = Common.CreateObject(PrefabFlyStuff, gameObject);
            obj.SetActive(false);
            m_stuff_fly.Add(obj);
        }
    }

    private void PowerupShow(float prev_power, float curt_power)
    {
        m_curt_power = curt_power;
        m_counter_power = prev_power;

        // Only slots that RefreshSlots filled (not Disable) are animated, and each one is then
        // disabled so it is not shown again before the next refresh.
        for (int i = 0; i < UIStuffPower.Length; ++i)
        {
            GameObject obj = m_stuff_fly[i];
            if (UIStuffPower[i].Disable == true)
                continue;
            obj.SetActive(true);
            // The slot's world position is converted into this dialog's local space so the flying
            // icon starts on top of the slot.
            obj.transform.localPosition = transform.InverseTransformPoint(UIStuffPower[i].transform.position);

            obj.GetComponentInChildren<UISprite>().spriteName = UIStuffPower[i].Key;
            obj.GetComponentInChildren<UISprite>().MakePixelPerfect();

            UITweener[] tws = obj.GetComponentsInChildren<UITweener>();
            foreach (UITweener tw in tws)
            {
                if (tw is TweenPosition)
                {
                    TweenPosition tp = tw as TweenPosition;
                    // Both ends are pulled 10 units along -z so the icon draws in front of the
                    // dialog.
                    tp.from = obj.transform.localPosition + Vector3.back * 10;
                    tp.to = transform.InverseTransformPoint(RootBoostFX.transform.position) + Vector3.back * 10;
                    // Each position tween ends in OnStuffFlyFinish, which starts the counter
                    // animation.
                    tp.onFinished = OnStuffFlyFinish;
                }
                tw.Play(true);
                tw.Reset();
            }
            UIStuffPower[i].Disable = true;
        }
    }

    private void OnStuffFlyFinish(UITweener tw)
    {
        // Starts the level counter in Update and refills the slots from the reduced stuff counts,
        // then hides all flying icons together.
        m_is_showing = true;
        RefreshSlots();

        if (PrefabPowerupFX != null)
            Common.CreateObject(PrefabPowerupFX, RootBoostFX);
        if (AudioClipLevelup != null)
            AudioManager.Instance.Play(AudioClipLevelup, false, false, 1.0f);

        foreach (GameObject obj in m_stuff_fly)
        {
            obj.gameObject.SetActive(false);
        }
    }

    private void BoostupShow()
    {
        m_stuff_ex_fly.SetActive(true);
        m_stuff_ex_fly.transform.localPosition = transform.InverseTransformPoint(UIStuffBoost.transform.position);

        // Boost has already raised the rank, so rank - 1 names the boost stuff that was just
        // spent.
        m_stuff_ex_fly.GetComponentInChildren<UISprite>().spriteName = PartnerDB.BoostStuffStr + "_" + (GetBallRank() - 1);
        m_stuff_ex_fly.GetComponentInChildren<UISprite>().MakePixelPerfect();

        UITweener[] tws = m_stuff_ex_fly.GetComponentsInChildren<UITweener>();
        foreach (UITweener tw in tws)
        {
            if (tw is TweenPosition)
            {
                TweenPosition tp = tw as TweenPosition;
                tp.from = m_stuff_ex_fly.transform.localPosition + Vector3.back * 10;
                tp.to = transform.InverseTransformPoint(RootBoostFX.transform.position) + Vector3.back * 10;
                tp.onFinished = OnStuffFlyExFinish;
            }
            tw.Play(true);
            tw.Reset();
        }
        UIStuffBoost.Disable = true;

        // Input stays masked until OnStuffFlyExFinish releases it.
        Common.Instance.EnableMask();
    }
    private void OnStuffFlyExFinish(UITweener tw)
    {
        // Redraws from the new rank; the boost effect spawned below then takes the new rank's ball
        // background.
        UpdateState();

        Common.Instance.DisableMask();

        if (PrefabBoostFX != null)
        {
            GameObject obj = Common.CreateObject(PrefabBoostFX, RootBoostFX);
            foreach (UISprite sprite in obj.GetComponentsInChildren<UISprite>())
            {

                if (Partner.BMode == Ball.BallMode.Item)
                {
                    sprite.spriteName = "ball_red_rank" + PlayerInfo.Instance.ItemBallRanks[(int)Partner.ItemBall];
                }
                else if (Partner.BMode == Ball.BallMode.Effect)
                {
                    sprite.spriteName = "ball_blue_rank" + PlayerInfo.Instance.EffectBallRanks[(int)Partner.EffectBall];
                }
                sprite.MakePixelPerfect();
            }
        }
        OnBoostFxFinish();


        if (AudioClipLevelup != null)
            AudioManager.Instance.Play(AudioClipLevelup, false, false, 1.0f);

        m_stuff_ex_fly.SetActive(false);
    }
    private void OnBoostFxFinish()
    {
        // Runs after the rank has gone up, so rank - 2 indexes the old rank's power cap and rank -
        // 1 the new one. E.g. a boost from rank 2 to 3 compares BallBoostToPower[1] with
        // BallBoostToPower[2], and the second lines show 1 and 2.
        GameObject obj = Common.CreateObject(PrefabBoostConfirm, SceneWorld.Instance.CurContent);
        DialogConfirmBoost dlg = obj.GetComponent<DialogConfirmBoost>();

        string[] prev = new string[2];
        string[] next = new string[2];

        prev[0] = StringHelper.ParseKeyString(Localization.instance.Get("UI_BallBoost_Desc_Prev_1"), PartnerCfg.Inst.BallBoostToPower[GetBallRank() - 2].ToString());
        next[0] = StringHelper.ParseKeyString(Localization.instance.Get("UI_BallBoost_Desc_Next_1"), PartnerCfg.Inst.BallBoostToPower[GetBallRank() - 1].ToString());
        prev[1] = StringHelper.ParseKeyString(Localization.instance.Get("UI_BallBoost_Desc_Prev_2"), (GetBallRank() - 2).ToString());
        next[1] = StringHelper.ParseKeyString(Localization.instance.Get("UI_BallBoost_Desc_Next_2"), (GetBallRank() - 1).ToString());

        string title = StringHelper.ParseKeyString(Localization.instance.Get("UI_BallBoost_Title"), Localization.instance.Get("UI_Title_GEN_" + GetBallRank()));

        dlg.Create(title, prev, next, 2.0f);
    }

    public override void Update()
    {
        base.Update();

        if (m_is_showing == true)
        {
            // Counts two power units per second; e.g. going from 2.5 to 4.0 takes 0.75 s.
            m_counter_power += Time.deltaTime * 2.0f;

            // The slider shows only the fractional part, so it wraps back to empty at each whole
            // level.
            UISliderPowerProg.sliderValue = m_counter_power - (int)m_counter_power;

            int rank = PlayerInfo.Instance.GetBallRank(Partner.BallKey);
            UILabelLevel.text = "Lv." + Mathf.FloorToInt(m_counter_power).ToString() + "/" + PartnerCfg.Inst.BallBoostToPower[rank - 1].ToString();

            // On reaching the target the counter snaps to it, making the two values equal again so
            // UpdateState sets the slider from the stored power.
            if (m_counter_power >= m_curt_power)
            {
                m_is_showing = false;

                m_counter_power = m_curt_power;

                UpdateState();
            }
        }
    }

    private int GetBallRank()
    {
        // Returns 0 when the ball is in neither Item nor Effect mode.
        if (Partner.BMode == Ball.BallMode.Item)
        {
            return PlayerInfo.Instance.ItemBallRanks[(int)Partner.ItemBall];
        }
        else if (Partner.BMode == Ball.BallMode.Effect)
        {
            return PlayerInfo.Instance.EffectBallRanks[(int)Partner.EffectBall];
        }
        return 0;

    }

    private void UpdateState()
    {
        // Rank and power come from the Item or Effect arrays indexed by the ball enum; rank is
        // 1-based, so the config tables are indexed with rank - 1.
        UILabelAsk.text = Partner.GrowBallDialog;

        int rank = 0;
        float power = 0;
        if (Partner.BMode == Ball.BallMode.Item)
        {
            rank = PlayerInfo.Instance.ItemBallRanks[(int)Partner.ItemBall];
            power = PlayerInfo.Instance.ItemBallPowers[(int)Partner.ItemBall];

            UISpriteBallBG.spriteName = "ball_red_rank" + rank;
            UISpriteBallBG.MakePixelPerfect();
            UISpriteBallIcon.spriteName = Partner.ItemBall.ToString();
            UISpriteBallIcon.MakePixelPerfect();

            UITextureHero.mainTexture = (Texture)Resources.Load("Hero/" + Partner.Key);
            UITextureHero.MakePixelPerfect();

            UILabelTitle.text = Localization.instance.Get("UI_Title_GEN_" + rank);

            // Skipped while the Update counter runs, so the animated slider is not overwritten.
            if (m_curt_power == m_counter_power)
            {
                UISliderPowerProg.sliderValue = power - (int)power;
            }

            UILabelLevel.text = "Lv." + Mathf.FloorToInt(power).ToString() + "/" + PartnerCfg.Inst.BallBoostToPower[rank - 1].ToString();
        }
        else if (Partner.BMode == Ball.BallMode.Effect)
        {
            rank = PlayerInfo.Instance.EffectBallRanks[(int)Partner.EffectBall];
            power = PlayerInfo.Instance.EffectBallPowers[(int)Partner.EffectBall];

            UISpriteBallBG.spriteName = "ball_blue_rank" + rank;
            UISpriteBallBG.MakePixelPerfect();
            UISpriteBallIcon.spriteName = Partner.EffectBall.ToString();
            UISpriteBallIcon.MakePixelPerfect();

            UITextureHero.mainTexture = (Texture)Resources.Load("Hero/" + Partner.Key);
            UITextureHero.MakePixelPerfect();

            UILabelTitle.text = Localization.instance.Get("UI_Title_ADV_" + rank);

            if (m_curt_power == m_counter_power)
            {
                UISliderPowerProg.sliderValue = power - (int)power;
            }
            UILabelLevel.text = "Lv." + Mathf.FloorToInt(power).ToString() + "/" + PartnerCfg.Inst.BallBoostToPower[rank - 1].ToString();
        }

        // Power below the rank's cap shows the power-up panel. At the cap, the boost panel appears
        // only if BallBoostSpend lists a further rank; e.g. with 5 entries, rank 5 at its cap
        // shows neither panel, leaving only the Yes button.
        RootPower.SetActive(power < PartnerCfg.Inst.BallBoostToPower[rank - 1]);
        RootBoost.SetActive(power >= PartnerCfg.Inst.BallBoostToPower[rank - 1]
            && rank < PartnerCfg.Inst.BallBoostSpend.Length);

        UIBtnMsgYes.gameObject.SetActive(!RootPower.activeSelf && !RootBoost.activeSelf);

        UILabelHeroName.text = Partner.Name + " " + Localization.instance.Get("Camp_" + Partner.Camp);
        UILabelBallName.text = Partner.BallName;

        // While boosting is locked, the description, the spend panels and all action buttons are
        // hidden, including the Yes button enabled just above.
        if (PlayerInfo.Instance.IsBoostHeroUnlock == false)
        {
            DescRoot.SetActive(false);
            DescRootFinal.SetActive(false);
            SpendPowerRoot.SetActive(false);
            SpendBoostRoot.SetActive(false);
            UIBtnMsgYes.gameObject.SetActive(false);
            UIBtnMsgBoost.gameObject.SetActive(false);
            UIBtnMsgPower.gameObject.SetActive(false);
        }
        else
        {
            // Power is compared with the number of levels in BallPowerSpend. Below it, the current
            // and next level effects are shown; otherwise the final effect is shown with the full
            // marker.
            if (power < PartnerCfg.Inst.BallPowerSpend.Length)
            {
                DescRoot.SetActive(true);
                DescRootFinal.SetActive(false);
                UISliderPowerProg.gameObject.SetActive(true);

                if (Partner.BMode == Ball.BallMode.Item)
                {
                    UILabelCurt.text = StringHelper.ParseKeyString(Localization.instance.Get("Ball_PowerDesc_" + Partner.BallKey), ((int)PartnerDB.GetBallItemPowerResult(Partner.BallKey, (int)power)).ToString());
                    UILabelNext.text = ((int)PartnerDB.GetBallItemPowerResult(Partner.BallKey, (int)power + 1)).ToString();
                }
                else
                {
                    UILabelCurt.text = StringHelper.ParseKeyString(Localization.instance.Get("Ball_PowerDesc_" + Partner.BallKey), ((int)PartnerDB.GetBallEffectPowerResult(Partner.BallKey, (int)power)).ToString());
                    UILabelNext.text = ((int)PartnerDB.GetBallEffectPowerResult(Partner.BallKey, (int)power + 1)).ToString();
                }

                UIBtnMsgPower.gameObject.SetActive(true);
                SpendPowerRoot.SetActive(true);
                RefreshSlots();
            }
            else
            {
                DescRoot.SetActive(false);
                DescRootFinal.SetActive(true);
                UISliderPowerProg.gameObject.SetActive(false);

                UILabelFinal.text = StringHelper.ParseKeyString(Localization.instance.Get("Ball_PowerDesc_" + Partner.BallKey), PartnerDB.GetPowerBias(Partner.BallKey, (int)power).ToString())
                    + Localization.instance.Get("UI_Full");
                SpendPowerRoot.SetActive(false);
                UIBtnMsgPower.gameObject.SetActive(false);
            }

            if (rank < PartnerCfg.Inst.BallBoostSpend.Length)
            {
                SpendBoostRoot.SetActive(true);
                // Shows the owned boost stuff of this rank against the amount one boost costs.
                UILabelBoostSpend.text = PlayerInfo.Instance.GetStuffCount(PartnerDB.BoostStuffStr, rank).ToString() + "/" + PartnerCfg.Inst.BallBoostSpend[rank - 1].ToString();
                UIStuffBoost.gameObject.SetActive(true);
                UIStuffBoost.Disable = false;
                UIStuffBoost.Create(PartnerDB.BoostStuffStr, rank, 0);
                UIBtnMsgBoost.gameObject.SetActive(true);
            }
            else
            {
                SpendBoostRoot.SetActive(false);
                UIBtnMsgBoost.gameObject.SetActive(false);
            }

            // Action buttons pulse while the action is possible. Otherwise the tween is stopped
            // and a scale tween's object is reset to unit scale, so it does not stay mid-pulse.
            foreach (UITweener tw in TweenCanBoost)
            {
                if (CanBoost())
                {
                    tw.Play(true);
                    tw.Reset();
                }
                else
                {
                    tw.enabled = false;
                    TweenScale ts = tw as TweenScale;
                    if (ts != null)
                    {
                        ts.gameObject.transform.localScale = Vector3.one;
                    }

                }
            }
            foreach (UITweener tw in TweenCanPower)
            {

                if (CanPowerup())
                {
                    tw.Play(true);
                    tw.Reset();
                }
                else
                {
                    tw.enabled = false;
                    TweenScale ts = tw as TweenScale;
                    if (ts != null)
                    {
                        ts.gameObject.transform.localScale = Vector3.one;
                    }
                }
            }
        }
    }

    private void RefreshSlots()
    {
        int rank = PlayerInfo.Instance.GetBallRank(Partner.BallKey);
        float power = PlayerInfo.Instance.GetBallPower(Partner.BallKey);

        // target_pow is the stuff XP still needed to reach the rank's cap: the unfinished part of
        // the current level plus every whole level up to the cap. E.g. power 2.25,
        // BallPowerSpend[2] = 100, BallPowerSpend[3] = 120, cap 4: 0.75 * 100 + 120 = 195.
        float target_pow = ((int)power >= PartnerCfg.Inst.BallPowerSpend.Length) ? 0 : (((Mathf.Ceil(power) - power) * PartnerCfg.Inst.BallPowerSpend[(int)power]));
        for (int i = Mathf.CeilToInt(power); i < PartnerCfg.Inst.BallBoostToPower[rank - 1]; ++i)
        {
            target_pow += PartnerCfg.Inst.BallPowerSpend[i];
        }

        int curt_pow = 0;
        int slot_idx = 0;

        // Fills one slot per owned item, from the lowest stuff rank up, and stops when the slots
        // run out or the XP covers target_pow. Powerup consumes items in the same order with the
        // same slot limit.
        for (int i = 0; i < PartnerCfg.Inst.BallPowerStuffXP.Length; ++i)
        {
            int count = PlayerInfo.Instance.GetStuffCount(Partner.BallKey, i);
            for (int j = 0; j < count; ++j)
            {
                UIStuffPower[slot_idx].Disable = false;
                UIStuffPower[slot_idx].Create(Partner.BallKey, i, 0);
                slot_idx++;

                curt_pow += PartnerCfg.Inst.BallPowerStuffXP[i];

                if (slot_idx >= UIStuffPower.Length)
                    break;
                if (curt_pow >= target_pow)
                    break;
            }

            if (slot_idx >= UIStuffPower.Length)
                break;
            if (curt_pow >= target_pow)
                break;
        }

        // The remaining slots are shown empty and disabled, so PowerupShow skips them.
        for (int i = slot_idx; i < UIStuffPower.Length; ++i)
        {
            UIStuffPower[slot_idx].Disable = true;
            UIStuffPower[slot_idx].Create(Partner.BallKey, 0, 0);
            slot_idx++;
        }
    }

    private bool CanPowerup()
    {
        return IsPowerupEnough();
    }

    private bool IsPowerupEnough()
    {
        // False once power has reached the end of BallPowerSpend, or when GetStuffCountByRank,
        // given the XP table's length, returns zero.
        float power = PlayerInfo.Instance.GetBallPower(Partner.BallKey);
        if (power >= PartnerCfg.Inst.BallPowerSpend.Length)
            return false;

        int count = PlayerInfo.Instance.GetStuffCountByRank(Partner.BallKey, PartnerCfg.Inst.BallPowerStuffXP.Length);
        if (count == 0)
        {
            return false;
        }

        return true;
    }

    private bool Powerup()
    {
        if (CanPowerup() == false)
            return false;

        // AutoSave is paused so the stuff and power changes below are saved together by the
        // CacheSave at the end.
        bool prev_auto = PlayerInfo.Instance.AutoSave;
        PlayerInfo.Instance.AutoSave = false;

        int rank = 0;
        float power = 0;

        if (Partner.BMode == Ball.BallMode.Item)
        {
            rank = PlayerInfo.Instance.ItemBallRanks[(int)Partner.ItemBall];
            power = PlayerInfo.Instance.ItemBallPowers[(int)Partner.ItemBall];
        }
        else if (Partner.BMode == Ball.BallMode.Effect)
        {
            rank = PlayerInfo.Instance.EffectBallRanks[(int)Partner.EffectBall];
            power = PlayerInfo.Instance.EffectBallPowers[(int)Partner.EffectBall];
        }

        // Same XP-to-cap total as RefreshSlots, but truncated to an int.
        int target_pow = (int)((Mathf.Ceil(power) - power) * PartnerCfg.Inst.BallPowerSpend[(int)power]);
        for (int i = Mathf.CeilToInt(power); i < PartnerCfg.Inst.BallBoostToPower[rank - 1]; ++i)
        {
            target_pow += PartnerCfg.Inst.BallPowerSpend[i];
        }

        int curt_pow = 0;
        int count = UIStuffPower.Length;
        // Items are consumed in the order RefreshSlots displayed them, so the slots that fly are
        // the ones spent.
        for (int i = 0; i < PartnerCfg.Inst.BallPowerStuffXP.Length; ++i)
        {
            int num = PlayerInfo.Instance.GetStuffCount(Partner.BallKey, i);
            for (int j = 0; j < num; ++j)
            {
                curt_pow += PartnerCfg.Inst.BallPowerStuffXP[i];
                PlayerInfo.Instance.ModifyStuffCount(Partner.BallKey, i, -1);

                count--;
                if (count <= 0)
                    break;
                if (curt_pow >= target_pow)
                    break;
            }

            if (count <= 0)
                break;
            if (curt_pow >= target_pow)
                break;
        }

        // Converts XP into power level by level: diff is the XP that finishes the current level,
        // and leftover XP below diff becomes a fraction of that level. E.g. power 2.25, 150 XP,
        // spend 100 then 120: 75 finishes level 2 (power 3, 75 XP left), then 75 / 120 gives
        // 3.625.
        float origin = power;
        for (int i = (int)power; i < PartnerCfg.Inst.BallPowerSpend.Length; ++i)
        {
            int diff = Mathf.FloorToInt((1 - (power - (int)power)) * PartnerCfg.Inst.BallPowerSpend[i]);
            if (curt_pow < diff)
            {
                power = power + (float)curt_pow / (float)PartnerCfg.Inst.BallPowerSpend[(int)power];
                break;
            }
            else
            {
                power = Mathf.Floor(power + 1.0f);
                curt_pow -= diff;
            }
        }
        // Power never exceeds the rank's cap; XP beyond the cap is not kept.
        power = Mathf.Min(PartnerCfg.Inst.BallBoostToPower[rank - 1], power);

        if (Partner.BMode == Ball.BallMode.Item)
        {
            PlayerInfo.Instance.SetItemBallPower(Partner.ItemBall, power);
        }
        else if (Partner.BMode == Ball.BallMode.Effect)
        {
            PlayerInfo.Instance.SetEffectBallPower(Partner.EffectBall, power);
        }

        // origin and the new power drive the counter animation in Update.
        PowerupShow(origin, power);

        PlayerInfo.Instance.AutoSave = prev_auto;
        PlayerInfo.Instance.CacheSave();

        if (OnGrowUp != null)
            OnGrowUp();
        return true;
    }

    private bool CanBoost()
    {
        return IsBoostStuffEnough();
    }

    private bool IsBoostStuffEnough()
    {
        // Only the boost stuff count at the current rank is compared with that rank's boost cost.
        int rank = PlayerInfo.Instance.GetBallRank(Partner.BallKey);
        if (PlayerInfo.Instance.GetStuffCount(PartnerDB.BoostStuffStr, rank) < PartnerCfg.Inst.BallBoostSpend[rank - 1])
        {
            return false;
        }

        return true;
    }

    private bool Boost()
    {
        if (CanBoost() == false)
            return false;

        // The old rank is kept because the cost is looked up and deducted at the rank before the
        // increase.
        int rank = 0;
        if (Partner.BMode == Ball.BallMode.Item)
        {
            rank = PlayerInfo.Instance.ItemBallRanks[(int)Partner.ItemBall];
            PlayerInfo.Instance.SetItemBallRank(Partner.ItemBall, PlayerInfo.Instance.ItemBallRanks[(int)Partner.ItemBall] + 1);
        }
        else if (Partner.BMode == Ball.BallMode.Effect)
        {
            rank = PlayerInfo.Instance.EffectBallRanks[(int)Partner.EffectBall];
            PlayerInfo.Instance.SetEffectBallRank(Partner.EffectBall, PlayerInfo.Instance.EffectBallRanks[(int)Partner.EffectBall] + 1);
        }

        PlayerInfo.Instance.ModifyStuffCount(PartnerDB.BoostStuffStr, rank, -PartnerCfg.Inst.BallBoostSpend[rank - 1]);

        // BoostupShow reads the rank that has already been increased.
        BoostupShow();

        if (OnGrowUp != null)
            OnGrowUp();

        return true;
    }

    private void OnClickBoost()
    {
        if (CanBoost())
        {
            Boost();
        }
        else if (!IsBoostStuffEnough())
        {
            // When a boost isn't possible, a message and the collect description for this rank's
            // boost stuff are shown instead.
            Common.Instance.MsgBox(Localization.instance.Get("UI_LeakStuffMB"), 2.0f);

            int rank = PlayerInfo.Instance.GetBallRank(Partner.BallKey);
            GameObject obj = Common.CreateObject(PrefabStuffDesc, gameObject);
            obj.GetComponent<UI_StuffDesc>().CreateForCollect(PartnerDB.BoostStuffStr, rank);
        }
    }

    private void OnClickPower()
    {
        if (CanPowerup())
        {
            Powerup();
        }
        else if (!IsPowerupEnough())
        {
            Common.Instance.MsgBox(Localization.instance.Get("UI_LeakStuffBall"), 2.0f);

            GameObject obj = Common.CreateObject(PrefabStuffDesc, gameObject);
            // The collect hint uses the level found for this ball's stuff, with its
            // LootBallStuffQA rounded down as the stuff rank.
            WorldDB.LevelInfo info = WorldDB.Instance.FindUnlockLevelByStuff(Partner.BallKey);
            obj.GetComponent<UI_StuffDesc>().CreateForCollect(Partner.BallKey, Mathf.FloorToInt(info.LootBallStuffQA));
        }
    }

    private void OnClickBuy()
    {
        // Closes this dialog before opening the store with "CP".
        Leave();
        SceneWorld.Instance.ShowStore("CP");
    }

    private void OnClickClose()
    {
        Leave();
    }

    private void OnClickStuff(GameObject btn)
    {
        // Receives the clicked button from UIButtonMessage. A button without a UI_StuffUnit falls
        // back to the level found for this ball's stuff, with its LootBallStuffQA rounded up.
        UI_StuffUnit stuff_unit = btn.GetComponent<UI_StuffUnit>();

        GameObject obj = Common.CreateObject(PrefabStuffDesc, gameObject);
        if (stuff_unit != null)
        {
            obj.GetComponent<UI_StuffDesc>().CreateForCollect(stuff_unit.Key, stuff_unit.Rank);
        }
        else
        {
            WorldDB.LevelInfo info = WorldDB.Instance.FindUnlockLevelByStuff(Partner.BallKey);
            obj.GetComponent<UI_StuffDesc>().CreateForCollect(Partner.BallKey, Mathf.CeilToInt(info.LootBallStuffQA));
        }
    }
}
