/*
 * Update prompt whose buttons are wired in Start. Update leaves the dialog and opens the app store
 * through HTTPServer. Cancel goes on into the game without calling Leave.
 */
using UnityEngine;

public class UI_VersionMsg : DialogBase {

	public UIButtonMessage UIBtnMsgUpdate;
	public UIButtonMessage UIBtnMsgCancel;

	void Start () {
		Enter(0f);
		
		UIBtnMsgUpdate.target 		= gameObject;
		UIBtnMsgUpdate.functionName	= "OnVersionUpdate";
		UIBtnMsgCancel.target 		= gameObject;
		UIBtnMsgCancel.functionName = "OnCancel";
	}

	void OnDestroy () {
	}

	void OnVersionUpdate () {
		Leave ();
		
		HTTPServer.Instance.OpenAppStore ();
	}

	void OnCancel () {
		SceneStart.Instance.EnterGame ();
	}
}
