/*
 * Confirmation dialog for spending a currency. Create calls Enter, shows the message, the currency
 * sprite and the amount, and wires both buttons by method name. Confirm checks the balance for
 * "GP", "CP", "Key" or "Str". If it is short, a popup is opened and the dialog stays open;
 * otherwise the amount is deducted, OnConfirm is raised and the dialog leaves. Cancel raises
 * OnCancel and leaves.
 */
using UnityEngine;

public class UI_SpendConfirm : DialogBase {

	public delegate void DgtConfirm();
	public delegate void DgtCancel();

	public DgtConfirm OnConfirm;
	public DgtCancel OnCancel;
	
	public UILabel UILabelMsg;
	public UISprite UISpriteSpendKey;
	public UILabel UILabelSpendValue;

	public UIButtonMessage UIBtnMsgConfirm;
	public UIButtonMessage UIBtnMsgCancel;

	private string m_spend_key;
	private int m_spend_value;

	public void Create (
		string msg,
		string spend_key,
		int spend_value){


		Enter();

		m_spend_key = spend_key;
		m_spend_value = spend_value;
			
		UILabelMsg.text = msg;

		// The spend key is also the sprite name, so it must match an existing sprite.
		UISpriteSpendKey.spriteName = spend_key;
		UISpriteSpendKey.MakePixelPerfect ();

		UILabelSpendValue.text = spend_value.ToString();

		UIBtnMsgConfirm.target = gameObject;
		UIBtnMsgConfirm.functionName = "OnBtnConfirm";
		
		UIBtnMsgCancel.target = gameObject;
		UIBtnMsgCancel.functionName = "OnBtnCancel";


	}

	public override void Update () {
		base.Update();

	}

	void OnBtnConfirm () {

		// Keys are compared exactly and case-sensitively; a key matching none of the four deducts
		// nothing but still confirms.
		if (m_spend_key == "GP") {

			if (PlayerInfo.Instance.GP < m_spend_value){
				SceneWorld.Instance.PupopSomeLeak("GP", gameObject);
				// Returning here skips OnConfirm and Leave, so the dialog remains open over the
				// shortage popup.
				return;
			}else
			{
				PlayerInfo.Instance.GP-=(m_spend_value);
			}


		}

		if (m_spend_key == "CP") {
			if (PlayerInfo.Instance.CP < m_spend_value){
				SceneWorld.Instance.PupopSomeLeak("CP", gameObject);
				return;
			}else{
				PlayerInfo.Instance.CP-=(m_spend_value);
			}

		}	
		
		if (m_spend_key == "Key") {
			if (PlayerInfo.Instance.MagicKey < m_spend_value){
				SceneWorld.Instance.PupopSomeLeak("Key", gameObject);
				return;
			}else{
				PlayerInfo.Instance.MagicKey-=(m_spend_value);
			}
		}	
		if (m_spend_key == "Str") {
			if (PlayerInfo.Instance.RemainStr < m_spend_value){

				SceneWorld.Instance.PupopStrLeak();
				
				return;
			}else{
				PlayerInfo.Instance.RemainStr-=(m_spend_value);
			}
		}	

		// Raised after the deduction, so the handler sees the reduced balance.
		if (OnConfirm != null)
			OnConfirm ();

		Leave ();
	}
	
	void OnBtnCancel () {

		if (OnCancel != null)
			OnCancel ();

		Leave ();
	}

}
