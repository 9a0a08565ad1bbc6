/*
 * Shows one item in a dialog through a UI_StuffUnit, with one of three button sets: buy it, go and
 * collect it, or just view it. Each public Create method first sets which buttons are visible and
 * then calls CreateBase, which opens the dialog, fills the unit and sends every button's message
 * to this object's handlers. Buying takes the stored cost from the player's matching balance and
 * then fires OnBuyConfirm before leaving. Collecting looks for a tower floor or a main-city level
 * that drops the item and opens the fight preparation screen for it.
 */
using UnityEngine;

public class UI_StuffDesc : DialogBase {
	public delegate void DgtBuyConfirm ();

	/// <summary>
	/// Fires only after OnBtnBuy has taken the cost. When the balance is short, the dialog stays
	/// open and this is not called.
	/// </summary>
	public DgtBuyConfirm OnBuyConfirm;

	public UI_StuffUnit StuffUnit;
	
	public UISprite UISpriteSpend;
	public UILabel UILabelSpend;

	public UIButtonMessage UIBtnMsgBuy;
	public UIButtonMessage UIBtnMsgBuyClose;
	public UIButtonMessage UIBtnMsgCollect;
	public UIButtonMessage UIBtnMsgGoStore;
	public UIButtonMessage UIBtnMsgCombin;
	public UIButtonMessage UIBtnMsgClose;
	public UIButtonMessage UIBtnMsgCloseUp;

	public GameObject PrefabGoods;

	/// <summary>
	/// Set only by CreateForBuy and read only by OnBtnBuy. The Buy button is hidden in the other
	/// two modes.
	/// </summary>
	private string m_spend_key;
	private int m_spend_value;
	public void CreateForBuy (string k, int rank, int count, string spend_key, int spend_value) {
		m_spend_key = spend_key;
		m_spend_value = spend_value;

		// The spend key also serves as the name of the currency icon sprite.
		UISpriteSpend.spriteName = spend_key; 
		UISpriteSpend.MakePixelPerfect();
		UILabelSpend.text = spend_value.ToString();
		
		UIBtnMsgBuy.gameObject.SetActive (true);
		UIBtnMsgBuyClose.gameObject.SetActive (true);
		UIBtnMsgCollect.gameObject.SetActive (false);
		UIBtnMsgGoStore.gameObject.SetActive (false);
		UIBtnMsgCombin.gameObject.SetActive (false);
		UIBtnMsgClose.gameObject.SetActive (false);

		CreateBase (k, rank, count);
	}

	public void CreateForCollect (string k, int rank) {
		UIBtnMsgBuy.gameObject.SetActive (false);
		UIBtnMsgBuyClose.gameObject.SetActive (false);
		UIBtnMsgCollect.gameObject.SetActive (true);
		// Boost stuff offers Combin only above rank 1 and never offers GoStore. For example, boost
		// stuff at rank 1 shows only the Collect button.
		if (k == PartnerDB.BoostStuffStr) {
			UIBtnMsgCombin.gameObject.SetActive(rank > 1);
			UIBtnMsgGoStore.gameObject.SetActive (false);
		} else {
			UIBtnMsgCombin.gameObject.SetActive(false);
			UIBtnMsgGoStore.gameObject.SetActive (true);
		}		
		UIBtnMsgClose.gameObject.SetActive (false);

		// A count of 0 passed here hides the count label in UI_StuffUnit, which shows it only when
		// the count is above 1.
		CreateBase (k, rank, 0);
	}

	public void CreateForView (string k, int rank, int count) {
		UIBtnMsgBuy.gameObject.SetActive (false);
		UIBtnMsgBuyClose.gameObject.SetActive (false);
		UIBtnMsgCollect.gameObject.SetActive (false);
		UIBtnMsgGoStore.gameObject.SetActive (false);
		UIBtnMsgCombin.gameObject.SetActive (false);
		UIBtnMsgClose.gameObject.SetActive (true);
		
		CreateBase (k, rank, count);
	}

	/// <summary>
	/// Buttons are rewired on every Create call. UIBtnMsgCloseUp is wired but never shown or hidden
	/// here, so it keeps the state it has in the prefab.
	/// </summary>
	void CreateBase (string k, int rank, int count) {
		Enter (0f);

		StuffUnit.Create (k, rank, count);
		
		UIBtnMsgBuy.target 		= gameObject;
		UIBtnMsgBuy.functionName 	= "OnBtnBuy";
		UIBtnMsgCollect.target 		= gameObject;
		UIBtnMsgCollect.functionName 	= "OnBtnCollect";
		UIBtnMsgBuyClose.target 	= gameObject;
		UIBtnMsgBuyClose.functionName 	= "OnBtnClose";
		UIBtnMsgGoStore.target 		= gameObject;
		UIBtnMsgGoStore.functionName 	= "OnBtnGoStore";
		UIBtnMsgClose.target 		= gameObject;
		UIBtnMsgClose.functionName 	= "OnBtnClose";
		UIBtnMsgCloseUp.target 		= gameObject;
		UIBtnMsgCloseUp.functionName 	= "OnBtnClose";
		UIBtnMsgCombin.target 		= gameObject;
		UIBtnMsgCombin.functionName 	= "OnBtnCombin";
	}

	public override void Update () {
		base.Update ();
	}

	void OnBtnBuy () {
		// Each supported key checks its own balance and returns early when it is short. For
		// example, with key "GP", cost 100 and 80 GP, the shortage popup appears and nothing is
		// deducted. A key that matches none of the four literals deducts nothing but still
		// confirms and leaves.
		if (m_spend_key == "GP") {
			if (PlayerInfo.Instance.GP < m_spend_value) {
				SceneWorld.Instance.PupopSomeLeak(m_spend_key, gameObject);
				return;
			}
			PlayerInfo.Instance.GP -= m_spend_value;
		}
		if (m_spend_key == "CP") {
			if (PlayerInfo.Instance.CP < m_spend_value) {
				SceneWorld.Instance.PupopSomeLeak(m_spend_key, gameObject);
				return;
			}
			PlayerInfo.Instance.CP -= m_spend_value;
		}
		if (m_spend_key == "Key") {
			if (PlayerInfo.Instance.MagicKey < m_spend_value) {
				SceneWorld.Instance.PupopSomeLeak(m_spend_key, gameObject);
				return;
			}
			PlayerInfo.Instance.MagicKey -= m_spend_value;
		}
		if (m_spend_key == "Str") {
			if (PlayerInfo.Instance.RemainStr < m_spend_value) {
				// "Str" uses its own shortage popup, which takes no key or parent.
				SceneWorld.Instance.PupopStrLeak();
				return;
			}
			PlayerInfo.Instance.RemainStr -= m_spend_value;
		}

		if (OnBuyConfirm != null)
			OnBuyConfirm();

		Leave ();
	}

	void OnBtnGoStore () {

		// An item whose key contains either boost marker hides the world and opens a goods dialog
		// under the current content. Any other item opens the store on its "BAG" tab.
		if (StuffUnit.Key.Contains(VehicleDB.BoostKey) || 
			StuffUnit.Key.Contains(PartnerDB.BoostStuffStr)) {
			SceneWorld.Instance.ShowWorld(false);
			GameObject goods = Common.CreateObject(PrefabGoods, SceneWorld.Instance.CurContent.gameObject);
			goods.GetComponent<DialogGoods>().Create();
		}
		else 
			SceneWorld.Instance.ShowStore ("BAG");
	}

	void OnBtnCombin () {
		SceneWorld.Instance.ShowCombin (StuffUnit.Rank);
	}

	void OnBtnCollect () {
		// Vehicle core and boost items come from the tower. Collecting them is refused with a
		// message until the Boss level of the tower-opening city is cleared, and that message
		// names the city by its 1-based index.
		if (StuffUnit.Key.Contains(VehicleDB.StuffKey) || StuffUnit.Key.Contains(VehicleDB.BoostKey)) {
			// 座驾核心 的收集判断
			if (PlayerInfo.Instance.GetLevelClearMask (WorldDB.TowerOpenCity, "Boss") == 0) {
				string str = StringHelper.ParseKeyString(Localization.instance.Get("UI_NoOpen_Tower"), (WorldDB.Instance.FindCityIndexByKey(WorldDB.TowerOpenCity)+1).ToString(), 
				                                         Localization.instance.Get("City_" + WorldDB.TowerOpenCity));
				Common.Instance.MsgBox(str, 3f);
			}
			else {
				// For boost keys, the loop stops at the first floor i whose vehicle (i modulo the
				// vehicle count) has a key inside the item key. That floor counts only if
				// TowerLevelMax >= i. With 4 vehicles and a match at i=2 but TowerLevelMax 1,
				// found_index stays -1 and the message names floor 3. For other keys, found_index
				// ends as the highest floor not above TowerLevelMax. With 10 entries and
				// TowerLevelMax 3, it ends as 3.
				int found_index = -1;
				int min_index = int.MaxValue;
				for (int i = 0; i < WorldDB.TowerStarRequire.Length; i ++) {
					if (StuffUnit.Key.Contains(VehicleDB.BoostKey)) {
						if (StuffUnit.Key.Contains(VehicleDB.Instance.Vehicles[i % VehicleDB.Instance.Vehicles.Count].Key)) {
							if (PlayerInfo.Instance.TowerInfos.TowerLevelMax >= i) {
								found_index = i;
							}
							if (i < min_index)
								min_index = i;
							break;
						}
					}
					else {
						if (PlayerInfo.Instance.TowerInfos.TowerLevelMax >= i) {
							found_index = i;
						}
					}
				}
				
				if (found_index == -1) {
					string str = StringHelper.ParseKeyString(Localization.instance.Get("UI_TowerNoCore"), (min_index+1).ToString());
					Common.Instance.MsgBox(str, 3f);
					return;
				}
				else {
					// Enters the "Tower" level of the "Secret" city at the chosen floor.
					PlayerInfo.Instance.CurCity = WorldDB.Instance.FindCityByKey ("Secret");
					PlayerInfo.Instance.CurLevel = WorldDB.Instance.FindLevelByKey (PlayerInfo.Instance.CurCity, "Tower");
					PlayerInfo.Instance.SetTowerLevel(found_index);
					SceneWorld.Instance.ShowFightReady (false);
				}
			}
		}
		else {
			// 其他核心 收集判断
			WorldDB.LevelInfo found_level = null;
			WorldDB.LevelInfo found_level_boss_max = null;
			WorldDB.LevelInfo found_level_lock_min = null;
			// Scans main-mode cities only. A level counts when its loot list holds this exact key
			// and its loot quality is at least the item's rank. Among cleared levels, the last one
			// still playable wins: a non-boss level, or a boss level under BossDayClears clears.
			// Otherwise the last boss level at its cap is kept. Of the uncleared levels, the first
			// one met is kept.
			for (int i = 0; i < WorldDB.Instance.Cities.Count; i ++) {
				WorldDB.CityInfo ci = WorldDB.Instance.Cities[i];
				if (ci.Mode != WorldDB.CityMode.Main)
					continue;

				for (int j = 0; j < ci.Levels.Count; j ++) {
					WorldDB.LevelInfo li = ci.Levels[j];
					foreach (string bp in li.LootBallStuff) {
						if (bp != StuffUnit.Key)
							continue;
						if ((int)li.LootBallStuffQA < StuffUnit.Rank)
							continue;

						if (PlayerInfo.Instance.GetLevelClearMask (ci.Key, li.Key) != 0) {
							if (li.Mode != WorldDB.LevelMode.Boss ||
							    PlayerInfo.Instance.GetLevelClearInfo (ci.Key, li.Key).ClearCount < WorldDB.BossDayClears) {
								found_level = li;
							}
							else {
								found_level_boss_max = li;
							}
						}
						else {
							if (found_level_lock_min == null)
								found_level_lock_min = li;
						}
					}
				}
			}
			
			// Prefers a playable level and falls back to a capped boss level only when no playable
			// level exists.
			if (found_level == null && found_level_boss_max != null)
				found_level = found_level_boss_max;
			
			if (found_level != null) {
				PlayerInfo.Instance.CurCity = found_level.Parent;
				PlayerInfo.Instance.CurLevel = found_level;
				SceneWorld.Instance.ShowFightReady (true);
			}
			else if (found_level_lock_min != null) {
				string str = StringHelper.ParseKeyString(Localization.instance.Get("Err_Token_Leak_Ex_2"), 
				                                         (WorldDB.Instance.Cities.IndexOf(found_level_lock_min.Parent)+1).ToString(),
				                                         Localization.instance.Get("City_" + found_level_lock_min.Parent.Key));
				Common.Instance.MsgBox(str, 3f);
			}
		}
	}

	void OnBtnClose () {
		Leave ();
	}
}
