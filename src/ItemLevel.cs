/*
 * Draws one level marker on the world map and opens that level's fight when the marker is tapped.
 * Create must run first: it stores Info, fills in star sprites from the level's clear mask and
 * picks a state. The CurState setter reads Info and turns the state into the icon, hint, star and
 * tween visuals. When the level is the player's current progress level, Create reports it through
 * both the per-instance and the static callback. A tap checks that the previous level is cleared,
 * then records the level and shows the fight-ready screen.
 */
using UnityEngine;
using System.Collections.Generic;


public class ItemLevel : MonoBehaviour
{

    public delegate void DgtLevelActive(ItemLevel il);

    public DgtLevelActive OnLevelActive;
    public static DgtLevelActive OnStaticLevelActive;

    public WorldDB.LevelInfo Info;
    public GameObject PrefabDlgConfirm;

    public UISprite UISpriteIcon;
    public UISprite UISpriteActive;
    public UISprite[] UISpriteStars;

    public GameObject RootHint;
    public UISprite UISpriteIconHint;
    public UITweener[] TweenReady;
    public UITweener[] TweenFlicker0;
    public UITweener[] TweenFlicker1;
    public UITweener[] TweenFlicker2;

    /// <summary>
    /// Active is the player's current progress level, Pass is a cleared level and Lock has no clear
    /// bits.
    /// </summary>
    public enum State { Active, Pass, Lock }
    private State m_cur_state = State.Lock;
    public State CurState
    {
        get { return m_cur_state; }
        // Setting the state rebuilds every visual from Info, so Info must already be assigned.
        set
        {
            m_cur_state = value;

            // Stars are hidden first so that only the Pass branch shows them again.
            foreach (UISprite ispr in UISpriteStars) ispr.gameObject.SetActive(false);

            string hero_key = string.Empty;
            // Looks for a hero that this exact city and level unlock and that the player has not
            // unlocked yet. If one is found, its partner key names the icon sprite, for example
            // "<key>_s".
            foreach (KeyValuePair<string, LocalDataProvoider.HeroUnlockInfo> kvp in LocalDataProvoider.HeroUnlockInfos) {
                if (kvp.Value.City == Info.Parent.Key && kvp.Value.Level == Info.Key && !PlayerInfo.Instance.UnlockHeroInfos.ContainsKey(kvp.Key)) {
                    hero_key = PartnerDB.Instance.FindPartnerByBall(kvp.Key).Key;
                    break;
                }
            }

            if (m_cur_state == State.Active) {
                switch (Info.Mode) {
                    case WorldDB.LevelMode.Boss:
                        UISpriteIcon.spriteName = UISpriteIconHint.spriteName = "Boss";
                        break;

                    case WorldDB.LevelMode.Rescue:
                        UISpriteIcon.spriteName = UISpriteIconHint.spriteName = "UnFlag_Rescue";
                        break;

                    default:
                        if (hero_key == string.Empty) {
                            UISpriteIcon.spriteName = UISpriteIconHint.spriteName = "UnFlag";
                        }
                        else {
                            UISpriteIcon.spriteName = UISpriteIconHint.spriteName = hero_key + "_s";
                        }
                        break;
                }

                // The plain active marker is shown only when no hero portrait replaces the flag.
                if (hero_key == string.Empty) {
                    UISpriteActive.gameObject.SetActive(true);
                }
                else {
                    UISpriteActive.gameObject.SetActive(false);
                }

                foreach (UITweener tw in TweenReady) {
                    tw.enabled = true;
                    tw.Reset();
                    tw.Play(true);
                }
                RootHint.SetActive(true);
            }
            else {
                UISpriteActive.gameObject.SetActive(false);
                foreach (UITweener tw in TweenReady) tw.enabled = false;
                RootHint.SetActive(false);

                if (m_cur_state == State.Lock) {
                    switch (Info.Mode) {
                        case WorldDB.LevelMode.Boss:
                            UISpriteIcon.spriteName = "Boss";
                            break;

                        case WorldDB.LevelMode.Rescue:
                            UISpriteIcon.spriteName = "UnFlag_Rescue";
                            break;

                        default:
                            if (hero_key == string.Empty) {
                                UISpriteIcon.spriteName = "UnFlag";
                            }
                            else {
                                UISpriteIcon.spriteName = hero_key + "_s";
                            }
                            break;
                    }
                }
                else if (m_cur_state == State.Pass) {
                    foreach (UISprite ispr in UISpriteStars) ispr.gameObject.SetActive(true);
                    UISpriteIcon.spriteName = (Info.Mode == WorldDB.LevelMode.Boss) ? "FlagBoss" : "Flag";
                    UISpriteIcon.MakePixelPerfect();
                }
            }

            // Every state changes sprite names, so both sprites are resized to their new sprite
            // here.
            UISpriteIcon.MakePixelPerfect();
            UISpriteIconHint.MakePixelPerfect();
        }
    }

    public void Create(WorldDB.LevelInfo info)
    {
        Info = info;
        // The number of set bits is the number of stars earned. For example, a mask of 0b101 gives
        // 2, so stars 0 and 1 become "Star3". This count indexes UISpriteStars, so it must not
        // exceed that array's length.
        int clear_mask_value = Common.GetBitCount(PlayerInfo.Instance.GetLevelClearMask(Info.Parent.Key, Info.Key));

        for (int i = 0; i < clear_mask_value; ++i) {
            UISpriteStars[i].spriteName = "Star3";
        }

        // The progress check comes first, so the current level is Active even if it already has
        // clear bits.
        if (PlayerInfo.Instance.ClearProgLevel == Info) {
            CurState = State.Active;

            // Listeners are called after the state is set, so they see the level's final visuals.
            if (OnLevelActive != null) OnLevelActive(this);
            if (OnStaticLevelActive != null) OnStaticLevelActive(this);
        }
        else if (clear_mask_value == 0) {
            CurState = State.Lock;
        }
        else {
            CurState = State.Pass;
        }
    }

    void Update()
    {

    }

    /// <summary>
    /// Only indices 0, 1 and 2 pick a flicker group, and any other value does nothing.
    /// </summary>
    public void Flicker(int idx)
    {
        UITweener[] tws = null;
        switch (idx) {
            case 0: tws = TweenFlicker0; break;
            case 1: tws = TweenFlicker1; break;
            case 2: tws = TweenFlicker2; break;
        }

        if (tws != null) {
            foreach (UITweener tw in tws) {
                tw.enabled = true;
                tw.Reset();
                tw.Play(true);
            }
        }
    }

    void OnClick()
    {
        // A level that has a previous level opens only once that previous level has any clear bit.
        // Debug mode skips this check.
        if (Info.Prev != null && PlayerInfo.Instance.IsDebug == false && PlayerInfo.Instance.GetLevelClearMask(Info.Parent.Key, Info.Prev.Key) == 0) {
            Common.Instance.MsgBox(Localization.instance.Get("UI_NeedPrevLevel"), 2.0f);
            return;
        }

        // CurLevel is set before the fight-ready screen opens, since that screen is for the chosen
        // level.
        PlayerInfo.Instance.CurLevel = Info;
        SceneWorld.Instance.ShowFightReady(false);
    }

    void OnLeaved()
    {
        // The confirm dialog is attached to the camera handle with unit scale and z of -1.
        GameObject obj = (GameObject)Instantiate(PrefabDlgConfirm);
        obj.transform.parent = CameraHandle.Instance.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = new Vector3(0, 0, -1);
    }
}
