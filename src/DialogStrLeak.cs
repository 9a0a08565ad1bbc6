/*
 * Offers to add 100 to RemainStr for a CP cost taken from LocalDataProvoider.GetStrFillSpend. It
 * shows the cost and, depending on whether the player has enough CP, either the fill button or a
 * button that opens the CP store.
 */
using UnityEngine;


public class DialogStrLeak : DialogBase
{
	public UIButtonMessage	UIBtnMsgFill;
	public UIButtonMessage	UIBtnMsgPay;
	public UIButtonMessage	UIBtnMsgClose;

	public UILabel			UILabelSpend;

	public void Create()
	{		
		UIBtnMsgFill.target			= gameObject;
		UIBtnMsgFill.functionName	= "OnFill";
		
		UIBtnMsgPay.target			= gameObject;
		UIBtnMsgPay.functionName		= "OnPay";

		UIBtnMsgClose.target		= gameObject;
		UIBtnMsgClose.functionName	= "OnClose";			
		
		Refresh();
		
		Enter(0.0f);
	}
	
	void OnDestroy()
	{	
	}

	public override void Update()
	{
		base.Update();
	}
		
	void Refresh()
	{
		UILabelSpend.text	= LocalDataProvoider.GetStrFillSpend().ToString();

		// The two conditions are complementary, so exactly one of the buttons is visible.
		UIBtnMsgPay.gameObject.SetActive(PlayerInfo.Instance.CP < LocalDataProvoider.GetStrFillSpend()); 
		UIBtnMsgFill.gameObject.SetActive(PlayerInfo.Instance.CP >= LocalDataProvoider.GetStrFillSpend()); 
	}

	void OnFill()
	{
		// The check repeats here because CP may change while the dialog is open. The dialog closes
		// in either case.
		if(PlayerInfo.Instance.CP >= LocalDataProvoider.GetStrFillSpend())
		{
			PlayerInfo.Instance.RemainStr += 100;
			PlayerInfo.Instance.CP		-= LocalDataProvoider.GetStrFillSpend();
			PlayerInfo.Instance.StrFillTimes++;
		}
		else {
			UI_PlayerInfo.Instance.HintCP();
		}

		Leave();
	}

	void OnPay()
	{
		SceneWorld.Instance.ShowStore("CP");
	}
	
	void OnClose()
	{
		Leave();
	}
}
