/*
 * Repeats clears of a level and shows the loot from each one. Create wires the buttons, fills the
 * cost labels and calls SubmitClear before entering. SubmitClear checks the daily clear limit,
 * then the cost: CP for towers, and for other levels RemainStr, boss day-clear limits and a CP
 * spend based on stars. It opens charge or confirm dialogs whose callbacks rerun SubmitClear, call
 * DoClear or leave. DoClear fades out the previous loot, deducts the cost, grants new loot, saves,
 * and keeps the mask on until the last stuff tween ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_MsgBoxClear : DialogBase
{
	public delegate void DgtDoClear(UI_MsgBoxClear self);
	/// <summary>
	/// Raised at the end of every DoClear.
	/// </summary>
	public DgtDoClear OnDoClear;

	public GameObject PrefabChargeForClear;

	public UITweener[] UITweenFadein;
	public UITweener[] UITweenFadeout;
	public UIButtonMessage UIBtnMsgAgain;
	public UIButtonMessage UIBtnMsgClose;

	public GameObject RootSpend;
	public GameObject RootFree;
	public UILabel UILabelSpend;
	public UILabel UILabelAgain;
	public UILabel UILabelClearRemain;

	public GameObject PrefabItem;
	public GameObject PrefabStuff;
	public GameObject RootMoney;
	public GameObject RootStuff;

	/// <summary>
	/// m_unit_gp, m_unit_key and m_unit_stuff hold the loot shown by the previous clear, so the
	/// next DoClear can fade it out.
	/// </summary>
	WorldDB.LevelInfo m_li;
	UI_PointUnit m_unit_gp;
	UI_PointUnit m_unit_key;
	public int ItemInterval = 150;
	public int StuffInterval = 80;

	List<UI_StuffUnit> m_unit_stuff = new List<UI_StuffUnit>();
	public void Create(WorldDB.LevelInfo li)
	{
		m_li = li;
		UIBtnMsgAgain.target = gameObject;
		UIBtnMsgAgain.functionName = "OnClickAgain";
		UIBtnMsgClose.target = gameObject;
		UIBtnMsgClose.functionName = "OnClickClose";
		UILabelAgain.text = Localization.instance.Get("UI_ClearAgain");
		Refresh();
		SubmitClear();
		Enter();
	}

	public override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Towers cost nothing while free counts remain; after that they cost the configured force
	/// spend. Other levels cost 3 minus the set bits of the clear mask, so a mask with 2 bits costs
	/// 1 and one with 3 bits costs 0.
	/// </summary>
	public int GetSpend()
	{
		if (m_li.Mode == WorldDB.LevelMode.Tower)
		{
			if (PlayerInfo.Instance.TowerInfos.FreeCount > 0)
			{
				return 0;
			}
			return WorldCfg.Inst.GetForceTowerSpend();
		}
		else
		{
			int bmask = Common.GetBitCount(PlayerInfo.Instance.GetLevelClearMask(m_li.Parent.Key, m_li.Key));
			return 3 - bmask;
		}
	}

	void Refresh()
	{
		// A spend above 0 shows the cost; otherwise the free marker is shown.
		if (GetSpend() > 0)
		{
			RootSpend.SetActive(true);
			RootFree.SetActive(false);
			UILabelSpend.text = GetSpend().ToString();
		}
		else
		{
			RootSpend.SetActive(false);
			RootFree.SetActive(true);
		}
		// The remaining-clears label is shown only while FillMoney is below
		// ProductManager.EndlessClear, and its value clamps at 0. For example, DayClearTimes 5 and
		// ClearTimes 7 show 0.
		UILabelClearRemain.gameObject.SetActive(PlayerInfo.Instance.FillMoney < ProductManager.EndlessClear);
		UILabelClearRemain.text = StringHelper.ParseKeyString(Localization.instance.Get("UI_ClearRemain"),
			Mathf.Max(0, WorldDB.DayClearTimes - PlayerInfo.Instance.ClearTimes).ToString());
	}

	void OnClickAgain()
	{
		SubmitClear();
	}

	void OnClickClose()
	{
		Leave();
	}

	/// <summary>
	/// Gives every child tweener the same delay and plays it forward from the start.
	/// </summary>
	void FadeinItem(GameObject obj, float delay)
	{
		foreach (UITweener tw in obj.GetComponentsInChildren<UITweener>())
		{
			tw.delay = delay;
			tw.Play(true);
			tw.Reset();
		}
	}
	/// <summary>
	/// Plays every child tweener backward with no delay, then destroys the object after the longest
	/// duration.
	/// </summary>
	void FadeoutItem(GameObject obj)
	{
		float life = 0.0f;
		foreach (UITweener tw in obj.GetComponentsInChildren<UITweener>())
		{
			tw.delay = 0;
			tw.Play(false);
			tw.Reset();
			life = Mathf.Max(life, tw.duration + tw.delay);
		}
		DestroyObject(obj, life);
	}

	void SubmitClear()
	{
		// Check ClearTimes~
		if (WorldDB.DayClearTimes - PlayerInfo.Instance.ClearTimes <= 0 && PlayerInfo.Instance.FillMoney < ProductManager.EndlessClear)
		{
			// When the daily limit is used up and FillMoney is below the threshold, a charge
			// dialog opens, and leaving it also closes this dialog.
			GameObject obj = Common.CreateObject(PrefabChargeForClear, gameObject);
			DialogChargeForClear diag = obj.GetComponent<DialogChargeForClear>();
			diag.Create();
			diag.OnLeave = OnChargeLeave;
			return;
		}

		// This branch reads PlayerInfo.CurLevel, while GetSpend reads m_li.
		if (PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Tower)
		{
			int nSpend = GetSpend();
			// Without enough CP, the player is prompted and the dialog leaves. Otherwise the CP is
			// deducted here, before DoClear.
			if (nSpend > PlayerInfo.Instance.CP)
			{
				SceneWorld.Instance.PupopSomeLeak("CP", SceneWorld.Instance.gameObject);
				Leave();
				return;
			}
			else if (nSpend > 0)
			{
				PlayerInfo.Instance.CP -= nSpend;
			}
		}
		else
		{
			// Here the check only requires that RemainStr covers StrSpend; DoClear does the
			// deduction.
			if (PlayerInfo.Instance.RemainStr - PlayerInfo.Instance.CurLevel.StrSpend < 0)
			{
				SceneWorld.Instance.PupopStrLeak();
				Leave();
				return;
			}

			// Day clear spends
			int dayclearget = PlayerInfo.Instance.GetLevelClearCount(PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key);
			int dayclearreset = PlayerInfo.Instance.GetLevelClearResetCount(PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key);
			// Once a boss level reaches BossDayClears for the day, a reset must be confirmed at a
			// CP price set by the reset count.
			if (m_li.Mode == WorldDB.LevelMode.Boss && dayclearget >= WorldDB.BossDayClears)
			{
				// Day clear spends
				UI_SpendConfirm confirm = SceneWorld.Instance.PupopSpendConfirm(StringHelper.ParseKeyString(Localization.instance.Get("UI_LackClears"), dayclearreset.ToString()),
					"CP", WorldDB.GetLevelResetSpend(dayclearreset), gameObject);
				confirm.OnConfirm = OnConfirmDayClear;
				confirm.OnCancel = OnCancelDayClear;
				return;
			}

			// A spend above 0 needs confirmation; confirming calls DoClear directly.
			if (GetSpend() > 0)
			{
				UI_SpendConfirm comp = SceneWorld.Instance.PupopSpendConfirm(Localization.instance.Get("UI_ConfirmForceClear"),
					"CP", GetSpend(), gameObject);
				comp.OnConfirm = OnConfirmStarLackClear;
				comp.OnCancel = OnCancelStarLackClear;
				return;
			}
		}

		DoClear();
	}

	void OnConfirmDayClear()
	{
		// Sets the clear count to 0 and raises the reset count by one. SubmitClear then reruns so
		// the star spend check still applies.
		PlayerInfo.Instance.UpdateLevelClearCount(PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key, 0);
		PlayerInfo.Instance.UpdateLevelResetCount(PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key,
			PlayerInfo.Instance.GetLevelClearResetCount(PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key) + 1);
		// Recheck spends
		SubmitClear();
	}
	void OnCancelDayClear()
	{
		Leave();
	}

	void OnConfirmStarLackClear()
	{
		DoClear();
	}
	void OnCancelStarLackClear()
	{
		Leave();
	}

	void OnChargeLeave(DialogBase db)
	{
		Leave();
	}

	void DoClear()
	{
		// Clear anim
		if (m_unit_gp != null)
		{
			foreach (UITweener tw in UITweenFadeout)
			{
				tw.Play(true);
				tw.Reset();
			}
		}
		if (m_unit_gp != null)
		{
			FadeoutItem(m_unit_gp.gameObject);
		}
		if (m_unit_key != null)
		{
			FadeoutItem(m_unit_key.gameObject);
		}

		for (int i = 0; i < m_unit_stuff.Count; i++)
		{
			FadeoutItem(m_unit_stuff[i].gameObject);
		}
		m_unit_stuff.Clear();

		// AutoSave is switched off for the changes below and restored before the single CacheSave
		// call.
		bool autosave = PlayerInfo.Instance.AutoSave;
		PlayerInfo.Instance.AutoSave = false;
		// StrSpend is deducted on every clear, towers included.
		PlayerInfo.Instance.RemainStr -= PlayerInfo.Instance.CurLevel.StrSpend;

		PlayerInfo.Instance.UpdateLevelClearCount(m_li.Parent.Key, m_li.Key, PlayerInfo.Instance.GetLevelClearCount(m_li.Parent.Key, m_li.Key) + 1);

		foreach (UITweener tw in UITweenFadein)
		{
			tw.Play(true);
			tw.Reset();
		}

		// Key
		int xoffset = m_li.Mode == WorldDB.LevelMode.Tower ? ItemInterval : ItemInterval * 2;
		// Towers show only the key, at -ItemInterval/2 (-75 for 150). Other levels place the key
		// at -ItemInterval (-150) and GP one interval to the right, at 0.
		int idx_start = -(xoffset / 2);

		GameObject objKey = Common.CreateObject(PrefabItem, RootMoney);
		objKey.transform.localPosition = new Vector3(idx_start, 0, 0);
		m_unit_key = objKey.GetComponent<UI_PointUnit>();
		m_unit_key.Create("Key", 1);
		PlayerInfo.Instance.MagicKey++;
		idx_start += ItemInterval;

		FadeinItem(objKey, 1);

		// GP~
		Dictionary<string, int> unstackstuffs = new Dictionary<string,int>();
		if (PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Tower)
		{
			// The tower stuff count is LootBallStuffMaxCount plus ForceCount+1, capped at
			// TowerMaxForceCount. Keys cycle through LootBallStuff, so max 3 with ForceCount 0
			// gives 4 draws. Boost keys get value 0 and the rest a random value below
			// LootBallStuffQA.
			int s = m_li.LootBallStuffMaxCount + Mathf.Min(PlayerInfo.Instance.TowerMaxForceCount, PlayerInfo.Instance.TowerInfos.ForceCount + 1);
			for (int i = 0; i < s; i++)
			{
				string key = m_li.LootBallStuff[i % m_li.LootBallStuff.Length];
				int val = key.Contains(VehicleDB.BoostKey) ? 0 : (int)Random.Range(0, m_li.LootBallStuffQA);
				string combi = key + "_" + val;
				// Draws with the same key and value stack into one unit; two draws of "A_1" become
				// one unit with count 2.
				if (unstackstuffs.ContainsKey(combi))
				{
					unstackstuffs[combi] ++;
				}
				else
				{
					unstackstuffs[combi] = 1;
				}
			}

			// Idx Offsets
			idx_start = -(unstackstuffs.Count * StuffInterval / 2);

			// Create MagicStoneUnits
			int nStuffTick = 0;
			foreach (KeyValuePair<string, int> kp in unstackstuffs)
			{
				GameObject objStuff = Common.CreateObject(PrefabStuff, RootStuff);
				// The units are centred: 4 units at StuffInterval 80 start at -160 and land at
				// -160, -80, 0 and 80.
				objStuff.transform.localPosition = new Vector3(idx_start, 0, 0);
				UI_StuffUnit skUnit = objStuff.GetComponent<UI_StuffUnit>();
				skUnit.Create(kp.Key, kp.Value);

				PlayerInfo.Instance.ModifyStuffCount(kp.Key, kp.Value);
				// Stuff fades in after 2 seconds, with each unit 0.2 seconds later than the one
				// before it.
				FadeinItem(objStuff, 2.0f + nStuffTick / 5.0f);
				m_unit_stuff.Add(skUnit);
				idx_start += StuffInterval;
				// Only the last unit's tween disables the mask that DoClear enables at the end.
				if (nStuffTick == unstackstuffs.Count - 1)
				{
					objStuff.GetComponentInChildren<UITweener>().onFinished = OnFinishStuff;
				}
				nStuffTick++;
			}

			// Tower Infinity
			if (PlayerInfo.Instance.TowerInfos.FreeCount > 0)
			{
				// A free count is used first. Otherwise ForceCount rises, which also raises the
				// next tower stuff count up to the cap.
				PlayerInfo.Instance.SetTowerFreeCount(PlayerInfo.Instance.TowerInfos.FreeCount - 1);
			}
			else
			{
				PlayerInfo.Instance.SetTowerForceCount(PlayerInfo.Instance.TowerInfos.ForceCount + 1);
			}
		}
		else
		{
			// Create the Inf-Randed Loots!
			GameObject objGP = Common.CreateObject(PrefabItem, RootMoney);
			objGP.transform.localPosition = new Vector3(idx_start, 0, 0);
			m_unit_gp = objGP.GetComponent<UI_PointUnit>();
			// GP is LootGP_Value times a random multiplier from Random.Range(2, LootGP_MaxCount).
			m_unit_gp.Create("GP", m_li.LootGP_Value * Random.Range(2, m_li.LootGP_MaxCount));
			PlayerInfo.Instance.GP += m_unit_gp.Count;
			idx_start += ItemInterval;

			FadeinItem(objGP, 1);

			// Create the Inf-Randed Stuff~
			int nStuffC = Random.Range(m_li.LootBallStuffMaxCount / 2 + 1, m_li.LootBallStuffMaxCount + 1);
			idx_start = -(nStuffC * StuffInterval / 2);
			for (int j = 0; j < nStuffC; j++)
			{
				int nIdx = Random.Range(0, m_li.LootBallStuff.Length);
				string keyStuff = m_li.LootBallStuff[nIdx];
				
				int val = (int)Random.Range(0, m_li.LootBallStuffQA);
				// Boost stuff draws its value from 1 upward, not from 0.
				if (keyStuff == PartnerDB.BoostStuffStr)
				{
					val = (int)Random.Range(1, m_li.LootBallStuffQA);
				}
				
				GameObject objStuff = Common.CreateObject(PrefabStuff, RootStuff);
				objStuff.transform.localPosition = new Vector3(idx_start, 0, 0);
				UI_StuffUnit skUnit = objStuff.GetComponent<UI_StuffUnit>();
				skUnit.Create(keyStuff, val, 0);

				PlayerInfo.Instance.ModifyStuffCount(keyStuff, val, 1);
				FadeinItem(objStuff, 2.0f + j / 5.0f);
				m_unit_stuff.Add(skUnit);
				idx_start += StuffInterval;
				if (j == nStuffC - 1)
				{
					objStuff.GetComponentInChildren<UITweener>().onFinished = OnFinishStuff;
				}
			}
		}

		// ClearTimes feeds the daily limit checks in SubmitClear and Refresh.
		PlayerInfo.Instance.ClearTimes++;

		// OK Here~
		Refresh();
		// AutoSave is restored here, and CacheSave then saves the changes made during this clear.
		PlayerInfo.Instance.AutoSave = autosave;
		PlayerInfo.Instance.CacheSave();
		// The mask stays on until OnFinishStuff runs for the last stuff tween.
		Common.Instance.EnableMask();
		if (OnDoClear != null)
		{
			OnDoClear(this);
		}
	}

	void OnFinishStuff(UITweener uitw)
	{
		// Clearing the handler means the tween finishing again does not disable the mask a second
		// time.
		uitw.onFinished = null;
		Common.Instance.DisableMask();
	}
}
