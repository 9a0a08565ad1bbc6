/*
 * A dialog that upgrades one boost slot of a vehicle. It raises the slot's fractional power rank
 * by consuming power stuff and GP. Once the power rank reaches the cap for the current boost rank,
 * it raises the boost rank instead, spending boost stuff and GP. Create binds the buttons by
 * method name and pools the fly objects, then UpdateState picks a layout. Powerup and Boost change
 * PlayerInfo and start fly tweens. The tweens' finish callbacks then drive Update's counting
 * animation and the layout refresh. RefreshSlots computes m_cur_power_spend, which UpdateState and
 * Powerup later read, so it has to run before either uses the price.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleGrowConfirm : DialogBase
{
	/// <summary>
	/// Invoked only after Powerup or Boost has already written the new ranks to PlayerInfo.
	/// </summary>
	public delegate void DgtGrowUp();
    public DgtGrowUp OnGrowUp;

	/// <summary>
	/// Selects the entry used in VehicleInst.BoostRanks, VehicleInst.PowerupRanks and
	/// VehicleProto.Boosts.
	/// </summary>
	int m_boost_idx;
	public int BoostIndex{get{return m_boost_idx;}}
	
	VehicleDB.Vehicle VehicleProto;
	PlayerInfo.VehicleInfo VehicleInst;

	public GameObject PrefabStuffDesc;

	public UISprite UISpriteBoostIcon;
	public UISprite UISpriteBoostIconBG;
	public UILabel UILabelBoostQA;
	public UILabel UILabelPowerRank;
	public UILabel UILabelPowerButton;
	public GameObject RootPower;
	public GameObject RootPowerNml;
	public GameObject RootPowerMax;
	public GameObject RootBoost;

	public GameObject RootPowerSpend;
	public GameObject RootPowerNoneStuff;

	public UILabel UILabelPowerSpend;
	public UILabel UILabelBoostSpend;
	public UILabel UILabelDescForPower;
	public UILabel UILabelDescForBoost;
	
	public UILabel UILabelCurtDesc;
	public UILabel UILabelNextDesc;
	public UILabel UILabelFinalDesc;

	public UISprite UISpritePowerProg;

	public UI_StuffUnit[] UIStuffPower;
	public UI_StuffUnit UIStuffBoost;
	public UILabel UILabelStuffSpend;
	
	public GameObject PrefabConfirmBoost;
	public GameObject PrefabFlyStuff;
	/// <summary>
	/// One hidden fly object per power slot, matched to UIStuffPower by index; m_stuff_fly_ex is
	/// the single fly object for the boost stuff.
	/// </summary>
	List<GameObject> m_stuff_fly = new List<GameObject>();
	GameObject m_stuff_fly_ex;
	public GameObject PrefabBoostFX;
	public GameObject RootBoostFX;

	public UIButtonMessage UIBtnMsgYes;
	public UIButtonMessage UIBtnMsgClose;
	
	public UIButtonMessage UIBtnMsgPowerConfirm;
	public UIButtonMessage UIBtnMsgBoostConfirm;

	public UIButtonMessage[] UIBtnMsgStuffPower;
	public UIButtonMessage UIBtnMsgStuffBoost;
	
	public AudioClip AudioClipLevelup;

	/// <summary>
	/// Sum of PowerStuffGP over the stuff shown in the slots, halved while the activity runs;
	/// multiplied by PowerSpendScale it gives the GP price.
	/// </summary>
	int m_cur_power_spend;
	/// <summary>
	/// While true, Update moves m_counter_power from the previous rank toward m_curt_power; both
	/// start at 0, so UpdateState's equality check holds before any animation.
	/// </summary>
	bool m_is_showing;
	float m_curt_power;
	float m_counter_power;

	/// <summary>
	/// Needs VehicleProto.Key to exist in PlayerInfo.Instance.VehicleInfos, since that lookup is
	/// done without a check.
	/// </summary>
	public void Create(VehicleDB.Vehicle vehicle, int boost_idx)
	{
		Enter();
		
		VehicleProto = vehicle;
		VehicleInst = PlayerInfo.Instance.VehicleInfos[VehicleProto.Key];
		m_boost_idx = boost_idx;

		UIBtnMsgPowerConfirm.target = gameObject;
		UIBtnMsgPowerConfirm.functionName = "OnClickPowerup";

		UIBtnMsgBoostConfirm.target = gameObject;
		UIBtnMsgBoostConfirm.functionName = "OnClickBoost";

		UIBtnMsgYes.target = gameObject;
		UIBtnMsgYes.functionName = "OnClickClose";
		UIBtnMsgClose.target = gameObject;
		UIBtnMsgClose.functionName = "OnClickClose";
		
		// The pool is sized to UIStuffPower.Length so that PowerupShow can index m_stuff_fly[i]
		// for every slot.
		for(int i = 0; i < UIStuffPower.Length; ++i)
		{
			var go = Common.CreateObject(PrefabFlyStuff, gameObject);
			go.SetActive(false);
			m_stuff_fly.Add(go);
		}
		m_stuff_fly_ex = Common.CreateObject(PrefabFlyStuff, gameObject);
		m_stuff_fly_ex.SetActive(false);
		
		foreach(var unit in UIStuffPower)
		{
			// Placeholder contents; RefreshSlots replaces them when UpdateState takes the normal
			// branch.
			unit.Create(VehicleDB.StuffKey + "_0", 1);
		}
		for(int i = 0; i < UIBtnMsgStuffPower.Length; ++i)
		{
			UIBtnMsgStuffPower[i].target = gameObject;
			UIBtnMsgStuffPower[i].functionName = "OnClickPowerStuff";
		}
		UIBtnMsgStuffBoost.target = gameObject;
		UIBtnMsgStuffBoost.functionName = "OnClickBoostStuff";

		UpdateState();
	}
	
	public override void Update()
	{
		base.Update();

		if(m_is_showing)
		{
			// Advances three ranks per second; the integer part is the level shown and the
			// fraction fills the bar, so a counter of 2.4 shows Lv.2 with the bar at 0.4.
			m_counter_power += Time.deltaTime * 3;
			UISpritePowerProg.fillAmount = m_counter_power - (int)m_counter_power;
			int boost_rank = VehicleInst.BoostRanks[BoostIndex];
			UILabelPowerRank.text = "Lv." +
				((int)m_counter_power).ToString() + "/" 
				+ VehicleCfg.Inst.BoostToPower[boost_rank].ToString();
			// Snaps to the target so the equality check in UpdateState lets it set the bar itself
			// again.
			if(m_counter_power >= m_curt_power)
			{
				m_is_showing = false;
				m_counter_power = m_curt_power;
				UpdateState();
			}
		}
	}
	
	/// <summary>
	/// Picks one of three layouts. For example, with BoostToPower {10,20,30} and boost rank 1, a
	/// power rank of 30 shows max, 20 shows boost and 15.5 shows normal.
	/// </summary>
	void UpdateState()
	{
		int boost_rank = VehicleInst.BoostRanks[BoostIndex];
		float power_rank = VehicleInst.PowerupRanks[BoostIndex];
		// Shows the half-price label under the same condition that makes RefreshSlots halve the
		// spend.
		UILabelPowerButton.text = 
			(VehicleDB.Instance.GetActivityPowerSec(VehicleProto.Key) <= 0) ? 
			  Localization.instance.Get("UI_Powerup") : Localization.instance.Get("UI_Powerup_Half");
		string desc_boost;
		UILabelDescForBoost.text = UILabelDescForPower.text = desc_boost =  VehicleDB.GetBoostDescrib(VehicleProto, BoostIndex);
		
		UISpriteBoostIcon.spriteName = VehicleProto.Boosts[BoostIndex].BType.ToString();
		UISpriteBoostIcon.MakePixelPerfect();
		UISpriteBoostIconBG.spriteName = "QA_" + boost_rank;
		UISpriteBoostIconBG.MakePixelPerfect();
		
		// Boost ranks above 4 all use name key 5.
		UILabelBoostQA.text = Localization.instance.Get("UI_Vehicle_BoostName_" + Mathf.Min(5, (boost_rank + 1)));
		
		UILabelPowerRank.text = "Lv." +
			((int)power_rank).ToString() + "/" 
				+ VehicleCfg.Inst.BoostToPower[boost_rank].ToString();
		// The max case compares against the last cap entry, whatever the current boost rank is.
		if((int)power_rank == VehicleCfg.Inst.BoostToPower[VehicleCfg.Inst.BoostToPower.Length - 1])
		{
			//----maximum
			RootPower.SetActive(true);
			RootPowerMax.SetActive(true);
			RootPowerNml.SetActive(false);
			
			RootBoost.SetActive(false);
			
			UILabelFinalDesc.text = VehicleProto.Boosts[BoostIndex].GetValueStr(Mathf.FloorToInt(power_rank));
			
			UIBtnMsgYes.gameObject.SetActive(true);
			UIBtnMsgBoostConfirm.gameObject.SetActive(false);
			UIBtnMsgPowerConfirm.gameObject.SetActive(false);
		}
		else if((int)power_rank >= VehicleCfg.Inst.BoostToPower[boost_rank])
		{
			//-----boost
			RootPower.SetActive(false);
			
			RootBoost.SetActive(true);
			// The label shows owned boost stuff over the amount GetBoostSpend asks for at this
			// boost rank.
			UIStuffBoost.Create(GetBoostStuffKey(), 0);
			UILabelStuffSpend.text = PlayerInfo.Instance.GetStuffCount(GetBoostStuffKey()) + "/" + 
				VehicleCfg.Inst.GetBoostSpend(VehicleProto, boost_rank);
			
			UIBtnMsgYes.gameObject.SetActive(false);
			UIBtnMsgBoostConfirm.gameObject.SetActive(true);
			UIBtnMsgPowerConfirm.gameObject.SetActive(false);
		}
		else
		{
			//----normal
			RootPower.SetActive(true);
			RootPowerMax.SetActive(false);
			RootPowerNml.SetActive(true);
			
			RootBoost.SetActive(false);
			
			UIBtnMsgYes.gameObject.SetActive(false);
			UIBtnMsgBoostConfirm.gameObject.SetActive(false);
			UIBtnMsgPowerConfirm.gameObject.SetActive(true);
			
			UILabelCurtDesc.text = VehicleProto.Boosts[BoostIndex].GetValueStr(Mathf.FloorToInt(power_rank));
			UILabelNextDesc.text = VehicleProto.Boosts[BoostIndex].GetValueStr(Mathf.FloorToInt(power_rank + 1));

			// While an animation runs, Update owns fillAmount, so the bar is only set here once
			// the counter has caught up.
			if(m_curt_power == m_counter_power) UISpritePowerProg.fillAmount = power_rank - (int)power_rank;
			
			// Has to run before the price line, because it recomputes m_cur_power_spend.
			RefreshSlots();
			var price = (int)(m_cur_power_spend * VehicleProto.PowerSpendScale);
			UILabelPowerSpend.text = price.ToString();
			
			// A price of zero means no power stuff filled any slot, so the no-stuff root is shown
			// instead.
			RootPowerSpend.SetActive(price != 0);
			RootPowerNoneStuff.SetActive(price == 0);
		}
	}
	
	/// <summary>
	/// First finds the XP still needed to reach the cap: the unfinished part of the current level
	/// plus every full level below the cap. At rank 2.25 with cap 4 and 100 XP per level, that is
	/// 0.75*100 + 100 = 175. It then fills slots greedily from stuff rank 0 upward, one slot per
	/// item, until the slots run out or the XP is covered.
	/// </summary>
	void RefreshSlots()
	{
		int boost_rank = VehicleInst.BoostRanks[BoostIndex];
		float power_rank = VehicleInst.PowerupRanks[BoostIndex];
		
		m_cur_power_spend = 0;
		float spend_xp = ((int)Mathf.Ceil(power_rank) - power_rank) * VehicleCfg.Inst.GetPowerSpendXP(VehicleProto, (int)power_rank);
		for(int i = Mathf.CeilToInt(power_rank); i < VehicleCfg.Inst.BoostToPower[boost_rank]; ++i)
		{
			spend_xp += VehicleCfg.Inst.GetPowerSpendXP(VehicleProto, i);
		}
		int spend_idx = 0;
		int slot_idx = 0;
		for(int i = 0; i < VehicleCfg.Inst.PowerStuffXP.Length; ++i)
		{
			// Each owned item of rank i takes its own slot, and every slot of that rank shows the
			// full owned count.
			for(int j = 0; j < PlayerInfo.Instance.GetStuffCount(VehicleDB.StuffKey, i); ++j)
			{
				UIStuffPower[slot_idx].Disable = false;
				UIStuffPower[slot_idx].Create(VehicleDB.StuffKey, i, PlayerInfo.Instance.GetStuffCount(VehicleDB.StuffKey, i));
				m_cur_power_spend += VehicleCfg.Inst.PowerStuffGP[i];
				
				++slot_idx;
				spend_idx += VehicleCfg.Inst.PowerStuffXP[i];
				if(slot_idx >= UIStuffPower.Length) break;
				if(spend_idx >= spend_xp) break;
			}
			if(slot_idx >= UIStuffPower.Length) break;
			if(spend_idx >= spend_xp) break;
		}
		// Leftover slots are disabled and show empty rank-0 stuff, so clicks and PowerupShow skip
		// them.
		for(int i = slot_idx; i < UIStuffPower.Length; ++i)
		{
			UIStuffPower[slot_idx].Disable = true;
			UIStuffPower[slot_idx].Create(VehicleDB.StuffKey, 0, 0);
			++slot_idx;
		}

		//-------discount
		if(VehicleDB.Instance.GetActivityPowerSec(VehicleProto.Key) > 0)
		{
			// Integer halving rounds down, so a spend of 7 becomes 3.
			m_cur_power_spend /= 2;
		}
	}
	
	string GetBoostStuffKey()
	{
		return VehicleDB.BoostKey + VehicleProto.Key + "_0";
	}
	
	/// <summary>
	/// Returns false with nothing changed if GP is short or GetStuffCountByRank reports zero,
	/// showing the shortage prompt or the collect dialog. Otherwise it consumes stuff in the same
	/// lowest-rank-first order RefreshSlots used, then turns the gained XP into ranks.
	/// </summary>
	bool Powerup()
	{
		float power_rank = VehicleInst.PowerupRanks[BoostIndex];
		int boost_rank = VehicleInst.BoostRanks[BoostIndex];

		if(PlayerInfo.Instance.GP < (int)(m_cur_power_spend * VehicleProto.PowerSpendScale)) 
		{
			SceneWorld.Instance.PupopSomeLeak("GP", gameObject);
			return false;
		}
		if(PlayerInfo.Instance.GetStuffCountByRank(VehicleDB.StuffKey, 5) == 0)
		{
			Common.Instance.MsgBox(Localization.instance.Get("UI_LeakStuffVehicle"), 2f);
			GameObject go = Common.CreateObject(PrefabStuffDesc, gameObject);
			go.GetComponent<UI_StuffDesc>().CreateForCollect(VehicleDB.StuffKey, 0);
			return false;
		}
		
		// Autosave is turned off for the batch of changes below, then restored and followed by a
		// single CacheSave.
		bool auto_save = PlayerInfo.Instance.AutoSave;
		PlayerInfo.Instance.AutoSave = false;
		// The same need as in RefreshSlots, but truncated to an int.
		int posunch_need_xp = (int)((Mathf.Ceil(power_rank) - power_rank) * VehicleCfg.Inst.GetPowerSpendXP(VehicleProto, (int)power_rank));
		for(int i = Mathf.CeilToInt(power_rank); i < VehicleCfg.Inst.BoostToPower[boost_rank]; ++i)
		{
			posunch_need_xp += VehicleCfg.Inst.GetPowerSpendXP(VehicleProto, i);
		}
		int posunch_xp = 0;
		// Counts down from the slot count, so no more items are consumed than there are slots
		// shown.
		int spend_idx = UIStuffPower.Length;
		PlayerInfo.Instance.GP -= (int)(m_cur_power_spend * VehicleProto.PowerSpendScale);
		for(int i = 0; i < VehicleCfg.Inst.PowerStuffXP.Length; ++i)
		{
			int item_count = PlayerInfo.Instance.GetStuffCount(VehicleDB.StuffKey, i);
			for(int j = 0; j < item_count; ++j)
			{
				posunch_xp += VehicleCfg.Inst.PowerStuffXP[i];
				PlayerInfo.Instance.ModifyStuffCount(VehicleDB.StuffKey, i, -1);
				
				if(--spend_idx <= 0)break;
				if(posunch_xp >= posunch_need_xp) break;
			}
			if(spend_idx <= 0)break;
			if(posunch_xp >= posunch_need_xp) break;
		}
		float prev_power = power_rank;
		// Each step costs the unfinished part of level i. If the XP covers it, the rank moves to
		// the next integer; otherwise the rest is added as a fraction. At 2.25 with 150 XP and 100
		// per level: 75 goes to reach 3, then 75 < 100 gives 3.75.
		for(int i = (int)power_rank; i < VehicleCfg.Inst.PowerSpendXP.Length; ++i)
		{
			int spend_now = Mathf.CeilToInt((1 - (power_rank - (int)power_rank))
			                                     * VehicleCfg.Inst.GetPowerSpendXP(VehicleProto, i));
			if(posunch_xp < spend_now)
			{
				power_rank += ((float)posunch_xp 
				               / (float)VehicleCfg.Inst.GetPowerSpendXP(VehicleProto, (int)power_rank));
				break;
			} 
			else
			{
				power_rank = Mathf.Floor(power_rank + 1);
				posunch_xp -= spend_now;
			}
		}
		// XP beyond the cap of the current boost rank is discarded.
		power_rank = Mathf.Min(power_rank, VehicleCfg.Inst.BoostToPower[boost_rank]);
		PlayerInfo.Instance.SetVehiclePowerupInfo(VehicleProto.Key, BoostIndex, power_rank);
		
		// Runs before RefreshSlots so the fly animation still follows the slots' Disable flags
		// from before consumption.
		PowerupShow(prev_power, power_rank);

		PlayerInfo.Instance.AutoSave = auto_save;
		PlayerInfo.Instance.CacheSave();
		
		RefreshSlots();

		if(OnGrowUp != null)
		{
			OnGrowUp();
		}
		
		return true;
	}
	
	bool Boost()
	{
		int boost_rank = VehicleInst.BoostRanks[BoostIndex];
		if(PlayerInfo.Instance.GP < VehicleCfg.Inst.GetBoostSpendGP(VehicleProto, boost_rank)) 
		{
			SceneWorld.Instance.PupopSomeLeak("GP", gameObject);
			return false;
		}
		if(PlayerInfo.Instance.GetStuffCount(GetBoostStuffKey()) 
		   < VehicleCfg.Inst.GetBoostSpend(VehicleProto, boost_rank))
		{
			Common.Instance.MsgBox(Localization.instance.Get("UI_LeakStuffVehicle"), 2f);
			GameObject go = Common.CreateObject(PrefabStuffDesc, gameObject);
			go.GetComponent<UI_StuffDesc>().CreateForCollect(UIStuffBoost.Key, UIStuffBoost.Rank);
			return false;
		}
		
		PlayerInfo.Instance.GP -= VehicleCfg.Inst.GetBoostSpendGP(VehicleProto, boost_rank);
		PlayerInfo.Instance.ModifyStuffCount(GetBoostStuffKey(), -VehicleCfg.Inst.GetBoostSpend(VehicleProto, boost_rank));
		// Only the boost rank is raised, so the cap grows while the power rank stays where it is.
		PlayerInfo.Instance.SetVehicleBoostInfo(VehicleProto.Key, BoostIndex, boost_rank + 1);

		BoostShow();

		if(OnGrowUp != null)
		{
			OnGrowUp();
		}
		
		return true;
	}
	
	/// <summary>
	/// Sets the targets for Update's counter, but m_is_showing stays false until a fly tween
	/// finishes.
	/// </summary>
	void PowerupShow(float prev_power, float curt_power)
	{
		m_curt_power = curt_power;
		m_counter_power = prev_power;
		for(int i = 0; i < UIStuffPower.Length; ++i)
		{
			var go = m_stuff_fly[i];
			if(UIStuffPower[i].Disable) continue;
			go.SetActive(true);
			go.transform.localPosition = transform.InverseTransformPoint(UIStuffPower[i].transform.position);
			
			go.GetComponentInChildren<UISprite>().spriteName = UIStuffPower[i].UISpriteIcon.spriteName;
			go.GetComponentInChildren<UISprite>().MakePixelPerfect();
			
			foreach(var tw in go.GetComponentsInChildren<UITweener>())
			{
				if(tw is TweenPosition)
				{
					var tp = tw as TweenPosition;
					tp.from = go.transform.localPosition + Vector3.back * 10.0f;
					tp.to = transform.InverseTransformPoint(RootBoostFX.transform.position) + Vector3.back * 10.0f;
					// Every TweenPosition on every active fly object gets this callback, so it can
					// fire once per flying item.
					tp.onFinished = OnStuffFlyFinish;
				}
				// Play(true) followed by Reset restarts each tween from its start.
				tw.Play(true);
				tw.Reset();
			}
		}
	}
	
	/// <summary>
	/// Starts the rank counting, refreshes the slots, plays FX and sound, hides all fly objects,
	/// and may offer the activity prompt.
	/// </summary>
	void OnStuffFlyFinish(UITweener tw)
	{
		m_is_showing = true;
		RefreshSlots();
		if(PrefabBoostFX != null) Common.CreateObject(PrefabBoostFX, RootBoostFX);
		if(AudioClipLevelup != null)
			AudioManager.Instance.Play(AudioClipLevelup);
		foreach(var go in m_stuff_fly)
		{
			go.gameObject.SetActive(false);
		}
		
		var act = VehicleDB.Instance.GetActivityPowerSec(VehicleProto.Key);
		// Random.Range with ints excludes the upper bound, so this is a 1-in-30 roll; it also
		// needs the activity value to be 0 or at most -600.
		if(Random.Range(0, 30) == 0 && (act <= -600 || act == 0))
		{
			if(PlayerInfo.Instance.GetLevelClearMask("DJS", "Boss") != 0)
			{
				Common.Instance.EnableMask(Color.black, 0.5f, Localization.instance.Get("UI_Activity_VP_Prompt"));
				// OnClickActivity removes this handler, so it reacts to only one click.
				MaskUI.OnStaticClick += OnClickActivity;
				VehicleDB.Instance.ActActivityPower(VehicleProto.Key);
			}
		}
	}
	
	void OnClickActivity()
	{
		MaskUI.OnStaticClick -= OnClickActivity;
		Common.Instance.DisableMask();
	}

	void BoostShow()
	{
		// This mask is removed in OnBoostStuffFlyFinish when the tween ends.
		Common.Instance.EnableMask();
		m_stuff_fly_ex.SetActive(true);
		m_stuff_fly_ex.transform.localPosition = transform.InverseTransformPoint(UIStuffBoost.transform.position);
		
		m_stuff_fly_ex.GetComponentInChildren<UISprite>().spriteName = UIStuffBoost.UISpriteIcon.spriteName;
		m_stuff_fly_ex.GetComponentInChildren<UISprite>().MakePixelPerfect();
		
		foreach(var tw in m_stuff_fly_ex.GetComponentsInChildren<UITweener>())
		{
			if(tw is TweenPosition)
			{
				var tp = tw as TweenPosition;
				tp.from = m_stuff_fly_ex.transform.localPosition + Vector3.back * 10.0f;
				tp.to = transform.InverseTransformPoint(RootBoostFX.transform.position) + Vector3.back * 10.0f;
				tp.onFinished = OnBoostStuffFlyFinish;
			}
			tw.Play(true);
			tw.Reset();
		}
	}

	void OnBoostStuffFlyFinish(UITweener tw)
	{
		Common.Instance.DisableMask();
		UpdateState();
		if(PrefabBoostFX != null) Common.CreateObject(PrefabBoostFX, RootBoostFX);
		OnBoostFxOver();
		if(AudioClipLevelup != null)
			AudioManager.Instance.Play(AudioClipLevelup);
		
		m_stuff_fly_ex.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reads BoostRanks minus one as the previous rank, so it must run after Boost has incremented
	/// the rank and needs a rank of at least 1.
	/// </summary>
	void OnBoostFxOver()
	{
		var fs_curt = Mathf.RoundToInt(PlayerInfo.Instance.GetFightScoreVehicle(VehicleProto.Key) * WorldDB.FightScoreBias);
		var fs_prev = Mathf.RoundToInt(PlayerInfo.Instance.GetFightScoreVehicleBoostDiff(VehicleProto.Key) * WorldDB.FightScoreBias);

		string[] boost_prev = new string[2];
		string[] boost_curt = new string[2];
		
		var attr_prev0 = StringHelper.ParseKeyString(Localization.instance.Get("UI_VehicleBoost_Desc_Prev_1"), 
		                                             VehicleCfg.Inst.BoostToPower[VehicleInst.BoostRanks[BoostIndex] - 1].ToString());
		var attr_curt0 = StringHelper.ParseKeyString(Localization.instance.Get("UI_VehicleBoost_Desc_Next_1"), 
		                                             VehicleCfg.Inst.BoostToPower[VehicleInst.BoostRanks[BoostIndex]].ToString());
		boost_prev[0] = attr_prev0;
		boost_curt[0] = attr_curt0;
		
		var attr_prev1 = StringHelper.ParseKeyString(Localization.instance.Get("UI_VehicleBoost_Desc_Prev_2"), 
		                                             fs_prev.ToString());
		var attr_curt1 = StringHelper.ParseKeyString(Localization.instance.Get("UI_VehicleBoost_Desc_Next_2"), 
		                                             fs_curt.ToString());
		boost_prev[1] = attr_prev1;
		boost_curt[1] = attr_curt1;
		
		var title = StringHelper.ParseKeyString(Localization.instance.Get("UI_VehicleBoost_Title"), 
		                                        Localization.instance.Get("UI_Vehicle_BoostName_" 
		                                                                  + Mathf.Min(5, (VehicleInst.BoostRanks[BoostIndex] + 1))));
		
		// Shows the two before-and-after lines: the power cap and the fight score.
		GameObject go = Common.CreateObject(PrefabConfirmBoost, gameObject);
		var dlg = go.GetComponent<DialogConfirmBoost>();
		dlg.Create(title, boost_prev, boost_curt);
	}
	
	void OnClickBoost()
	{
		Boost();
	}
	
	void OnClickPowerup()
	{
		Powerup();
	}
	
	void OnClickClose()
	{
		Leave();
	}
	
	/// <summary>
	/// Slots that are disabled or have no unit fall back to describing rank-0 power stuff.
	/// </summary>
	void OnClickPowerStuff(GameObject btn)
	{
		var unit = btn.GetComponent<UI_StuffUnit>();
		GameObject go = Common.CreateObject(PrefabStuffDesc, gameObject);
		if(unit != null && !unit.Disable)
		{
			go.GetComponent<UI_StuffDesc>().CreateForCollect(unit.Key, unit.Rank);
		}
		else
		{
			go.GetComponent<UI_StuffDesc>().CreateForCollect(VehicleDB.StuffKey, 0);
		}
	}

	/// <summary>
	/// Opens an empty description object if the button has no UI_StuffUnit.
	/// </summary>
	void OnClickBoostStuff(GameObject btn)
	{
		var unit = btn.GetComponent<UI_StuffUnit>();
		GameObject go = Common.CreateObject(PrefabStuffDesc, gameObject);
		if(unit != null)
		{
			go.GetComponent<UI_StuffDesc>().CreateForCollect(unit.Key, unit.Rank);
		}
	}
}
