/*
 * Offers a charge button that calls ShowStore with "CP" without closing this dialog, and a close
 * button that leaves.
 */
using UnityEngine;

public class DialogChargeForClear : DialogBase 
{
	public UIButtonMessage UIBtnMsgCharge;
	public UIButtonMessage UIBtnMsgClose;
	
	public void Create()
	{
		UIBtnMsgCharge.target = this.gameObject;
		UIBtnMsgCharge.functionName = "OnCharge";
		
		UIBtnMsgClose.target = this.gameObject;
		UIBtnMsgClose.functionName = "OnClose";
		
		Enter(0);
	}
	
	void OnDestroy()
	{
	}
	
	public override void Update()
	{
		base.Update ();
	}
	
	void OnCharge()
	{
		SceneWorld.Instance.ShowStore("CP");
	}
	
	void OnClose()
	{
		this.Leave ();
	}
}
