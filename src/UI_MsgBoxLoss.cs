/*
 * Shows the defeat dialog after a fight. Start wires four buttons to this object's handlers by
 * method name and shows the two boost buttons only when PlayerInfo reports them unlocked. It then
 * fills the tip label, plays the entry clip and reports a result of 0 for the current city and
 * level to HTTPServer. Each handler loads a scene, and most first set IsJustLoss or FRetFlag on
 * PlayerInfo.
 */
using UnityEngine;

public class UI_MsgBoxLoss : MonoBehaviour {

	public UIButtonMessage UIBtnMsgRestart;
	public UIButtonMessage UIBtnMsgContinue;
	public UIButtonMessage UIBtnMsgBoostHero;
	public UIButtonMessage UIBtnMsgBoostVehicle;
	public UILabel UILabelTip;

	public AudioClip AudioClipEnter;

	// Use this for initialization
	void Start () {
		UIBtnMsgRestart.target = gameObject;	
		UIBtnMsgRestart.functionName = "OnClickRestart";

		UIBtnMsgContinue.target = gameObject;	
		UIBtnMsgContinue.functionName = "OnClickContinue";

		// Hidden boost buttons are still wired below, so they respond if something activates them
		// later.
		UIBtnMsgBoostHero.gameObject.SetActive (PlayerInfo.Instance.IsBoostHeroUnlock);
		UIBtnMsgBoostHero.target = gameObject;	
		UIBtnMsgBoostHero.functionName = "OnClickBoostHero";

		UIBtnMsgBoostVehicle.gameObject.SetActive (PlayerInfo.Instance.IsBoostVehicleUnlock);
		UIBtnMsgBoostVehicle.target = gameObject;	
		UIBtnMsgBoostVehicle.functionName = "OnClickBoostVehicle";

		Refresh ();

		if (AudioClipEnter != null)
			AudioManager.Instance.Play (AudioClipEnter);

		HTTPServer.Instance.UpdateFightResult (
			PlayerInfo.Instance.CurCity.Key,
			PlayerInfo.Instance.CurLevel.Key, 0);

	}

	void OnDestroy () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void Refresh () {
		
		WorldDB.CityInfo city = WorldDB.Instance.FindCityByKey (PlayerInfo.Instance.CurLevel.Parent.Key);
		// IndexOf gives a 0-based position or -1, so the +1 makes a 1-based index. For example,
		// the second city and third level build the key "Tip_2_3".
		int city_idx = WorldDB.Instance.Cities.IndexOf(city) + 1;

		WorldDB.LevelInfo level = WorldDB.Instance.FindLevelByKey(city, PlayerInfo.Instance.CurLevel.Key);
		int level_idx = city.Levels.IndexOf(level) + 1;
		
		string key = "Tip_"+city_idx.ToString()+"_"+level_idx.ToString();
		if (!Localization.instance.Has (key))
			key = "Tip_"+Random.Range(1,4)+"_"+Random.Range(1,9);


		if (!Localization.instance.Has (key)) {
			// When neither key exists, a random partner's function text is shown instead; the int
			// Range upper bound is exclusive, so any index in the list can be picked.
			string key_hero = PartnerDB.Instance.Partners[Random.Range(0, PartnerDB.Instance.Partners.Count)].Key;
			UILabelTip.text = Localization.instance.Get ("Hero_Func_"+key_hero);
		}else {
			string tip_milestone = Localization.instance.Get (key);
			// The localized tip must contain at least one '_'; only the part after the first one
			// is shown, so "A_B" displays "B".
			string[] tip_splits = tip_milestone.Split ('_');
			UILabelTip.text = tip_splits [1];
		}


	}

	void OnClickContinue (){

		// Raised before leaving so PlayerInfo records that the return to World follows a loss.
		PlayerInfo.Instance.IsJustLoss = true;
		Common.Instance.LoadSceneTranslate ("World");

	}

	void OnClickRestart (){
		
		// Restart is refused when the current vehicle has no lives left (LifeLeak is flagged) or
		// when remaining strength is below the level's cost; only otherwise is the fight scene
		// reloaded.
		if (PlayerInfo.Instance.VehicleInfos [PlayerInfo.Instance.CurVehicle].LifeCount == 0) {

			// The |= keeps any flags already set and adds this one.
			PlayerInfo.Instance.FRetFlag |= PlayerInfo.FightReturnFlag.LifeLeak;
			Common.Instance.LoadSceneTranslate ("World");

		}else if (PlayerInfo.Instance.RemainStr < PlayerInfo.Instance.CurLevel.StrSpend) {

			Common.Instance.LoadSceneTranslate ("World");

		}else {

			Common.Instance.LoadSceneTranslate ("fight");

		}

	}
	void OnClickBoostHero (){
		
		PlayerInfo.Instance.IsJustLoss = true;
		// Adds the BoostHero request to FRetFlag without clearing other flags.
		PlayerInfo.Instance.FRetFlag |= PlayerInfo.FightReturnFlag.BoostHero;

		Common.Instance.LoadSceneTranslate ("World");
		
	}
	void OnClickBoostVehicle (){
		
		PlayerInfo.Instance.IsJustLoss = true;
		// Adds the BoostVehicle request to FRetFlag without clearing other flags.
		PlayerInfo.Instance.FRetFlag |= PlayerInfo.FightReturnFlag.BoostVehicle;
		
		Common.Instance.LoadSceneTranslate ("World");
		
	}
}
