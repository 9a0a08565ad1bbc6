/*
 * Dialog that unlocks the pet either through a fixed number of timed feedings paid in GP, or at
 * once with CP. Refresh decides which widgets show, based on PlayerInfo's unlock flag and the feed
 * cooldown. Update ticks the countdown text every frame and calls Refresh once the cooldown
 * reaches zero, which brings back the feed button.
 */
using UnityEngine;
using System;

public class UI_UnlockPet : DialogBase {

	public UILabel UILabelFeedMsg;
	public UILabel UILabelFeedProg;
	public UILabel UILabelFeedRemain;
	public UILabel UILabelFeedAlarm;
	public UILabel UILabelUnlockExpGP;
	public UILabel UILabelUnlockExpKey;

	public UIButtonMessage UIBtnMsgClose;
	public UIButtonMessage UIBtnMsgFeed;
	public UIButtonMessage UIBtnMsgUnlock;

	public GameObject RootExpGPUnlock;
	public GameObject RootExpKeyUnlock;
	
	/// <summary>
	/// Wires the buttons, opens the dialog and draws the first state. Call it once after
	/// instantiating the dialog.
	/// </summary>
	public void Create () {
		UIBtnMsgClose.target 		= gameObject;
		UIBtnMsgClose.functionName 	= "OnClickClose";
		UIBtnMsgFeed.target 		= gameObject;
		UIBtnMsgFeed.functionName 	= "OnClickFeed";
		UIBtnMsgUnlock.target 		= gameObject;
		UIBtnMsgUnlock.functionName = "OnClickUnlock";

		Enter(0f);

		Refresh();
	}

	void OnDestroy () {
	}

	public override void Update () {
		base.Update ();

		// Counts down only while the remaining-time label is visible and the pet is still locked.
		if (UILabelFeedRemain.gameObject.activeSelf && !PlayerInfo.Instance.PetUnlock) {
			int sec_remain = PlayerInfo.Instance.PetFeedRemainSec;
			if (sec_remain > 0) {
				// Formats the remaining seconds as hh:mm:ss. For example, 3725 becomes "01:02:05".
				string ss = String.Format("{0:D2}",(sec_remain / 3600)) + ":" + String.Format("{0:D2}", (sec_remain%3600)/60) + ":" + String.Format("{0:D2}", (sec_remain%60));
				UILabelFeedRemain.text = StringHelper.ParseKeyString (Localization.instance.Get ("UI_PetRemain"), ss);
			}
			else
				Refresh ();

		}
	}

	void Refresh () {

		if (PlayerInfo.Instance.PetUnlock) {
			//onFetch
			UIBtnMsgFeed.gameObject.SetActive(false);
			UIBtnMsgUnlock.gameObject.SetActive(false);
			UILabelFeedAlarm.gameObject.SetActive(false);
			RootExpKeyUnlock.SetActive(false);
			RootExpGPUnlock.SetActive(false);

			UILabelFeedMsg.gameObject.SetActive(false);
			UILabelFeedRemain.gameObject.SetActive(true);
			UILabelFeedRemain.text = Localization.instance.Get("UI_PetFetchTip");
			UILabelFeedProg.text = Localization.instance.Get("UI_PetFetchFinish");
		}
		else {
			//normal
			UIBtnMsgFeed.gameObject.SetActive(PlayerInfo.Instance.PetFeedRemainSec == 0);
			RootExpGPUnlock.SetActive(PlayerInfo.Instance.PetFeedRemainSec == 0);
			
			UILabelFeedRemain.gameObject.SetActive(!UIBtnMsgFeed.gameObject.activeSelf);
			UILabelFeedAlarm.gameObject.SetActive(!UIBtnMsgFeed.gameObject.activeSelf);
			UILabelFeedAlarm.text = Localization.instance.Get("UI_PetAlarm");
			UILabelFeedMsg.text = StringHelper.ParseKeyString (Localization.instance.Get("UI_PetFeedMsg"), LocalDataProvoider.PetFeedCount.ToString());
			UILabelFeedProg.text = StringHelper.ParseKeyString (Localization.instance.Get("UI_PetFeedProg"), PlayerInfo.Instance.PetFeedCount.ToString(), LocalDataProvoider.PetFeedCount.ToString());
			
			RootExpKeyUnlock.SetActive(true);
			// The "Key" label shows the CP cost that OnClickUnlock charges.
			UILabelUnlockExpGP.text = "X" + LocalDataProvoider.PetUnlockExpGP.ToString();
			UILabelUnlockExpKey.text = "X" + LocalDataProvoider.PetUnlockExpCP.ToString();
		}
	}

	void OnClickClose () {
		Leave ();
	}

	void OnClickFeed () {
		// Each feeding costs PetUnlockExpGP and records the local time as a string, which starts
		// the cooldown. The pet unlocks when the count reaches PetFeedCount exactly. With
		// PetFeedCount 3, the third feeding unlocks it.
		if (PlayerInfo.Instance.GP >= LocalDataProvoider.PetUnlockExpGP) {
			PlayerInfo.Instance.GP -= LocalDataProvoider.PetUnlockExpGP;
			PlayerInfo.Instance.PetFeedTime = DateTime.Now.ToString();
			PlayerInfo.Instance.PetFeedCount ++;
			if (PlayerInfo.Instance.PetFeedCount == LocalDataProvoider.PetFeedCount) {
				PlayerInfo.Instance.PetUnlock = true;
			}
			Refresh ();
		}
		else {
			SceneWorld.Instance.ShowStore ("GP");
		}
	}

	void OnClickUnlock () {

		// Refresh runs after both branches, so the view updates even when the player is sent to
		// the CP store.
		if (PlayerInfo.Instance.CP >= LocalDataProvoider.PetUnlockExpCP) {
			PlayerInfo.Instance.PetUnlock = true;
			PlayerInfo.Instance.CP -= LocalDataProvoider.PetUnlockExpCP;
		}
		else {
			SceneWorld.Instance.ShowStore ("CP");
		}
		Refresh ();
	}
}
