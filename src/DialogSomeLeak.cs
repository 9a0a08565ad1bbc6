/*
 * Shows an icon for the given key and offers buy or cancel. Buying opens the store with the
 * upper-cased key as its category and then closes the dialog.
 */
using UnityEngine;


public class DialogSomeLeak : DialogBase
{
	public UISprite				UISpriteIcon;

	public UIButtonMessage		UIBtnMsgBuy;
	public UIButtonMessage		UIBtnMsgCancel;

	
	private string				m_key;

	public void Create(string k)
	{
		m_key						= k;
		// The key doubles as the sprite name, so it must name an existing sprite.
		UISpriteIcon.spriteName		= k;
		UISpriteIcon.MakePixelPerfect();		

		UIBtnMsgBuy.target			= gameObject;
		UIBtnMsgBuy.functionName	= "OnClickBuy";

		UIBtnMsgCancel.target		= gameObject;
		UIBtnMsgCancel.functionName	= "OnClickCancel";

		Enter(0.0f);
	}


	public override void Update()
	{
		base.Update();
	}

	void OnClickBuy()
	{
		SceneWorld.Instance.ShowStore(m_key.ToUpper());
		Leave();
	}
		
	void OnClickCancel()
	{
		Leave();
	}
}
