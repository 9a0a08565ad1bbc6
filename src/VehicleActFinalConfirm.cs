/*
 * Dialog for activating a vehicle's final boost, the fourth entry in Boosts, at a GP and core-item
 * cost set in VehicleCfg. UpdateState shows either the active state or the cost and owned count,
 * offering activation only once all earlier boosts are finished. A successful activation takes the
 * costs, marks the vehicle and flies the core sprite to the final icon while the input mask is on.
 * When the flight ends, it refreshes the view, drops the mask and plays the effect and sound.
 */
using UnityEngine;

public class VehicleActFinalConfirm : DialogBase {
	public delegate void DgtGrowUp ();
	public DgtGrowUp OnGrowUp;

	public GameObject PrefabStuffDesc;
	public UISprite UISpriteFinalIcon;
	public UILabel UILabelDesc;
	public UILabel UILabelState;
	public UI_StuffUnit Stuff;
	public UILabel UILabelStuffCount;
	public UILabel UILabelSpend;
	public GameObject RootLackMsg;
	public UIButtonMessage UIBtnMsgAct;
	public UIButtonMessage UIBtnMsgYes;
	public UIButtonMessage UIBtnMsgClose;
	public GameObject PrefabActiveFX;

	public GameObject PrefabFlyStuff;
	GameObject m_stuff_fly;

	public AudioClip AudioClipLevelup;

	VehicleDB.Vehicle VehicleProto;
	PlayerInfo.VehicleInfo VehicleInst;

	public void Create (VehicleDB.Vehicle vehicle) {
		Enter (0f);

		VehicleProto = vehicle;
		// The player's VehicleInfos must already hold an entry for this vehicle key.
		VehicleInst = PlayerInfo.Instance.VehicleInfos[VehicleProto.Key];

		UIBtnMsgAct.target 			= gameObject;
		UIBtnMsgAct.functionName 	= "OnClickActive";
		UIBtnMsgYes.target 			= gameObject;
		UIBtnMsgYes.functionName 	= "OnClickClose";
		UIBtnMsgClose.target 		= gameObject;
		UIBtnMsgClose.functionName 	= "OnClickClose";

		// The fly sprite is created once per dialog and stays hidden until ActiveShow.
		m_stuff_fly = Common.CreateObject (PrefabFlyStuff, gameObject);
		m_stuff_fly.SetActive (false);

		UpdateState ();
	}

	public override void Update () {
		base.Update ();
	}

	void UpdateState () {
		// Index 3 is the final boost, so Boosts needs at least four entries.
		UISpriteFinalIcon.spriteName = VehicleProto.Boosts[3].BType.ToString();
		UISpriteFinalIcon.MakePixelPerfect();
		UILabelDesc.text = VehicleDB.GetBoostDescrib(VehicleProto, 3);
			
		UILabelState.text = Localization.instance.Get (VehicleInst.IsFinalActive ? "Active" : "Inactive");
		if (VehicleInst.IsFinalActive) {
			Stuff.gameObject.SetActive (false);
			UILabelStuffCount.gameObject.SetActive(false);
			RootLackMsg.SetActive (false);
			UIBtnMsgAct.gameObject.SetActive (false);
			UIBtnMsgYes.gameObject.SetActive (true);
		}
		else {
			// Count 0 hides the unit's own count label. The owned/required count is shown
			// separately, for example "2/5".
			Stuff.Create (GetStuffKey(), 0);
			UILabelStuffCount.text = PlayerInfo.Instance.GetStuffCount(GetStuffKey()) + "/" + VehicleCfg.Inst.VehicleBoostSpendExStuff.ToString();
			UILabelSpend.text = VehicleCfg.Inst.VehicleBoostSpendExGP.ToString();
			// The spend label turns red when GP is short and otherwise keeps its prefab color.
			UILabelSpend.color = PlayerInfo.Instance.GP >= VehicleCfg.Inst.VehicleBoostSpendExGP ? UILabelSpend.color : Color.red;
			// Activation is offered only when every earlier boost is finished. Otherwise the lack
			// message shows, with the Yes button to close.
			RootLackMsg.SetActive (!VehicleDB.Instance.IsAllBoostFinish (VehicleInst.Key));
			UIBtnMsgAct.gameObject.SetActive (VehicleDB.Instance.IsAllBoostFinish (VehicleInst.Key));
			UIBtnMsgYes.gameObject.SetActive (!UIBtnMsgAct.gameObject.activeSelf);
		}
	}

	string GetStuffKey () {
		return VehicleDB.BoostKey + VehicleProto.Key + "_0";
	}

	bool DoActive () {
		// GP is checked before the core count, and nothing is deducted unless both checks pass. A
		// shortage of cores opens a UI_StuffDesc in collect mode as a child of this dialog.
		if (PlayerInfo.Instance.GP < VehicleCfg.Inst.VehicleBoostSpendExGP) {
			SceneWorld.Instance.PupopSomeLeak("GP", gameObject);
			return false;
		}

		if (PlayerInfo.Instance.GetStuffCount(GetStuffKey()) < VehicleCfg.Inst.VehicleBoostSpendExStuff) {
			Common.Instance.MsgBox(Localization.instance.Get("UI_LeakStuffCore"), 2f);
			GameObject go = Common.CreateObject (PrefabStuffDesc, gameObject);
			go.GetComponent<UI_StuffDesc>().CreateForCollect (Stuff.Key, Stuff.Rank);
			return false;
		}
		
		PlayerInfo.Instance.GP -= VehicleCfg.Inst.VehicleBoostSpendExGP;
		PlayerInfo.Instance.ModifyStuffCount (GetStuffKey(), -VehicleCfg.Inst.VehicleBoostSpendExStuff);
		PlayerInfo.Instance.SetVehicleFinalAct (VehicleProto.Key, true);

		ActiveShow();
		if (OnGrowUp != null)
			OnGrowUp();

		return true;
	}

	void ActiveShow () {
		m_stuff_fly.SetActive (true);
		// Places the fly sprite at the core icon in this dialog's local space. Its position tween
		// runs from there to the final icon, 10 units back on z. Only the TweenPosition gets the
		// finish callback.
		m_stuff_fly.transform.localPosition = transform.InverseTransformPoint (Stuff.transform.position);
		m_stuff_fly.GetComponentInChildren<UISprite>().spriteName = Stuff.Key;
		m_stuff_fly.GetComponentInChildren<UISprite>().MakePixelPerfect();
		foreach (UITweener tw in m_stuff_fly.GetComponentsInChildren<UITweener>()) {
			if (tw is TweenPosition) {
				TweenPosition tp = tw as TweenPosition;
				tp.from = m_stuff_fly.transform.localPosition + Vector3.back*10;
				tp.to = transform.InverseTransformPoint (UISpriteFinalIcon.transform.position) + Vector3.back*10;
				tp.onFinished = OnStuffFlyFinish;
			}
			tw.Play (true);
			tw.Reset ();
		}

		// Blocks input until OnStuffFlyFinish clears the mask.
		Common.Instance.EnableMask ();
	}

	void OnStuffFlyFinish (UITweener tw) {
		UpdateState ();
		Common.Instance.DisableMask ();
	
		if (PrefabActiveFX != null) {
			Common.CreateObject (PrefabActiveFX, UISpriteFinalIcon.transform.parent.gameObject);
		}

		if (AudioClipLevelup != null) { 
			AudioManager.Instance.Play (AudioClipLevelup, false, false, 1f);
		}

		m_stuff_fly.gameObject.SetActive (false);
	}

	void OnClickActive () {
		// The state is refreshed right after activation and again when the flight finishes.
		if (DoActive ()) {
			UpdateState ();
		}
	}

	void OnClickClose () {
		Leave ();
	}
}
