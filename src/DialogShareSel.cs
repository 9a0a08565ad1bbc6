/*
 * Builds one share button per entry of Common.ShareCn, laid out 200 units apart, and closes itself
 * once any of them or the close button is clicked.
 */
using UnityEngine;


public class DialogShareSel : DialogBase
{	
	public GameObject		PrefabButtonShare;
	public GameObject		RootHandle;
	
	public UIButtonMessage	UIBtnMsgClose;
	
	
	public void Create()
	{		
		for(int i = 0; i < Common.ShareCn.Length; i++)
		{
			GameObject _go	= Common.CreateObject(PrefabButtonShare,RootHandle);
			// Entry i sits at x = i*200, so the third button is at 400.
			_go.transform.localPosition		= new Vector3(i*200,0,0);
			_go.GetComponent<ButtonShare>().Create(Common.ShareCn[i]);
			_go.GetComponent<ButtonShare>().OnButtonClick	+= OnButtonClick;
		}
		
		UIBtnMsgClose.target		= gameObject;
		UIBtnMsgClose.functionName	= "OnClose";
		
		Enter(0.0f);
	}
	
	public override void Update()
	{
		base.Update();
	}
	
	void Refresh()
	{
		
	}
		
	void OnButtonClick()
	{
		Leave();
	}
	
	void OnClose()
	{
		Leave();
	}
}
