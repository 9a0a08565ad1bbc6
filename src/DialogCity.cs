/*
 * Shows one city's panel, which alternates between a level map with one item per level and a
 * ten-row star-group ranking, and runs a star-counting animation when a city-pass reward is
 * pending. Create picks the first view from PlayerInfo's pending rewards. After that, the switch
 * button calls HideLevel or HideCSG, and the finish callback of their leave tween builds the other
 * view. m_state_csg is written only by SetButtonStateCSG and decides what the switch button does.
 * m_pass_city_stage moves from None to Prepare, Playing and Finish as the pass animation runs in
 * Update, and the sequence ends on a mask click.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogCity : DialogBase {

	/// <summary>
	/// Set in Awake and cleared in OnDestroy.
	/// </summary>
	public static DialogCity Instance;

	/// <summary>
	/// What the switch button does next; OnClickSwitch acts on it, and RefreshCSG uses
	/// ForTakeReward to decide on the offline flag and the reward amount.
	/// </summary>
	private enum ButtonStateCSG
	{
		Disable,
		ForToCSG,
		ForToLevel,
		ForTakeReward,
    }

    /// <summary>
    /// Progress of the city-pass star animation; it stays None unless Create finds a pass reward
    /// pending.
    /// </summary>
    private enum PassCityStage
    {
        None,
        Prepare,
        Playing,
        Finish,
    }

    public WorldDB.CityInfo Info;

    public GameObject PrefabItemLevel;
    public GameObject PrefabItemCSG;
    public GameObject PrefabClearFX;
    public GameObject PrefabDlgShare;
    public GameObject PrefabCityPass;

    public GameObject PrefabJumpGP;

    public GameObject RootLevel;
    public GameObject RootCSG;
    public GameObject RootOfflineFlag;

	public UILabel UILableButtonCSG;
	public UILabel UILableRewardCSG;
	public UILabel UILableRewardCSG_GP;

    public UILabel UILabelNextTime;

    public UILabel UILabelRankList;

    public GameObject RootRewardCSG;

	public UIButtonMessage UIBtnMsgSwitch;

	public UILabel UILabelShareReward;
	public UISprite UISpriteSharePlatform;
	public GameObject RootShareReward;
	public UIButtonMessage UIBtnMsgShare;

    public GameObject AnchorStart;

    public GameObject RootStarCount;
    public UILabel UILabelStarCount;

    public UITweener[] TweenStarFlicker;
    public AudioClip AudioClipFlicker;

    public LevelMan Man;

	public GameObject[] Anchors;
	public GameObject[] AnchorVehicles;

	public UITweener[] TweenCSGEnter;
	public UITweener[] TweenCSGLeave;

	public UITweener[] TweenLevelEnter;
	public UITweener[] TweenLevelLeave;

    public UITweener[] TweenTakeCSG;

    public UILabel UILabelCityName;

	private ButtonStateCSG m_state_csg;
	
	private PassCityStage m_pass_city_stage;

    /// <summary>
    /// The level item whose stars are being counted, and the star within it, during the Playing
    /// stage.
    /// </summary>
    private int m_pass_city_idx;
    private int m_pass_city_star_idx;

    /// <summary>
    /// Stars counted so far; the label shows the smaller of this and the city's total star count.
    /// </summary>
    private int m_pass_city_flicker_times;

    /// <summary>
    /// Seconds since the last star tick. Create starts it at -1, so the first tick comes about 1.2
    /// s after Playing begins.
    /// </summary>
    private float m_pass_city_counter;

    /// <summary>
    /// Built by ShowLevel in Info.Levels order, so index i lines up with Anchors[i] and
    /// Info.Levels[i]. FindVehicleAnchor and the pass animation rely on this order.
    /// </summary>
    private List<ItemLevel> m_items = new List<ItemLevel>();
    /// <summary>
    /// The ten ranking rows, rebuilt by ShowCSG and updated in place by RefreshCSG.
    /// </summary>
    private List<ItemCSG> m_items_csg = new List<ItemCSG>();

    void Awake()
	{
		Instance = this;
		// Both handlers read Info, so they expect Create to have run before either event fires;
		// OnDestroy removes them.
		PlayerInfo.OnUpdateCSG += OnUpdateCSG;

        ShareManager.Instance.OnShareComplete += OnShareComplete;
	}

	void OnDestroy()
	{
		PlayerInfo.OnUpdateCSG -= OnUpdateCSG;

        ShareManager.Instance.OnShareComplete -= OnShareComplete;

        Instance = null;
	}

    /// <summary>
    /// Acts only once the pass animation has reached Finish, so mask clicks during Prepare or
    /// Playing are ignored. It then releases the mask, claims the pass reward and returns to the
    /// world view.
    /// </summary>
    void OnClickMask()
    {
        if (m_pass_city_stage == PassCityStage.Finish)
        {
            Common.Instance.DisableMask();
            MaskUI.OnStaticClick -= OnClickMask;
            PlayerInfo.Instance.TakeRewardPassCity(Info.Key);
            SceneWorld.Instance.ShowWorld(false);
        }
    }

    /// <summary>
    /// The star animation waits on this: Create leaves the stage at Prepare, and only this callback
    /// moves it to Playing.
    /// </summary>
    public override void OnEnterFinish(UITweener tw)
    {
        base.OnEnterFinish(tw);

        if (m_pass_city_stage == PassCityStage.Prepare)
        {
            m_pass_city_stage = PassCityStage.Playing;
        }
    }

	/// <summary>
	/// A pending city-pass reward wins over a pending star-group reward; with neither, the level
	/// map is shown. The pass branch blocks input with the mask, whose click handler OnClickMask
	/// ends the sequence, and zeroes the star label so Update can count it up.
	/// </summary>
	public void Create(WorldDB.CityInfo info, bool show_csg)
	{
		Info = info;

		UIBtnMsgSwitch.target = gameObject;
		UIBtnMsgSwitch.functionName = "OnClickSwitch";

		UIBtnMsgShare.target = gameObject;
		UIBtnMsgShare.functionName = "OnClickShare";

        if (PlayerInfo.Instance.GetRewardPassCity(Info.Key) != 0)
        {
            Common.Instance.EnableMask();
            MaskUI.OnStaticClick += OnClickMask;

            UILabelStarCount.text = "0";

            m_pass_city_counter = -1.0f;
            m_pass_city_stage = PassCityStage.Prepare;
            ShowLevel(true);
        }
        else if (PlayerInfo.Instance.GetRewardCSG(Info.Key) != 0)
        {
            ShowCSG();
        }
        else
        {
            ShowLevel(true);
        }

        RefreshShare();

        BottomColumn.Instance.BackCity = info;
	}

    /// <summary>
    /// Each frame it switches to the ranking view when a star-group reward appears, but only while
    /// no pass animation has started and the button is not already in reward mode. During Playing
    /// it ticks every 0.2 s, flashing one star and stepping through each level's stars in order;
    /// after the last level it enters Finish and opens the city-pass box.
    /// </summary>
    public override void Update()
    {
        base.Update();

        UILabelNextTime.text = Localization.instance.Get("UI_RefreshTime_CSG");

        if (m_state_csg != ButtonStateCSG.ForTakeReward)
        {
            if (PlayerInfo.Instance.GetRewardCSG(Info.Key) > 0)
            {
                if (m_pass_city_stage == PassCityStage.None)
                {
                    ShowCSG();
                }
            }
        }

        if (m_pass_city_stage == PassCityStage.Playing)
        {
            m_pass_city_counter += Time.deltaTime;
            // The counter is reset to zero rather than reduced, so ticks are always at least 0.2 s
            // apart, whatever the frame time.
            if (m_pass_city_counter > 0.2f)
            {
                m_pass_city_counter = 0.0f;

                foreach (UITweener tw in TweenStarFlicker)
                {
                    tw.enabled = true;
                    tw.Reset();
                    tw.Play(true);
                }

                AudioManager.Instance.Play(AudioClipFlicker);

                m_items[m_pass_city_idx].Flicker(m_pass_city_star_idx);

                // Capped at the city's star total, so the label cannot run past it.
                UILabelStarCount.text = Mathf.Min(
                    PlayerInfo.Instance.GetCityStarCount(Info.Key), ++m_pass_city_flicker_times).ToString();

                // jump gp
                Common.CreateObject(PrefabJumpGP, RootStarCount);
                m_pass_city_star_idx++;

                // A level's stars are the set bits of its clear mask. A mask of 5 (binary 101)
                // gives two ticks before moving on. Because the check follows the increment, a
                // level with mask 0 still takes one tick.
                int star_count = Common.GetBitCount(
                    PlayerInfo.Instance.GetLevelClearMask(Info.Key, m_items[m_pass_city_idx].Info.Key));

                if (m_pass_city_star_idx >= star_count)
                {
                    m_pass_city_idx++;
                    m_pass_city_star_idx = 0;

                    // Past the last level the stage becomes Finish, which stops the ticks and lets
                    // OnClickMask close the dialog.
                    if (m_pass_city_idx >= Info.Levels.Count)
                    {
                        m_pass_city_stage = PassCityStage.Finish;
                        GameObject go = Common.CreateObject(PrefabCityPass, this.gameObject);

                        UI_MsgBoxFirstCSG msg = go.GetComponent<UI_MsgBoxFirstCSG>();
                        msg.Create(Info.Key);
                    }
                }
            }
        }
    }

	/// <summary>
	/// Rebuilds the level map from scratch. The star count and the switch button stay hidden until
	/// the city's "Boss" level has a nonzero clear mask. Create passes true, so no level enter
	/// tween plays; OnCSGFinish passes false, so the map animates back in.
	/// </summary>
	private void ShowLevel(bool is_first_show)
	{
		RootCSG.SetActive(false);
        RootLevel.SetActive(true);

        if (PlayerInfo.Instance.GetLevelClearMask(Info.Key, "Boss") == 0)
		{
			RootStarCount.gameObject.SetActive(false);
			SetButtonStateCSG(ButtonStateCSG.Disable);
		}
		else
		{
			RootStarCount.gameObject.SetActive(true);
			SetButtonStateCSG(ButtonStateCSG.ForToCSG);
		}

        UILabelCityName.text = Localization.instance.Get("City_" + Info.Key);
        UILabelStarCount.text = PlayerInfo.Instance.GetCityStarCount(Info.Key).ToString();

		// Old items are destroyed before rebuilding, so repeated view switches do not stack
		// copies.
		for (int i = 0; i < m_items.Count; ++i)
		{
			GameObject.DestroyObject(m_items[i].gameObject);
		}
		
		m_items.Clear();

		// Anchors needs at least as many entries as the city has levels.
		for (int i = 0; i < Info.Levels.Count; ++i)
		{
			GameObject go = Common.CreateObject(PrefabItemLevel, Anchors[i]);
			go.GetComponent<ItemLevel>().Create(Info.Levels[i]);

			m_items.Add(go.GetComponent<ItemLevel>());
		}

		Man.Refresh(this);

		if (!is_first_show)
		{
			foreach (UITweener tw in TweenLevelEnter)
			{
				tw.enabled = true;
				tw.Reset();
				tw.Play(true);
			}
		}
	}

	/// <summary>
	/// Plays every leave tween but hooks only the first one's finish, so TweenLevelLeave must hold
	/// at least one tween.
	/// </summary>
	private void HideLevel()
	{
		foreach (UITweener tw in TweenLevelLeave)
		{
			tw.enabled = true;
			tw.Reset();
			tw.Play(true);
		}

		TweenLevelLeave[0].onFinished = OnLevelLeaveFinish;
	}

	/// <summary>
	/// Clears its own hook so a later replay of that tween does not switch views again.
	/// </summary>
	private void OnLevelLeaveFinish(UITweener tw)
	{
		RootLevel.SetActive(false);
		TweenLevelLeave[0].onFinished = null;

		ShowCSG();
	}

	/// <summary>
	/// Picks the share icon from the current language and shows the share reward for this city's
	/// position in the world list. The index is clamped into the table: below zero reads entry 0,
	/// and past the end reads the last entry.
	/// </summary>
	private void RefreshShare()
	{
		if (Localization.instance.currentLanguage.Equals("Chinese"))
		{
			UISpriteSharePlatform.spriteName = "ShareWX";
		}
		else
		{
			UISpriteSharePlatform.spriteName = "ShareFB";
		}

		int idx = WorldDB.Instance.FindCityIndexByKey(Info.Key);
		
		UILabelShareReward.text 
			= LocalDataProvoider.ShareGainCSG[Mathf.Clamp(idx, 0, LocalDataProvoider.ShareGainCSG.Length - 1)].ToString();

		UIBtnMsgShare.gameObject.SetActive(false);
	}

	/// <summary>
	/// Updates the existing rows in place without rebuilding them. With no group data, row 9 shows
	/// the local player, built from their name, this city's star count and their tower level, and
	/// every other row gets null. With data, row i shows member i, and rows past the member count
	/// get null.
	/// </summary>
	private void RefreshCSG()
	{
		PlayerInfo.CityStarGroupInfo csg = null;
		if (PlayerInfo.Instance.CityStarGroupInfos.ContainsKey(Info.Key))
		{
			csg = PlayerInfo.Instance.CityStarGroupInfos[Info.Key];
		}

		for (int i = 0; i < m_items_csg.Count; ++i)
		{
			if (csg == null || csg.Members.Count == 0)
			{
				if (i == 9)
				{
                    PlayerInfo.CityStarGroupInfo.Member member = new PlayerInfo.CityStarGroupInfo.Member(
						PlayerInfo.Instance.Username, 
						PlayerInfo.Instance.GetCityStarCount(Info.Key), 
						PlayerInfo.Instance.TowerInfos.TowerLevel, 
						true);

					m_items_csg[i].Refresh(member, i);
					continue;
				}
			}
			
			if (csg != null && csg.Members.Count > i)
			{
				PlayerInfo.CityStarGroupInfo.Member member = csg.Members[i];
				m_items_csg[i].Refresh(member, i);
			}
			else
			{
				m_items_csg[i].Refresh(null, i);
			}
		}

		// The offline flag appears only when there is no group data and a reward is waiting.
		RootOfflineFlag.SetActive(
			(csg == null || csg.Members.Count == 0) && 
			m_state_csg == ButtonStateCSG.ForTakeReward);

		if (m_state_csg == ButtonStateCSG.ForTakeReward)
		{
			int num = PlayerInfo.Instance.GetRewardCSG(Info.Key);
			UILableRewardCSG_GP.text = num.ToString();
		}
	}

	/// <summary>
	/// Builds the ten-row ranking. The button state is set before the rows are made because the
	/// offline flag and RefreshCSG read it. No boss clear disables the button, a pending reward
	/// makes it ForTakeReward, and otherwise it leads back to the levels.
	/// </summary>
	private void ShowCSG()
	{
		RootCSG.SetActive(true);
		RootLevel.SetActive(false);
        UILabelCityName.text = Info.Name;

		if (PlayerInfo.Instance.GetLevelClearMask(Info.Key, "Boss") == 0)
		{
			SetButtonStateCSG(ButtonStateCSG.Disable);
		}
		else
		{
			if (PlayerInfo.Instance.GetRewardCSG(Info.Key) != 0)
			{
				SetButtonStateCSG(ButtonStateCSG.ForTakeReward);
			}
			else
			{
				SetButtonStateCSG(ButtonStateCSG.ForToLevel);
			}
		}

		for (int i = 0; i < m_items_csg.Count; ++i)
		{
			GameObject.DestroyObject(m_items_csg[i].gameObject);
		}

		m_items_csg.Clear();

		PlayerInfo.CityStarGroupInfo csg = null;
		if (PlayerInfo.Instance.CityStarGroupInfos.ContainsKey(Info.Key))
		{
			csg = PlayerInfo.Instance.CityStarGroupInfos[Info.Key];
		}

		RootOfflineFlag.SetActive(
			(csg == null || csg.Members.Count == 0) && 
			m_state_csg == ButtonStateCSG.ForTakeReward);

		for (int i = 0; i < 10; ++i)
		{
			GameObject go = Common.CreateObject(PrefabItemCSG, RootCSG);
			ItemCSG item = go.GetComponent<ItemCSG>();

			// Row spacing narrows down the list. Rows 0, 1 and 2 sit at 0, -70 and -130. From row
			// 3 the formula -35 - 50i gives -185, -235, and so on to -485 for row 9.
			int dy = 0;
			switch (i)
			{
			case 0:	dy = 0; break;
			case 1: dy = -70; break;
			case 2: dy = -130; break;
			default: dy = -35 - i * 50; break;
			}

			item.transform.localPosition = new Vector3(item.transform.localPosition.x, dy, item.transform.localPosition.z);

			if (csg == null || csg.Members.Count == 0)
			{
				if (i == 9)
				{
					PlayerInfo.CityStarGroupInfo.Member member = new PlayerInfo.CityStarGroupInfo.Member(
						PlayerInfo.Instance.Username, 
						PlayerInfo.Instance.GetCityStarCount(Info.Key), 
						PlayerInfo.Instance.TowerInfos.TowerLevel, 
						true);
					item.Create(member, i);
					m_items_csg.Add(item);
					continue;
				}
			}

			if (csg != null && csg.Members.Count > i)
			{
				PlayerInfo.CityStarGroupInfo.Member member = csg.Members[i];
				item.Create(member, i);
			}
			else
			{
				item.Create(null, i);
			}


			m_items_csg.Add(item);
		}

		// Rows enter 0.1 s apart, so row 9 starts 0.9 s after row 0.
		for (int i = 0; i < m_items_csg.Count; ++i )
		{
			m_items_csg[i].Enter(i * 0.1f);
		}

        // Runs right after the rows are created from the same data, and also fills the reward
        // label when the state is ForTakeReward.
        RefreshCSG();

		foreach (UITweener tw in TweenCSGEnter)
		{
			tw.enabled = true;
			tw.Reset();
			tw.Play(true);
		}

		// Requests fresh group data for this city, sending the player's star count. OnUpdateCSG
		// redraws the rows when PlayerInfo reports an update for this key.
		if (HTTPServer.Instance != null)
		{
			HTTPServer.Instance.GetCityStarGroup(Info.Key, PlayerInfo.Instance.GetCityStarCount(Info.Key));
		}
	}

	/// <summary>
	/// Rows leave 0.05 s apart. The first leave tween's finish hides the ranking and rebuilds the
	/// level map with its enter animation.
	/// </summary>
	private void HideCSG()
	{
		for (int i = 0; i < m_items_csg.Count; ++i )
		{
			m_items_csg[i].Leave(i * 0.05f);
		}

		foreach (UITweener tw in TweenCSGLeave)
		{
			tw.enabled = true;
			tw.Reset();
			tw.Play(true);
		}

		TweenCSGLeave[0].onFinished = OnCSGFinish;
	}

	private void OnCSGFinish(UITweener tw)
	{
		RootCSG.SetActive(false);
		TweenCSGLeave[0].onFinished = null;

		ShowLevel(false);
	}

	/// <summary>
	/// Stores the state that OnClickSwitch acts on and sets the button's look; the share button is
	/// hidden in every branch. ForTakeReward enables the take-reward tweens, shows the reward
	/// amount and hides the refresh-time label. ForToCSG and ForToLevel show a text label and the
	/// refresh time instead.
	/// </summary>
	private void SetButtonStateCSG(ButtonStateCSG state)
	{
		m_state_csg = state;

		if (state == ButtonStateCSG.Disable)
		{
			UIBtnMsgSwitch.gameObject.SetActive(false);
			UIBtnMsgShare.gameObject.SetActive(false);
		}
		else
		{
			UIBtnMsgSwitch.gameObject.SetActive(true);
			UIBtnMsgShare.gameObject.SetActive(false);

			if (state == ButtonStateCSG.ForTakeReward)
			{
				foreach (UITweener tw in TweenTakeCSG)
				{
					tw.enabled = true;
				}

				RootRewardCSG.SetActive(true);
				// The label text below is still set while the label is hidden.
				UILableButtonCSG.gameObject.SetActive(false);

				int num = PlayerInfo.Instance.GetRewardCSG(Info.Key);
				UILableButtonCSG.text = Localization.instance.Get("UI_RewardCSG");
				UILableRewardCSG_GP.text = num.ToString();

				UILabelNextTime.gameObject.SetActive(false);
			}
			else
			{
				foreach (UITweener tw in TweenTakeCSG)
				{
					tw.enabled = false;
				}

				RootRewardCSG.SetActive(false);
				UILableButtonCSG.gameObject.SetActive(true);

				if (state == ButtonStateCSG.ForToCSG)
				{
					UILableButtonCSG.text = StringHelper.ParseKeyString(Localization.instance.Get("UI_CSG"), Localization.instance.Get("City_" + Info.Key));
				}
				else if (state == ButtonStateCSG.ForToLevel)
				{
					UILableButtonCSG.text = Localization.instance.Get("UI_ReturnLevel");
				}

				UILabelNextTime.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Linear search by level key that returns null on no match. PlayClearFX and LevelManTo use the
	/// result directly, so the key must belong to this city.
	/// </summary>
	public ItemLevel FindItemLevel(string key)
	{
		foreach (ItemLevel level in m_items)
		{
			if (level.Info.Key == key) return level;
		}

		return null;
	}

	/// <summary>
	/// Relies on m_items and AnchorVehicles sharing indices; an unknown key gives Vector3.zero.
	/// </summary>
	public Vector3 FindVehicleAnchor(string key)
	{
		for (int i = 0; i < m_items.Count; ++i)
		{
			if (m_items[i].Info.Key == key)
			{
				return AnchorVehicles[i].transform.localPosition;
			}
		}

		return Vector3.zero;
	}

	public void PlayClearFX(WorldDB.LevelInfo li)
	{
		ItemLevel item = FindItemLevel(li.Key);

		// The effect shares the item's parent and takes the item's local position, so both are in
		// the same space and it lands on the item.
		GameObject go = Common.CreateObject(PrefabClearFX, item.transform.parent.gameObject);
		go.transform.localPosition = item.transform.localPosition;
	}

	public void LevelManTo(WorldDB.LevelInfo li_to)
	{
		Vector3 vec = FindItemLevel(li_to.Key).transform.parent.localPosition;

		// Uses the anchor's x and y with a fixed z of -4.
		Man.transform.localPosition = new Vector3(vec.x, vec.y, -4);
	}

	public void LevelManMove(WorldDB.LevelInfo li_from, WorldDB.LevelInfo li_to)
	{
		Man.Move(li_from, li_to);
	}

    /// <summary>
    /// Switches the button to ForToLevel before RefreshCSG, so the refresh hides the offline flag
    /// and skips the reward label.
    /// </summary>
    public void TakeReward()
    {
        PlayerInfo.Instance.TakeRewardCSG(Info.Key);
        SetButtonStateCSG(ButtonStateCSG.ForToLevel);
        RefreshCSG();
    }

	/// <summary>
	/// Reached by name through UIBtnMsgSwitch; in the Disable state it does nothing.
	/// </summary>
	private void OnClickSwitch()
	{
		if (m_state_csg == ButtonStateCSG.ForTakeReward)
		{
			TakeReward();
		}
		else if (m_state_csg == ButtonStateCSG.ForToLevel)
		{
			HideCSG();
		}
		else if (m_state_csg == ButtonStateCSG.ForToCSG)
		{
			HideLevel();
		}
	}

	/// <summary>
	/// The rank is shared one-based, so a stored rank of 0 is sent as 1.
	/// </summary>
	private void OnClickShare()
	{
		var idxStr = (PlayerInfo.Instance.GetRankCSG(Info.Key) + 1).ToString();

		ShareManager.Instance.SubmitShare("City_" + Info.Key, StringHelper.ParseKeyString(Localization.instance.Get("Share_City"), Localization.instance.Get("City_" + Info.Key), idxStr), Localization.instance.Get("GameName"));
	}

	/// <summary>
	/// Ignores updates for other cities.
	/// </summary>
	private void OnUpdateCSG(string key)
	{
		if (key != Info.Key) return;

		RefreshCSG();
	}

    private void OnShareComplete(bool v)
    {
        RefreshShare();
    }
}
