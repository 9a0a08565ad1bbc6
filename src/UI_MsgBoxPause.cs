/*
 * Pause dialog for a fight. Start wires three buttons and two checkboxes by method name,
 * increments Common.PauseCounter, syncs the widgets and calls Enter. Only Hide, reached through
 * Continue, decrements the counter and calls Leave. Exit and Restart load a scene without touching
 * the counter.
 */
using UnityEngine;

public class UI_MsgBoxPause : DialogBase {

	public UIButtonMessage UIBtnMsgExit;
	public UIButtonMessage UIBtnMsgRestart;
	public UIButtonMessage UIBtnMsgContinue;

	public UILabel UILabelTarget;
	
	public UICheckbox UICBSound;
	public UICheckbox UICBMusic;

	// Use this for initialization
	void Start () {
		UIBtnMsgExit.target = gameObject;
		UIBtnMsgExit.functionName = "OnClickExit";
	
		UIBtnMsgRestart.target = gameObject;
		UIBtnMsgRestart.functionName = "OnClickRestart";

		UIBtnMsgContinue.target = gameObject;
		UIBtnMsgContinue.functionName = "OnClickContinue";
	
		UICBSound.eventReceiver = gameObject;
		UICBSound.functionName = "OnCheckSound";
		
		UICBMusic.eventReceiver = gameObject;
		UICBMusic.functionName = "OnCheckMusic";

		// Paired with the decrement in Hide; any path that closes this dialog without Hide leaves
		// the counter raised.
		Common.Instance.PauseCounter++;

		Refresh ();

		Enter ();

		}
	
	void OnDestroy () {
	
	}

	public override void Update () {
		base.Update ();
	}

	void Refresh () {

		UILabelTarget.text = Localization.instance.Get ("Fight_Target_"+PlayerInfo.Instance.CurLevel.Mode);

		// The checkboxes mean "muted", so they show the inverse of the enabled flags.
		UICBSound.isChecked	= !AudioManager.Instance.EnableSound;
		UICBMusic.isChecked	= !AudioManager.Instance.EnableMusic;
		
	}

	public void Hide () {

		Common.Instance.PauseCounter--;
		Leave();

	}

	void OnCheckSound () {
		// The inversion is reversed here; Refresh then re-reads AudioManager so the checkbox
		// matches the stored flag.
		AudioManager.Instance.EnableSound = !UICBSound.isChecked;
		Refresh ();	
	}

	void OnCheckMusic () {
		AudioManager.Instance.EnableMusic = !UICBMusic.isChecked;
		Refresh ();	
	}

	void OnClickExit () {
		Common.Instance.LoadSceneTranslate ("World");
	}

	void OnClickContinue () {
		Hide ();
	}

	void OnClickRestart (){
	
		// An empty life count sends the player to World with LifeLeak flagged. Unlike the defeat
		// dialog, strength is not checked here.
		if (PlayerInfo.Instance.VehicleInfos [PlayerInfo.Instance.CurVehicle].LifeCount == 0) {
			PlayerInfo.Instance.FRetFlag |= PlayerInfo.FightReturnFlag.LifeLeak;

			Common.Instance.LoadSceneTranslate ("World");
		}else {
			Common.Instance.LoadSceneTranslate ("Fight");
		}
		
	}


}
