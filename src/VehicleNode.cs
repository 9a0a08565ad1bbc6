/*
 * Shows one vehicle as a card on the selection screen and redraws it from the player's saved data.
 * Create subscribes to PlayerInfo's static events, routes button clicks to methods on this object
 * by name, builds the life icons and draws the card once. UpdateInfo rebuilds everything and
 * splits on whether the player owns the vehicle. It runs again on each relevant event and after
 * every dialog the card opens. Update only refreshes the countdown labels each frame. OnDestroy
 * removes the same four subscriptions, so the static events do not keep calling a destroyed card.
 */
using UnityEngine;

public class VehicleNode : MonoBehaviour
{
    public GameObject PrefabSpendConfirm;
    public GameObject PrefabUnlockVehicle;

    public UIButtonMessage UIBtnMsgVehicle;
    public UIButtonMessage[] UIBtnMsgBoost;
    public UIButtonMessage UIBtnMsgBoostFinal;
    public UIButtonMessage UIBtnMsgBoostSkill;
    public UISprite UISpriteName;
    public UISprite[] UISpriteBoost;
    public UISprite[] UISpriteBoostBG;
    public UISprite UISpriteBoostSkill;
    public GameObject[] RootHints;
    public GameObject RootHintAide;
    public UITweener[] TweenBoostIdle;
    public GameObject RootForceUnlock;
    public UILabel UILabelUnlockSpend;
    public GameObject[] RootBoostLevel;
    public UILabel[] UILabelPowerLevel;
    public GameObject PrefabAideList;
    public GameObject PrefabLifeSign;
    public GameObject RootLifes;
    public UILabel UILabelLifeRevTS;
    /// <summary>
    /// One life icon per possible life, sized to the vehicle's maximum when Create runs.
    /// </summary>
    private GameObject[] m_lifes;
    public UISprite UISpriteAideIcon;
    public UISprite UISpriteAideBG;
    public GameObject[] RootStar;
    public UIButtonMessage UIBtnMsgAide;
    public UILabel UILableHeroSay;
    public UITexture UITextureHeroIcon;
    public UITexture UITextureVehicleIcon;
    public GameObject RootStateLock;
    public GameObject RootStateReady;
    public GameObject RootStateToReady;
    public UILabel UILabelLockGP;
    public UILabel UILabelScore;
    public UILabel UILabelScoreAide;
    public GameObject RootActivity;
    public UILabel UILabelActivityPrice;
    public UILabel UILabelActivityRemain;
    public GameObject RootActivityPower;
    public UILabel UILabelActivityPower;
    public GameObject PrefabDlgConfirm;
    public GameObject PrefabDlgConfirmEx;
    public GameObject PrefabDlgSkill;

    public UITweener[] TweenLeakGP;

    private VehicleDB.Vehicle m_proto;

    public VehicleDB.Vehicle ProtoVehicle { get { return m_proto; } }

    // Use this for initialization
    public void Create(VehicleDB.Vehicle v)
    {
        PlayerInfo.OnVehicleLifeUpdate += OnLifeUpdate;
        PlayerInfo.OnVehicleAideChange += OnWorkingAideChange;
        PlayerInfo.OnStuffUpdate += OnStuffUpdate;
        PlayerInfo.OnActivityUpdate += OnActivityUpdate;

        m_proto = v;

        // UIButtonMessage calls the method named in functionName on its target, so these strings
        // must match the method names below exactly.
        UIBtnMsgVehicle.target = this.gameObject;
        UIBtnMsgVehicle.functionName = "OnClickVehicle";

        UIBtnMsgBoostSkill.target = this.gameObject;
        UIBtnMsgBoostSkill.functionName = "OnClickSkill";

        UIBtnMsgAide.target = this.gameObject;
        UIBtnMsgAide.functionName = "OnClickAide";

        foreach (var b in UIBtnMsgBoost)
        {
            b.target = this.gameObject;
            // All boost buttons share one handler, and OnBoost works out which button was pressed
            // by comparing the sender.
            b.functionName = "OnBoost";
        }

        m_lifes = new GameObject[PlayerInfo.Instance.GetVehicleLifeMax(ProtoVehicle.Key)];
        for ( var i = 0; i < m_lifes.Length; ++i )
        {
            m_lifes[i] = Common.CreateObject(PrefabLifeSign, RootLifes);
            // Icons are laid out leftward in steps of 50 units, with index 0 at the right end.
            m_lifes[i].transform.localPosition = new Vector3(-i * 50, 0f, 0f);
        }

        UpdateInfo();
    }

    void OnDestroy()
    {
        PlayerInfo.OnVehicleLifeUpdate -= OnLifeUpdate;
        PlayerInfo.OnVehicleAideChange -= OnWorkingAideChange;
        PlayerInfo.OnStuffUpdate -= OnStuffUpdate;
        PlayerInfo.OnActivityUpdate -= OnActivityUpdate;
    }
    
    // Update is called once per frame
    void Update()
    {
        if (PlayerInfo.Instance.VehicleInfos.ContainsKey(ProtoVehicle.Key))
        {
            var vinf = PlayerInfo.Instance.VehicleInfos[ProtoVehicle.Key];
            var sec_lifetick = PlayerInfo.Instance.GetVehicleRetrieveLifeTime(ProtoVehicle.Key) - vinf.LifeRevCounter;
            // Shown as minutes and zero-padded seconds, so 125 seconds remaining reads "2:05".
            UILabelLifeRevTS.text = (sec_lifetick / 60).ToString() + ":" + string.Format("{0:D2}", sec_lifetick % 60);

            var sec_remain_power = VehicleDB.Instance.GetActivityPowerSec(ProtoVehicle.Key);
            if (sec_remain_power > 0)
            {
                RootActivityPower.SetActive(true);
                UILabelActivityPower.text = (sec_remain_power / 60).ToString() + ":" + string.Format("{0:D2}", sec_remain_power % 60);
            }
            else
            {
                RootActivityPower.SetActive(false);
            }
        }
        else
        {
            var sec_remain = VehicleDB.Instance.GetActivitySec(ProtoVehicle.Key);

            if (sec_remain > 0)
            {
                RootActivity.SetActive(true);
                // During an activity the unlock price is half the normal cost, using integer
                // division, which is the same price OnClickVehicle charges.
                UILabelActivityPrice.text = (ProtoVehicle.ForceUnlockSpend / 2).ToString();
                UILabelActivityRemain.text = (sec_remain / 60).ToString() + ":" + string.Format("{0:D2}", sec_remain % 60);
            }
            else
            {
                RootActivity.SetActive(false);
            }
        }
    }

    public void UpdateInfo()
    {
        // The sprite name itself comes from the localization table, so each language can point at
        // a different image.
        UISpriteName.spriteName = Localization.instance.Get("IMG_BTM_Boost_" + ProtoVehicle.Key);
        UISpriteName.MakePixelPerfect();

        UITextureHeroIcon.mainTexture = (Texture)UnityEngine.Resources.Load("Hero/" + ProtoVehicle.OwnerKey);
        UITextureHeroIcon.MakePixelPerfect();
        
        UILableHeroSay.text = Localization.instance.Get("VehicleSay_" + ProtoVehicle.Key);

        // Both state markers are cleared first. Only the owned branch turns one of them back on,
        // so a vehicle the player does not own shows neither.
        RootStateReady.SetActive(false);
        RootStateToReady.SetActive(false);

        if ( PlayerInfo.Instance.VehicleInfos.ContainsKey( ProtoVehicle.Key ) )
        {
            var vinfo = PlayerInfo.Instance.VehicleInfos[ProtoVehicle.Key];

            RootActivity.SetActive(false);
            RootActivityPower.SetActive(VehicleDB.Instance.GetActivityPowerSec(ProtoVehicle.Key) > 0);
            RootForceUnlock.SetActive(false);

            UILabelScore.gameObject.SetActive(true);
            UILabelScore.text = StringHelper.ParseKeyString(
                Localization.instance.Get("UI_VehicleScore"),
                Mathf.RoundToInt(PlayerInfo.Instance.GetFightScoreVehicle(ProtoVehicle.Key) * WorldDB.FightScoreBias).ToString());

            UILabelScoreAide.gameObject.SetActive(true);
            UILabelScoreAide.text = StringHelper.ParseKeyString(
                Localization.instance.Get("UI_VehicleScore"),
                Mathf.RoundToInt(PlayerInfo.Instance.GetFightScoreAide(vinfo.WorkingAide) * WorldDB.FightScoreBias).ToString());

            UITextureVehicleIcon.mainTexture = (Texture)UnityEngine.Resources.Load("Vehicle/" + ProtoVehicle.Key + "/Icon_" + ProtoVehicle.Key);
            UITextureVehicleIcon.MakePixelPerfect();
            UITextureVehicleIcon.color = Color.white;

            if (PlayerInfo.Instance.CurVehicle == ProtoVehicle.Key)
            {
                RootStateReady.SetActive(true);
            }
            else
            {
                RootStateToReady.SetActive(true);
            }

            // Slots 0 to 2 are the power-up boosts, each with a rank label. Slot 3 is the final
            // boost and is drawn grey until IsFinalActive. UISpriteBoost and Boosts are indexed
            // directly up to 3, while the other arrays are guarded by length checks.
            for (var i = 0; i < 4; ++i )
            {
                if (i < 3)
                {
                    var rank = (int)vinfo.PowerupRanks[i];
                    if (i < RootBoostLevel.Length)
                    {
                        RootBoostLevel[i].SetActive(rank != 0);
                        UILabelPowerLevel[i].text = rank.ToString();
                    }
                }

                UISpriteBoost[i].spriteName = ProtoVehicle.Boosts[i].BType.ToString();
                UISpriteBoost[i].MakePixelPerfect();

                if (UISpriteBoostBG.Length > i)
                {
                    UISpriteBoostBG[i].gameObject.SetActive(true);
                    // The background sprite encodes the boost's rank, so a BoostRanks value of X
                    // selects "QA_X".
                    UISpriteBoostBG[i].spriteName = "QA_" + vinfo.BoostRanks[i].ToString();
                    UISpriteBoostBG[i].MakePixelPerfect();
                }

                if (i < 3 || PlayerInfo.Instance.VehicleInfos[ProtoVehicle.Key].IsFinalActive)
                {
                    UISpriteBoost[i].color = Color.white;
                }
                else
                {
                    UISpriteBoost[i].color = new Color(0.2f, 0.2f, 0.2f);
                }
            }

            UISpriteBoostSkill.spriteName = "Skill_" + ProtoVehicle.Key;
            UISpriteBoostSkill.MakePixelPerfect();

            RootLifes.SetActive(false);

            for (var i = 0; i < m_lifes.Length; ++i )
            {
                var us = m_lifes[i].GetComponentInChildren<UISprite>();
                if (us != null)
                {
                    // Icons below LifeCount are lit. For example, with 3 lives icons 0 to 2 show
                    // "MagicStone_L" and the rest show "MagicStone_D".
                    us.spriteName = vinfo.LifeCount > i ? "MagicStone_L" : "MagicStone_D";
                    us.MakePixelPerfect();
                }
            }

            // The regeneration timer shows only while the vehicle has fewer than 5 lives.
            UILabelLifeRevTS.gameObject.SetActive(vinfo.LifeCount < 5);

            RootStateLock.SetActive(false);
           
            // Both lookups use dictionary indexers, so an owned vehicle's working helper must
            // exist in AideDB and in the player's AideInfos.
            var aide = AideDB.Instance.FindAide(PlayerInfo.Instance.VehicleInfos[ProtoVehicle.Key].WorkingAide);
            var ainfo = PlayerInfo.Instance.AideInfos[aide.Key];
            UISpriteAideIcon.spriteName = aide.TextureKey;
            UISpriteAideIcon.MakePixelPerfect();
            UISpriteAideBG.spriteName = "AideBG_" + ainfo.Rank;
            UISpriteAideBG.MakePixelPerfect();
            for (int i = 0; i < RootStar.Length; ++i)
            {
                // Exactly one star is lit, the one at index Rank minus 1 of the helper's
                // prototype. A rank of 0 lights none. The background uses the player's rank
                // instead.
                RootStar[i].SetActive(i == aide.Rank - 1);
            }

            for ( var i = 0; i < RootHints.Length; ++i)
            {
                RootHints[i].SetActive(VehicleDB.Instance.CanUpgrade(ProtoVehicle.Key, i));
            }

            if ( PlayerInfo.Instance.ClearProgLevel != null)
            {
                var score_aide = PlayerInfo.Instance.GetFightScoreAide(aide.Key);
                // The hint appears when the helper's scaled score falls below a fifth of the
                // cleared level's reference score. For example, a RefScore of 1000 lights it for
                // scaled scores under 200.
                RootHintAide.SetActive( PlayerInfo.Instance.ClearProgLevel.RefScore * 0.2f > score_aide * WorldDB.FightScoreBias);
            }
            else
            {
                RootHintAide.SetActive(false);
            }
        }
        else
        {
            UILabelScore.gameObject.SetActive(false);
            UILabelScoreAide.gameObject.SetActive(false);

            RootForceUnlock.SetActive(true);
            RootActivityPower.SetActive(false);
            UILabelUnlockSpend.text = ProtoVehicle.ForceUnlockSpend.ToString();

            var sec_remain = VehicleDB.Instance.GetActivitySec(ProtoVehicle.Key);
            // During an activity the lock marker is hidden, so the discounted offer panel replaces
            // it.
            if (sec_remain > 0)
            {
                RootActivity.SetActive(true);
                RootStateLock.SetActive(false);
            }
            else
            {
                RootActivity.SetActive(false);
                RootStateLock.SetActive(true);
            }

            UITextureVehicleIcon.mainTexture = (Texture)UnityEngine.Resources.Load("Vehicle/" + ProtoVehicle.Key + "/Icon_" + ProtoVehicle.Key);
            UITextureVehicleIcon.MakePixelPerfect();
            UITextureVehicleIcon.color = Color.white;

            // A vehicle the player does not own shows "Lock" on every boost. That name is what
            // OnBoost and the idle-tween loop below check to ignore the slot.
            for ( int i = 0; i < UISpriteBoost.Length; ++i)
            {
                UISpriteBoost[i].spriteName = "Lock";
                UISpriteBoost[i].MakePixelPerfect();

                if (UISpriteBoostBG.Length > i)
                {
                    UISpriteBoostBG[i].gameObject.SetActive(false);
                }

                if (i < RootBoostLevel.Length)
                {
                    RootBoostLevel[i].SetActive(false);
                }
            }

            UISpriteBoostSkill.spriteName = "Lock";
            UISpriteBoostSkill.MakePixelPerfect();

            RootLifes.SetActive(false);

            UISpriteAideIcon.spriteName = "Unlock";
            UISpriteAideIcon.MakePixelPerfect();
            UISpriteAideBG.spriteName = "AideBG_0";
            UISpriteAideBG.MakePixelPerfect();

            for ( int i = 0; i < RootHints.Length; ++i )
            {
                RootHints[i].SetActive(false);
            }
            RootHintAide.SetActive(false);
        }

        for (int i = 0; i < TweenBoostIdle.Length; ++i )
        {
            var show = false;
            if (PlayerInfo.Instance.VehicleInfos.ContainsKey(ProtoVehicle.Key))
            {
                // The check passes while a slot can still grow: for slots 0 to 2, rank below the
                // last index of PowerSpendXP, and for slot 3, the final boost not yet active. For
                // example, with 6 entries a slot counts as maxed only at rank 5.
                var pass_check = (i < 3)
                    ? (int)PlayerInfo.Instance.VehicleInfos[ProtoVehicle.Key].PowerupRanks[i] < (VehicleCfg.Inst.PowerSpendXP.Length - 1)
                    : !PlayerInfo.Instance.VehicleInfos[ProtoVehicle.Key].IsFinalActive;
                show = !pass_check;
            }

            UITweener tw = TweenBoostIdle[i];
            // The idle pulse plays only on unlocked slots that can still grow, so maxed and locked
            // slots stay still.
            if (UISpriteBoost[i].spriteName == "Lock" || show)
            {
                tw.enabled = false;
            }
            else
            {
                if (i == 3 && VehicleDB.Instance.IsAllBoostFinish(ProtoVehicle.Key))
                {
                    // The tweener at index 3 is expected to be a TweenScale. When every boost is
                    // finished, its pulse range is set to 0.8–1.1.
                    var ts = tw as TweenScale;
                    ts.from = new Vector3(0.8f, 0.8f, 1f);
                    ts.to = new Vector3(1.1f, 1.1f, 1f);
                }
                tw.Play(true);
                tw.Reset();
            }
        }
    }

    void OnLifeUpdate(string key, int count)
    {
        if (ProtoVehicle.Key == key)
        {
            UpdateInfo();
        }
    }

    void OnClickVehicle()
    {
        if (!PlayerInfo.Instance.VehicleInfos.ContainsKey(ProtoVehicle.Key))
        {
            // A mask of 0 means the unlock city's boss stage has not been cleared, so the player
            // is offered a paid unlock instead. Clearing that stage without owning the vehicle
            // sends the player to the world map.
            if (PlayerInfo.Instance.GetLevelClearMask(ProtoVehicle.UnlockCity, "Boss") == 0)
            {
                var msg = string.Empty;
                var sec_activity = VehicleDB.Instance.GetActivitySec(ProtoVehicle.Key);
                if (sec_activity > 0)
                {
                    msg = Localization.instance.Get("UI_Activity_Vehicle_ForceUnlock");
                }
                else
                {
                    msg = StringHelper.ParseKeyString(
                        Localization.instance.Get("UI_ForceUnlockVehicleConfirm"),
                        (WorldDB.Instance.FindCityIndexByKey(ProtoVehicle.UnlockCity) + 1).ToString(),
                        Localization.instance.Get("City_" + ProtoVehicle.UnlockCity));
                }

                var go_dlg = Common.CreateObject(PrefabSpendConfirm, SceneWorld.Instance.CurContent);
                go_dlg.GetComponent<UI_SpendConfirm>()
                      .Create(msg, "CP", VehicleDB.Instance.GetActivitySec(ProtoVehicle.Key) > 0
                                            ? ProtoVehicle.ForceUnlockSpend / 2
                                            : ProtoVehicle.ForceUnlockSpend);
                go_dlg.GetComponent<UI_SpendConfirm>().OnConfirm = OnConfirmForceUnlock;
            }
            else
            {
                PlayerPrefs.SetInt("Turtorial_VehicleClue", 1);
                SceneWorld.Instance.ShowWorld(false);
            }
        }
        else
        {
            // Selecting a vehicle changes which card counts as current, so every card on screen is
            // redrawn to move the Ready marker.
            PlayerInfo.Instance.CurVehicle = ProtoVehicle.Key;
            foreach (var v in SceneWorld.Instance.CurContent.GetComponentsInChildren<VehicleNode>())
            {
                v.UpdateInfo();
            }
        }
    }

    void OnConfirmForceUnlock()
    {
        // The vehicle is activated before redrawing, so UpdateInfo takes the owned branch right
        // away.
        PlayerInfo.Instance.ActiveVehicle(ProtoVehicle.Key);
        UpdateInfo();        
        var go_dlg = Common.CreateObject(PrefabUnlockVehicle, this.gameObject);
        go_dlg.GetComponent<UI_UnlockVehicle>().Create(ProtoVehicle.Key);
    }

    void OnBoost(GameObject obj_btn)
    {
        var idx = 0;
        // The last matching button wins. If nothing matches, idx stays 0.
        for ( var i = 0; i < UIBtnMsgBoost.Length; ++i)
        {
            if (obj_btn == UIBtnMsgBoost[i].gameObject)
            {
                idx = i;
            }
        }

        if ( UISpriteBoost[idx].spriteName == "Lock" )
        {
            return;
        }

        if (idx < 3)
        {
            // Slots 0 to 2 open the grow dialog for that slot, and slot 3 opens the
            // final-activation dialog. Both redraw this card through OnVehicleGrowUp when they
            // report growth.
            var go_dlg = Common.CreateObject(PrefabDlgConfirm, this.gameObject);
            go_dlg.GetComponent<VehicleGrowConfirm>().Create(ProtoVehicle, idx);
            go_dlg.GetComponent<VehicleGrowConfirm>().OnGrowUp += OnVehicleGrowUp;            
        }
        else
        {
            var go_dlg = Common.CreateObject(PrefabDlgConfirmEx, this.gameObject);
            go_dlg.GetComponent<VehicleActFinalConfirm>().Create(ProtoVehicle);
            go_dlg.GetComponent<VehicleActFinalConfirm>().OnGrowUp += OnVehicleGrowUp;	
        }
    }

    void OnClickSkill()
    {
        // the vehicle need to be unlock first...
        if (!PlayerInfo.Instance.VehicleInfos.ContainsKey(ProtoVehicle.Key))
            return;

        var go_dlg = Common.CreateObject(PrefabDlgSkill, this.gameObject);
        go_dlg.GetComponent<VehicleSkillConfirm>().Create(ProtoVehicle);
    }

    void OnClickAide()
    {
        var go_list = Common.CreateObject(PrefabAideList, SceneWorld.Instance.CurContent);
        go_list.GetComponent<DialogAideList>().Create(ProtoVehicle.Key);
    }

    void OnWorkingAideChange(string vk, string ak)
    {
        if ( vk == ProtoVehicle.Key )
        {
            UpdateInfo();
        }
    }

    void OnVehicleGrowUp()
    {
        UpdateInfo();
    }

    void OnStuffUpdate(string k)
    {
        // Any change to materials redraws the card whatever the key, because the upgrade hints
        // depend on what the player holds.
        UpdateInfo();
    }

    void OnActivityUpdate(string k)
    {
        // This is a substring match, so any activity key that contains this vehicle's key triggers
        // a redraw.
        if (k.Contains(ProtoVehicle.Key))
        {
            UpdateInfo();
        }
    }

    UISprite FindLevelSprite( int idx_boost )
    {
        // Returns the first child sprite named "Level" under the given boost button, or null if
        // there is none.
        foreach ( var sp in UIBtnMsgBoost[idx_boost].gameObject.GetComponentsInChildren<UISprite>() )
        {
            if ( sp.name == "Level" )
            {
                return sp;
            }
        }
        return null;
    }
}
