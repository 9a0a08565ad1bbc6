/*
 * Confirmation dialog showing the localized low-fight message. OK runs the OnOK callback, while
 * Cancel and Close both leave.
 */
using UnityEngine;

public class DialogBallLowConfirm : DialogBase
{
	public delegate void DgtOK();

	public DgtOK OnOK;
	public UILabel UILabelMsg;
	
	public UIButtonMessage UIBtnMsgOK;
	public UIButtonMessage UIBtnMsgCancel;
	public UIButtonMessage UIBtnMsgClose;
	
	public void Create()
	{
		UIBtnMsgOK.target = this.gameObject;
		UIBtnMsgOK.functionName = "OnClickOK";
		UIBtnMsgCancel.target = this.gameObject;
		UIBtnMsgCancel.functionName = "OnClickCancel";
		UIBtnMsgClose.target = this.gameObject;
		UIBtnMsgClose.functionName = "OnClickCancel";
		
		UILabelMsg.text = Localization.instance.Get("UI_FightLow");

		
		Enter(0);
	}
	
	public override void Update()
	{
		base.Update();
	}
	
	void OnClickOK()
	{
		// OK does not call Leave, so the dialog stays open unless the callback closes it. With no
		// callback, the click does nothing.
		if (OnOK != null) {
			OnOK();	
		}
	}
	
	void OnClickCancel()
	{
		Leave ();
	}
}
