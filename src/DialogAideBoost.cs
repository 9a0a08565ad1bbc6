/*
 * Drives the screen for unlocking and boosting aides, one vehicle at a time. Create lays out one
 * button per vehicle, sizes the drag area for AideRankMax cards, and builds the first vehicle's
 * cards. Switching vehicle plays leave tweens, rebuilds the cards when the first tween finishes,
 * then plays enter tweens. Every frame, Update scales each card by its distance from the drag
 * position and marks the snapped card as selected. It also grows or shrinks the boost button
 * through the shared m_is_disable flag. OnClickBoost spends soles, plays the card's inject effect,
 * and opens a confirm dialog when that effect finishes.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogAideBoost : DialogBase
{
    public GameObject PrefabCard;
    public GameObject PrefabConfirmBoost;
    public GameObject PrefabConfirmUnlock;

    public UIButtonMessage UIBtnMsgClose;
    public UIButtonMessage UIBtnMsgBoost;
    
    public GameObject RootNeedPrev;
    /// <summary>
    /// The snap grid stores the negated card index: 0 is the first card and -(AideRankMax - 1) is
    /// the last. Every lookup into m_cards negates SnapGridCurX.
    /// </summary>
    public UIDragObjectSnap DragSnap;

    public GameObject NodeRoot;
    public UISprite UISpriteBG;

    public UITweener[] TweenBoostEnable;

    /// <summary>
    /// Cards for the current vehicle, sized AideRankMax. Slot i sits at x = i * CardInterval, and
    /// CreateContent rebuilds the array.
    /// </summary>
    private UI_AideCardInVehicle[] m_cards;
    
    /// <summary>
    /// Spacing between cards in local units. Update also uses it to work out how far each card is
    /// from the drag position.
    /// </summary>
    public int CardInterval = 200;

    public GameObject RootVehicleBtn;
    public GameObject PrefabVehicleBtn;

    private List<UI_AideVehicleBtn> m_vbs = new List<UI_AideVehicleBtn>();
    
    public GameObject RootSwitch;
    /// <summary>
    /// Stays empty until the first SwitchVehicle call, which uses the empty value to build cards at
    /// once instead of animating the switch.
    /// </summary>
    private string m_key_vehicle = string.Empty;

    public UITweener[] TweenEnterVehicle;
    public UITweener[] TweenLeaveVehicle;

    public UILabel UILabelBtnMsg;

    public void Create(string k)
    {
        Enter(0);

        // 实例化载具按钮，从左到右排列
        for (int i = 0; i < VehicleDB.Instance.Vehicles.Count; i++)
        {
            VehicleDB.Vehicle vehicle = VehicleDB.Instance.Vehicles[i];

            // 创建图标
            GameObject btn = Common.CreateObject(PrefabVehicleBtn, RootVehicleBtn);
            // Buttons sit 100 units apart from left to right, so the vehicle at index 2 lands at x
            // = 200.
            btn.transform.localPosition = new Vector3(i * 100, 0, 0);

            UI_AideVehicleBtn uvbtn = btn.GetComponent<UI_AideVehicleBtn>();
            uvbtn.Create(this, vehicle.Key);

            // 保存引用
            m_vbs.Add(uvbtn);
        }

        // Limits dragging to grid values 0 down to 1 - AideRankMax, one step per card.
        DragSnap.SnapGridMaxX = 0;
        DragSnap.SnapGridMinX = -AideDB.AideRankMax + 1;

        // The collider spans AideRankMax screen widths, with its centre placed so it starts half a
        // screen left of the origin. For example, with 5 cards and a screen 960 wide, the size is
        // 4800 and the centre is 1920, covering x from -480 to 4320.
        NodeRoot.GetComponent<BoxCollider>().center = new Vector3(AideDB.AideRankMax * Common.Instance.ScreenMaxSize.x * 0.5f - Common.Instance.ScreenMaxSize.x * 0.5f,
                                                                0,
                                                                0);
        NodeRoot.GetComponent<BoxCollider>().size = new Vector3(AideDB.AideRankMax * Common.Instance.ScreenMaxSize.x,
                                                                Common.Instance.ScreenMaxSize.y,
                                                                0);

        // The button message calls OnClickBoost by name on this object.
        UIBtnMsgBoost.target = this.gameObject;
        UIBtnMsgBoost.functionName = "OnClickBoost";

        // 切换到模型
        SwitchVehicle(k);
    }

    void OnDestroy()
    {

    }

    public void SetContentIndex(int idx)
    {
        // Grid values are negated indices, so index 3 becomes -3.
        DragSnap.SnapGridCurX = -idx;
    }

    public void SetContentIndexByAide(string k)
    {
        // A linear search by aide key. If no card matches, the current snap position is left
        // unchanged.
        for (int i = 0; i < m_cards.Length; ++i)
        {
            if (m_cards[i].Aide.Key == k)
            {
                DragSnap.SnapGridCurX = -i;
                break;
            }
        }
    }

    public void SwitchVehicle(string vk)
    {
        // On later switches the new key is stored right away, but the cards are only rebuilt once
        // the leave animation ends.
        if (m_key_vehicle != string.Empty)
        {
            m_key_vehicle = vk;

            // 离开当前
            foreach (UITweener tw in TweenLeaveVehicle)
            {
                tw.Play(true);
                tw.Reset();
            }

            // Only the first leave tween triggers the rebuild, which then plays the enter tweens.
            TweenLeaveVehicle[0].onFinished = OnFinishVehicleEnter;
        }
        else
        {
            m_key_vehicle = vk;

            // 创建
            CreateContent();
        }
        
        // 确定选中的超能图标
        foreach(UI_AideVehicleBtn node in m_vbs)
        {
            // Highlights the matching vehicle button at once, even while the leave animation is
            // still running.
            node.Selected = node.Key == vk;
        }
    }

    private void CreateContent()
    {
        // 清理
        if (m_cards != null)
        {
            // Destroys the previous vehicle's cards before the array is replaced.
            for (int i = 0; i < m_cards.Length; ++i)
            {
                GameObject.DestroyObject(m_cards[i].gameObject);
            }
        }

        // 超能卡的数量与排序
        m_cards = new UI_AideCardInVehicle[AideDB.AideRankMax];

        // Two passes over every aide: the first places aides the player owns, the second places
        // the rest. Unlocked cards therefore come first, and cur_unlock_max_idx ends on the last
        // unlocked slot. For example, 3 owned and 2 unowned aides give slots 0-2 unlocked, slots
        // 3-4 locked, and a snap to -2.
        int lst_idx = 0;
        int cur_unlock_max_idx = -1;
        for (int p = 0; p < 2; ++p )
        {
            foreach (AideDB.Aide aide in AideDB.Instance.Aides)
            {
                if (p == 0)
                {
                    if (!PlayerInfo.Instance.AideInfos.ContainsKey(aide.Key))
                    {
                        continue;
                    }
                }
                else if (p == 1)
                {
                    if (PlayerInfo.Instance.AideInfos.ContainsKey(aide.Key))
                    {
                        continue;
                    }
                }

                // Only aides of the current vehicle get a card, and lst_idx advances only for
                // them.
                if (aide.VehicleKey == m_key_vehicle)
                {
                    GameObject go = Common.CreateObject(PrefabCard, RootSwitch);
                    go.GetComponent<UI_AideCardInVehicle>().Create(aide.Key);
                    go.transform.localPosition = Vector3.right * lst_idx * CardInterval;

                    m_cards[lst_idx] = go.GetComponent<UI_AideCardInVehicle>();

                    ++lst_idx;

                    if (PlayerInfo.Instance.AideInfos.ContainsKey(aide.Key))
                    {
                        // Only the first pass reaches this, because the second pass skips owned
                        // aides.
                        ++cur_unlock_max_idx;
                    }
                }
            }
        }

        this.UISpriteBG.spriteName = "Icon_" + m_key_vehicle;
        // Snaps to the last unlocked card. With nothing unlocked the index stays -1 and the grid
        // value 1 is clamped to 0, the first card.
        this.DragSnap.SnapGridCurX = -cur_unlock_max_idx;
    }

    private void OnFinishVehicleEnter(UITweener utw)
    {
        // Runs when the leave tween finishes, so the old cards are swapped out while they are
        // hidden.
        CreateContent();

        foreach (UITweener tw in TweenEnterVehicle)
        {
            tw.Play(true);
            tw.Reset();
        }
    }

    public override void Update()
    {
        base.Update();

        // Each card's scale shrinks linearly with the distance between its offset (-i *
        // CardInterval) and NodeRoot's x, with a floor of 0.5. For example, with NodeRoot at x =
        // -200, card 1 is at distance 0 (scale 1) and card 0 at distance 200 (scale 0.75). Any
        // card 400 or more away gets 0.5.
        for (int i = 0; i < m_cards.Length; ++i)
        {
            float temp = -i * CardInterval;

            float cur = NodeRoot.transform.localPosition.x;

            float scale = Mathf.Max(0.5f, 1.0f - Mathf.Clamp01(Mathf.Abs(temp - cur) / 800.0f));

            m_cards[i].gameObject.transform.localScale = new Vector3(scale, scale, 1.0f);
        }

        // The snapped card is the current one, found by negating the grid value.
        UI_AideCardInVehicle current_card = m_cards[-DragSnap.SnapGridCurX];

        foreach (UI_AideCardInVehicle card in m_cards)
        {
            if (card == current_card)
            {
                card.Selected = true;
            }
            else
            {
                card.Selected = false;
            }
        }

        // 按钮放大
        if (m_is_disable && current_card.IsFull)
        {
            // The button is shrunk and the current card is full, so it grows, and the label is
            // chosen by lock state. A card already at max rank hides the button and keeps
            // m_is_disable true.
            foreach (UITweener tw in TweenBoostEnable)
            {
                tw.Play(true);
                tw.Reset();
            }

            if (current_card.AideInfo == null)
            {
                // 未解锁
                UILabelBtnMsg.text = Localization.instance.Get("UI_InjectSole");
                UIBtnMsgBoost.gameObject.SetActive(true);
                m_is_disable = false;
            }
            else
            {
                // Max rank is the last index of AideBoostSpend. With 5 entries, rank 4 can no
                // longer be boosted.
                if (current_card.AideInfo.Rank >= AideCfg.Inst.AideBoostSpend.Length - 1)
                {
                    UIBtnMsgBoost.gameObject.SetActive(false);
                    m_is_disable = true;
                }
                else
                {
                    UILabelBtnMsg.text = Localization.instance.Get("UI_BoostSole");
                    UIBtnMsgBoost.gameObject.SetActive(true);
                    m_is_disable = false;
                }
            }
        }
        // 按钮缩小
        else if (!m_is_disable)
        {
            // The button shrinks again once the card is no longer full or has reached max rank.
            if (!current_card.IsFull || 
                (current_card.AideInfo != null && current_card.AideInfo.Rank >= AideCfg.Inst.AideBoostSpend.Length - 1))
            {
                foreach (UITweener tw in TweenBoostEnable)
                {
                    tw.Play(false);
                    tw.Reset();
                }

                m_is_disable = true;
            }
        }
    }

    private void Refresh()
    {
    }

    /// <summary>
    /// Starts true, so the button counts as shrunk until the first full card makes it grow.
    /// </summary>
    private bool m_is_disable = true;

    /// <summary>
    /// Same checks, but the failure reason is thrown away.
    /// </summary>
    private bool CanBoost(UI_AideCardInVehicle card)
    {
        string cause = string.Empty;

        return CanBoost(card, ref cause);
    }

    /// <summary>
    /// Checks in order: the card is unlocked, the rank is below max, and the owned soles cover the
    /// boost cost at the current rank. On failure, cause is set to a localization key that the
    /// caller shows.
    /// </summary>
    private bool CanBoost(UI_AideCardInVehicle card, ref string cause)
    {
        if (!card.IsUnlock)
        {
            if (cause != null)
            {
                cause = "Err_Card_Unlock";
            }

            return false;
        }

        PlayerInfo.AideInfo info = PlayerInfo.Instance.AideInfos[card.Aide.Key];
        if (info.Rank >= AideCfg.Inst.AideBoostSpend.Length - 1)
        {
            if (cause != null)
            {
                cause = "Err_Card_Rank_Max";
            }

            return false;
        }

        if (PlayerInfo.Instance.AideSoles[card.Aide.Key] < AideCfg.Inst.GetAideBoostSpend(info.Rank, card.Aide.Rank))
        {
            if (cause != null)
            {
                cause = "UI_LeakSole";
            }

            return false;
        }

        return true;
    }

    private void OnClose()
    {
        SceneWorld.Instance.ShowVehicle();
    }

    private void OnClickBoost()
    {
        // Acts on the snapped card, using the same negated-index lookup as Update.
        UI_AideCardInVehicle card = m_cards[-DragSnap.SnapGridCurX];

        // 确定
        if (!PlayerInfo.Instance.AideInfos.ContainsKey(card.Aide.Key))
        {
            // Unlocking costs AideUnlockSpend indexed by the aide's base rank. If the player can't
            // pay, nothing is spent.
            if (PlayerInfo.Instance.GetAideSole(card.Aide.Key) < AideCfg.Inst.AideUnlockSpend[card.Aide.Rank])
            {
                Common.Instance.MsgBox(Localization.instance.Get("UI_LeakSole"), 2.0f);
                return;
            }

            card.SoleInject();
            // The handler is attached per click and removes itself in OnUnlockInjectFinish, so
            // repeated clicks don't stack handlers.
            card.OnInjectFinish += OnUnlockInjectFinish;
            PlayerInfo.Instance.DecreAideSole(card.Aide.Key, AideCfg.Inst.AideUnlockSpend[card.Aide.Rank]);
            PlayerInfo.Instance.AddAide(card.Aide.Key);
        }
        else
        {
            string reason = string.Empty;
            if (!CanBoost(card, ref reason))
            {
                Common.Instance.MsgBox(Localization.instance.Get(reason), 2.0f);
                return;
            }

            card.SoleInject();
            card.OnInjectFinish += OnBoostInjectFinish;
            PlayerInfo.AideInfo info = PlayerInfo.Instance.AideInfos[card.Aide.Key];
            // The cost is taken at the current rank before SetAideRank raises it by one.
            PlayerInfo.Instance.DecreAideSole(info.Key, AideCfg.Inst.GetAideBoostSpend(info.Rank, card.Aide.Rank));
            PlayerInfo.Instance.SetAideRank(info.Key, info.Rank + 1);

            // Hides the boost button when the rank read from info has reached max.
            if (info.Rank >= AideCfg.Inst.AideBoostSpend.Length - 1)
            {
                UIBtnMsgBoost.gameObject.SetActive(false);
            }
            else
            {
                UIBtnMsgBoost.gameObject.SetActive(true);
            }
        }
    }

    private void OnUnlockInjectFinish(UI_AideCardInVehicle card)
    {
        // Unsubscribes first, then builds the unlock confirmation with the aide's rank and
        // localized name.
        card.OnInjectFinish -= OnUnlockInjectFinish;
        string msg = StringHelper.ParseKeyString(Localization.instance.Get("UI_ConfirmUnlockAide"),
                                                 card.Aide.Rank.ToString(),
                                                 Localization.instance.Get("Aide_" + card.Aide.Key));

        // 解锁确认
        GameObject node = Common.CreateObject(PrefabConfirmUnlock, this.gameObject);
        // The confirm dialog is parented to this dialog.
        node.GetComponent<DialogConfirmUnlock>().Create(msg, card.Aide.Rank, 0.5f);
    }

    private void OnBoostInjectFinish(UI_AideCardInVehicle card)
    {
        card.OnInjectFinish -= OnBoostInjectFinish;
        string msg = Localization.instance.Get("UI_ConfirmBoostAide");
        // Builds titles for the previous rank (Rank - 1) and the current rank, because the rank
        // has already been raised when the inject effect finishes.
        string[] attr1 = new string[] { Localization.instance.Get("UI_Title_Aide_" + (card.AideInfo.Rank - 1).ToString()) };
        string[] attr2 = new string[] { Localization.instance.Get("UI_Title_Aide_" + card.AideInfo.Rank.ToString()) };

        GameObject node = Common.CreateObject(PrefabConfirmBoost, this.gameObject);
        node.GetComponent<DialogConfirmBoost>().Create(msg, attr1, attr2, 0.5f);
    }
}
