/*
 * Drives the story dialogs on the world map and in levels, and the on-screen highlights that
 * follow them. Static events feed it scene transitions, footstep updates, dialog entries and level
 * clears. Each event may create a UI_HeroDialog and write a PlayerPrefs flag, and attaches a close
 * handler that masks a button, sets a boost flag or unlocks a hero. State is handed between
 * handlers in fields: the footstep handler stores the city and level or the vehicle key, and the
 * close handlers read them; a level clear stores a vehicle key that the next world-map entry uses.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tutorial_HeroDialog : TutorialBase
{
	public GameObject PrefabDialog;
	public GameObject PrefabHeroUnlock;
	public GameObject PrefabTakeConfirm;
	public GameObject PrefabUnlockTitle;
	public GameObject PrefabUnlockVehicle;

	/// <summary>
	/// Last footstep where both city and level were non-empty; OnDialogOver_Normal uses the pair to
	/// look up a matching hero unlock.
	/// </summary>
	private string m_cur_city=string.Empty;
	private string m_cur_level=string.Empty;
	/// <summary>
	/// Secret-entity key chosen in the JT/JM/WS footstep branch, read by OnVehicleFindDialogOver to
	/// pick which item to highlight.
	/// </summary>
	private string m_vehicle_for_find = string.Empty;
	/// <summary>
	/// Set by OnLevelClear, then consumed and reset to empty on the next DialogWorld entry.
	/// </summary>
	private string m_just_clear_vehicle = string.Empty;

	// Use this for initialization
	void Start () {
		// Each subscription here is removed in OnDestroy; removing a freshly built delegate works
		// because delegates compare equal by target and method, and it stops the static events
		// from calling a destroyed component.
		SceneTranslator.OnStaticLeaveFinish+=new SceneTranslator.DgtLeaveFinish(OnTransLeaved);
		PlayerInfo.OnFootStepUpdate+=new PlayerInfo.DgtFootStepUpdate(OnFootStepUpdate);
		DialogBase.OnStaticEnter+=new DialogBase.DgtEnter(OnDlgWorldEnter);
		PlayerInfo.OnLevelClear+=new PlayerInfo.DgtLevelClear(OnLevelClear);
	}
	
	void OnDestroy() {
		SceneTranslator.OnStaticLeaveFinish-=new SceneTranslator.DgtLeaveFinish(OnTransLeaved);
		PlayerInfo.OnFootStepUpdate-=new PlayerInfo.DgtFootStepUpdate(OnFootStepUpdate);
		DialogBase.OnStaticEnter-=new DialogBase.DgtEnter(OnDlgWorldEnter);
		PlayerInfo.OnLevelClear-=new PlayerInfo.DgtLevelClear(OnLevelClear);
	}

	void OnTransLeaved() {
		// The flag is written as soon as the dialog is created, not when it closes, so the
		// overture is offered only once even if it is cut short.
		if(Application.loadedLevelName=="World" && PlayerPrefs.GetInt("Turtorial_Overture",0)==0) {
			GameObject go=Common.CreateObject(PrefabDialog,GUILayerAnchor.Instance.gameObject);
			go.GetComponent<UI_HeroDialog>().Build("Overture",1);
			go.GetComponent<UI_HeroDialog>().OnOver+=new UI_HeroDialog.DgtOver(OnOvertureDialogOver);

			PlayerPrefs.SetInt("Turtorial_Overture",1);
		}
	}

	void OnDlgWorldEnter(DialogBase dlg) {
		if(!(dlg is DialogWorld)) return;

		// The unlock popup appears at most once per vehicle key, while the pending key is cleared
		// whether or not the popup was shown.
		if(m_just_clear_vehicle!=string.Empty) {
			if(PlayerPrefs.GetInt("Turtorial_VehicleUnlock_"+m_just_clear_vehicle,0)==0) {
				GameObject go=Common.CreateObject(PrefabUnlockVehicle,SceneWorld.Instance.CurContent);
				go.GetComponent<UI_UnlockVehicle>().Create(m_just_clear_vehicle);

				PlayerPrefs.SetInt("Turtorial_VehicleUnlock_"+m_just_clear_vehicle,1);
			}
			m_just_clear_vehicle=string.Empty;
		}

		// A non-zero Turtorial_VehicleClue acts as a one-shot request: it shows VehicleFind once
		// and is reset to 0 straight away.
		if(PlayerPrefs.GetInt("Turtorial_VehicleClue",0)!=0) {
			GameObject go=Common.CreateObject(PrefabDialog,GUILayerAnchor.Instance.gameObject);
			go.GetComponent<UI_HeroDialog>().Build("VehicleFind",1);

			PlayerPrefs.SetInt("Turtorial_VehicleClue",0);
		}

		// Needs a non-zero clear mask for HLG Boss and Turtorial_End still at 0; when the dialog
		// closes, OnEndDialogOver starts the ending.
		if(PlayerPrefs.GetInt("Turtorial_End",0)==0 && PlayerInfo.Instance.GetLevelClearMask("HLG","Boss")!=0) {
			GameObject go=Common.CreateObject(PrefabDialog,GUILayerAnchor.Instance.gameObject);
			go.GetComponent<UI_HeroDialog>().Build("End",1);
			go.GetComponent<UI_HeroDialog>().OnOver+=new UI_HeroDialog.DgtOver(OnEndDialogOver);

			PlayerPrefs.SetInt("Turtorial_End",1);
		}
	}


	void OnFootStepUpdate(string city,string level) {
		if(city=="XL" && level==string.Empty) {
			GameObject go=Common.CreateObject(PrefabDialog,GUILayerAnchor.Instance.gameObject);
			go.GetComponent<UI_HeroDialog>().Build("ActivityFind",1);

			PlayerPrefs.SetInt("Turtorial_ActivityFind",1);
		}

		if(city=="YC" && level==string.Empty) {
			GameObject go=Common.CreateObject(PrefabDialog,GUILayerAnchor.Instance.gameObject);
			go.GetComponent<UI_HeroDialog>().Build("PetFind",1);
			go.GetComponent<UI_HeroDialog>().OnOver+=new UI_HeroDialog.DgtOver(OnEndDialogPet);

			PlayerPrefs.SetInt("Turtorial_PetFind",1);
		}

		// The three cities share one VehicleFind dialog, and the inner checks pick the key to
		// highlight and the city to center on; for example, JT stores DL and centers on YC.
		if((city=="JT" && level==string.Empty) ||
			(city=="JM" && level==string.Empty) || 
			(city=="WS" && level==string.Empty)) {
			GameObject go=Common.CreateObject(PrefabDialog,GUILayerAnchor.Instance.gameObject);
			go.GetComponent<UI_HeroDialog>().Build("VehicleFind",1);
			go.GetComponent<UI_HeroDialog>().OnOver+=new UI_HeroDialog.DgtOver(OnVehicleFindDialogOver);

			PlayerPrefs.SetInt("Turtorial_VehicleFind",1);

			if(city=="JT") {
				m_vehicle_for_find="DL";
				DialogWorld.Instance.CenterCity("YC");
			}
			if(city=="JM") {
				m_vehicle_for_find="JY";
				DialogWorld.Instance.CenterCity("BH");
			}

			if(city=="WS") {
				m_vehicle_for_find="CT";
				DialogWorld.Instance.CenterCity("HLK");
			}
		}

		if(city=="BH" && level==string.Empty) {
			GameObject go=Common.CreateObject(PrefabDialog,GUILayerAnchor.Instance.gameObject);
			go.GetComponent<UI_HeroDialog>().Build("TowerFind",1);
			go.GetComponent<UI_HeroDialog>().OnOver+=new UI_HeroDialog.DgtOver(OnTowerFindDialogOver);

			PlayerPrefs.SetInt("Turtorial_TowerFind",1);
			DialogWorld.Instance.CenterCity("JM");
		}

		// Only footsteps carrying both a city and a level go on to update the stored pair and to
		// the level dialogs.
		if(city==string.Empty || level==string.Empty) return;


		m_cur_city=city; m_cur_level=level;

		// Four THD levels have their own close handlers. Any other level gets a dialog only if its
		// localization key exists; for example, THD level 02 checks Dialog_Level_THD_02_1 and then
		// builds Level_THD_02.
		if(city=="THD" && level=="01") {
			GameObject go=Common.CreateObject(PrefabDialog,GUILayerAnchor.Instance.gameObject);
			go.GetComponent<UI_HeroDialog>().Build("Level_THD_01",1);
			go.GetComponent<UI_HeroDialog>().OnOver+=new UI_HeroDialog.DgtOver(OnDialogOver_THD_01);

			PlayerPrefs.SetInt("Turtorial_Level_THD_01",1);
		}else if(city=="THD" && level=="04") {
			GameObject go=Common.CreateObject(PrefabDialog,GUILayerAnchor.Instance.gameObject);
			go.GetComponent<UI_HeroDialog>().Build("Level_THD_04",1);
			go.GetComponent<UI_HeroDialog>().OnOver+=new UI_HeroDialog.DgtOver(OnDialogOver_THD_04);

			PlayerPrefs.SetInt("Turtorial_Level_THD_04",1);
		}else if(city=="THD" && level=="05") {
			GameObject go=Common.CreateObject(PrefabDialog,GUILayerAnchor.Instance.gameObject);
			go.GetComponent<UI_HeroDialog>().Build("Level_THD_05",1);
			go.GetComponent<UI_HeroDialog>().OnOver+=new UI_HeroDialog.DgtOver(OnDialogOver_THD_05);

			PlayerPrefs.SetInt("Turtorial_Level_THD_05",1);
		}else if(city=="THD" && level=="07") {
			GameObject go=Common.CreateObject(PrefabDialog,GUILayerAnchor.Instance.gameObject);
			go.GetComponent<UI_HeroDialog>().Build("Level_THD_07",1);
			go.GetComponent<UI_HeroDialog>().OnOver+=new UI_HeroDialog.DgtOver(OnDialogOver_THD_07);

			PlayerPrefs.SetInt("Turtorial_Level_THD_07",1);
		}else if(Localization.instance.Has("Dialog_Level_"+city+"_"+level+"_1")) {
			GameObject go=Common.CreateObject(PrefabDialog,GUILayerAnchor.Instance.gameObject);
			go.GetComponent<UI_HeroDialog>().Build("Level_"+city+"_"+level,1);
			go.GetComponent<UI_HeroDialog>().OnOver+=new UI_HeroDialog.DgtOver(OnDialogOver_Normal);

			PlayerPrefs.SetInt("Turtorial_Level_"+city+"_"+level,1);
		}else {
			// With no dialog for the level, this does the same reset and fight-ready step that
			// OnDialogOver_Normal does when no hero matches.
			PlayerInfo.Instance.CurLevel=PlayerInfo.Instance.ClearProgLevel;
			SceneWorld.Instance.ShowFightReady(false);
		}
	}

	/// <summary>
	/// Takes the first HeroUnlockInfos entry whose City and Level equal the stored footstep. A
	/// match unlocks that hero and shows its first-show popup instead of the fight-ready panel.
	/// </summary>
	void OnDialogOver_Normal(UI_HeroDialog dlg) {
		string hero=string.Empty;
		foreach(KeyValuePair<string,LocalDataProvoider.HeroUnlockInfo> kvpair in LocalDataProvoider.HeroUnlockInfos) {
			if(kvpair.Value.City==m_cur_city && kvpair.Value.Level==m_cur_level) {
				hero=kvpair.Key;
				break;
			}
		}

		PlayerInfo.Instance.CurLevel=PlayerInfo.Instance.ClearProgLevel;

		if(hero!=string.Empty) {
			PlayerInfo.Instance.UnlockHero(hero);
			GameObject go=Common.CreateObject(PrefabHeroUnlock,GUILayerAnchor.Instance.gameObject);
			go.GetComponent<UI_HeroFirstShow>().Create(PartnerDB.Instance.FindPartnerByBall(hero));
		}else {
			SceneWorld.Instance.ShowFightReady(false);
		}
	}

	void OnOvertureDialogOver(UI_HeroDialog dlg) {
		// CurContent must hold a DialogWorld with a THD city item at this point, because the
		// result is used directly.
		ItemCity item=SceneWorld.Instance.CurContent.GetComponent<DialogWorld>().FindItemCity("THD");
		Common.Instance.EnableMask(item.GetComponentInChildren<UIButton>(),Color.black,0.25f);
	}

	void OnEndDialogOver(UI_HeroDialog dlg) {
		SceneWorld.Instance.ShowEnding();
	}

	void OnEndDialogPet(UI_HeroDialog dlg) {
		Pet pet=SceneWorld.Instance.GetComponentInChildren<Pet>();
		if(pet!=null) {
			Common.Instance.EnableMask(pet.GetComponent<UIButton>(),Color.black,0.25f);
		}
	}

	void OnVehicleFindDialogOver(UI_HeroDialog dlg) {
		ItemScretEtt item=DialogWorld.Instance.FindSecretEtt(m_vehicle_for_find);
		if(item!=null) {
			Common.Instance.EnableMask(item.GetComponentInChildren<UIButton>(),Color.black,0.25f);
		}
	}

	void OnTowerFindDialogOver(UI_HeroDialog dlg) {
		ItemSkyTower item=DialogWorld.Instance.GetComponentInChildren<ItemSkyTower>();
		if(item!=null) {
			Common.Instance.EnableMask(item.GetComponentInChildren<UIButton>(),Color.black,0.25f);
		}
	}

	void OnDialogOver_THD_01(UI_HeroDialog dlg) {
		// CurContent must hold a DialogCity that contains level 01 when this dialog closes.
		ItemLevel item=SceneWorld.Instance.CurContent.GetComponent<DialogCity>().FindItemLevel("01");
		Common.Instance.EnableMask(item.GetComponentInChildren<UIButton>(),Color.black,0.25f);
	}

	/// <summary>
	/// The THD 04, 05 and 07 dialogs each turn on one PlayerInfo boost flag when they close.
	/// </summary>
	void OnDialogOver_THD_04(UI_HeroDialog dlg) {
		PlayerInfo.Instance.IsBoostHeroUnlock=true;
	}

	void OnDialogOver_THD_05(UI_HeroDialog dlg) {
		PlayerInfo.Instance.IsBoostVehicleUnlock=true;
	}

	void OnDialogOver_THD_07(UI_HeroDialog dlg) {
		PlayerInfo.Instance.IsBoostAideUnlock=true;
	}

	void OnLevelClear(string city,string level,int star_mask,int star_mask_prev) {
		// Only Secret clears whose level key is found in VehicleDB are remembered; the unlock
		// popup waits for the next DialogWorld entry.
		if(city=="Secret" && VehicleDB.Instance.FindVehicle(level)!=null) {
			m_just_clear_vehicle=level;
		}
	}
}
