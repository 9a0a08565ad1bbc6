/*
 * HUD showing GP, CP, magic keys, strength and up to three vehicle buffs. Awake publishes the
 * static Instance. Start fills the labels, wires the buttons to World store popups, subscribes to
 * three PlayerInfo static events and creates icons for the current buffs. OnDestroy undoes the
 * subscriptions and clears Instance. UpdateInfo compares each label's number with PlayerInfo to
 * choose an animation, and Update refreshes the strength bar about once per second.
 */
using UnityEngine;

public class UI_PlayerInfo : MonoBehaviour {

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it refers to the most recently awakened HUD until
	/// that HUD is destroyed.
	/// </summary>
	public static UI_PlayerInfo Instance;

	public UILabel UILabelGP;
	public UILabel UILabelCP;
	public UILabel UILabelKey;

	public UITweener[] TweenGP;
	public UITweener[] TweenCP;
	public UITweener[] TweenKey;

	public UITweener[] TweenGlowGP;
	public UITweener[] TweenGlowCP;
	public UITweener[] TweenGlowKey;
	
	
	public UISprite UISpriteStr;
	public UILabel UILabelStr;

	public NumberModifier NumModiGP;
	public NumberModifier NumModiCP;
	public NumberModifier NumModiKey;

	public AudioClip AudioClipChangeGP;
	public AudioClip AudioClipChangeCP;
	public AudioClip AudioClipChangeKey;

	public UIButtonMessage UIBtnMsgGP;
	public UIButtonMessage UIBtnMsgCP;
	public UIButtonMessage UIBtnMsgKEY;
	public UIButtonMessage UIBtnMsgStr;


	public GameObject RootBuff;
	public GameObject PrefabBuff;


	/// <summary>
	/// Three buff slots. A slot's index also sets its x position (135 per slot), and null marks a
	/// free slot.
	/// </summary>
	private UI_BuffUnit[] m_buffs = new UI_BuffUnit [3];

	/// <summary>
	/// Starts at 0.5, so the first strength refresh happens about 0.5 s after start instead of 1 s.
	/// </summary>
	private float m_refresh_counter=.5f;

	// Use this for initialization
	void Awake () {

		Instance = this;
	
	}
	void Start () {

		UILabelGP.text = PlayerInfo.Instance.GP.ToString();
		UILabelCP.text = PlayerInfo.Instance.CP.ToString();
		UILabelKey.text = PlayerInfo.Instance.MagicKey.ToString ();

		UIBtnMsgGP.target = gameObject;
		UIBtnMsgGP.functionName = "OnClickGP";
		
		UIBtnMsgCP.target = gameObject;
		UIBtnMsgCP.functionName = "OnClickCP";
		
		UIBtnMsgKEY.target = gameObject;
		UIBtnMsgKEY.functionName = "OnClickKEY";

		UIBtnMsgStr.target = gameObject;
		UIBtnMsgStr.functionName = "OnClickStr";

		PlayerInfo.OnInfoUpdate += UpdateInfo;
		PlayerInfo.OnVehicleBuffNew += OnBuffNew;
		PlayerInfo.OnVehicleBuffDel += OnBuffDel;

		
		CheckBuff ();
		
	}

	void OnDestroy () {
		
		PlayerInfo.OnInfoUpdate -= UpdateInfo;
		PlayerInfo.OnVehicleBuffNew -= OnBuffNew;
		PlayerInfo.OnVehicleBuffDel -= OnBuffDel;
		Instance = null;
		
	}
	
	// Update is called once per frame
	void Update () {
		
		m_refresh_counter+=Time.deltaTime;
		if (m_refresh_counter>1){
			
			m_refresh_counter = 0;
			
			string new_content = 
				PlayerInfo.Instance.RemainStr.ToString()+'/'+
				PlayerInfo.Instance.MaxStr.ToString();
			
			// Both branches set the same text, so the label shows "remain/max" either way.
			if (PlayerInfo.Instance.RemainStr != PlayerInfo.Instance.MaxStr){
				

				UILabelStr.text = new_content;
				
			}else {
				
				UILabelStr.text = new_content;
				
			}
			
			// Min caps the fill at 1 when stored strength exceeds the maximum, e.g. 12/10 still
			// fills to 1.
			UISpriteStr.fillAmount = 
				Mathf.Min(1,(float)PlayerInfo.Instance.RemainStr/(float)PlayerInfo.Instance.MaxStr);

			
		}
		
	}
	
	/// <summary>
	/// Each Hint and Glow method enables every tweener in its array, resets it and plays it forward
	/// from the start.
	/// </summary>
	public void HintCP (){
		
		foreach (UITweener tw in TweenCP) {
			tw.enabled = true;
			tw.Reset();
			tw.Play (true);
		}
		
	}
	
	public void HintGP (){

		foreach (UITweener tw in TweenGP) {
			tw.enabled = true;
			tw.Reset();
			tw.Play (true);
		}
	}
	
	public void HintKey (){
		
		foreach (UITweener tw in TweenKey) {
			tw.enabled = true;
			tw.Reset();
			tw.Play (true);
		}
	}

	public void GlowCP (){
		
		foreach (UITweener tw in TweenGlowCP) {
			tw.enabled = true;
			tw.Reset();
			tw.Play (true);
		}
		
	}
	
	public void GlowGP (){
		
		foreach (UITweener tw in TweenGlowGP) {
			tw.enabled = true;
			tw.Reset();
			tw.Play (true);
		}
	}
	
	public void GlowKey (){
		
		foreach (UITweener tw in TweenGlowKey) {
			tw.enabled = true;
			tw.Reset();
			tw.Play (true);
		}
	}

	public void UpdateInfo () {
		
		// The previous value is read back from the label, so the label must hold a plain integer,
		// or int.Parse throws.
		int prev_gp = int.Parse(UILabelGP.text);
		if (prev_gp != PlayerInfo.Instance.GP){

			// A gain plays the glow tweens and calls Modify; a loss plays the hint tweens and
			// calls Set. Either way the change clip plays once.
			if (prev_gp<PlayerInfo.Instance.GP){
				GlowGP();
				NumModiGP.Modify(PlayerInfo.Instance.GP);	
			}
			else{
				HintGP();
				NumModiGP.Set(PlayerInfo.Instance.GP);	
			}


			if (AudioClipChangeGP != null)
				AudioManager.Instance.Play (AudioClipChangeGP, false, true, 1f);

		}
		
		int prev_cp = int.Parse(UILabelCP.text);
		if (prev_cp != PlayerInfo.Instance.CP){
			if (prev_cp<PlayerInfo.Instance.CP){
				GlowCP();
				NumModiCP.Modify(PlayerInfo.Instance.CP);	
			}
			else{
				HintCP();
				NumModiCP.Set(PlayerInfo.Instance.CP);	
			}

			if (AudioClipChangeCP != null)
				AudioManager.Instance.Play (AudioClipChangeCP, false, true, 1f);
		}
		
		int prev_key = int.Parse(UILabelKey.text);
		if (prev_key != PlayerInfo.Instance.MagicKey){

			if (prev_key  <PlayerInfo.Instance.MagicKey){
				GlowKey();
				NumModiKey.Modify(PlayerInfo.Instance.MagicKey);	
			}
			else{
				HintKey();
				NumModiKey.Set(PlayerInfo.Instance.MagicKey);	
			}

			if (AudioClipChangeKey != null)
				AudioManager.Instance.Play (AudioClipChangeKey, false, true, 1f);
		}
		
		
		UISpriteStr.fillAmount = 
			Mathf.Min(1,(float)PlayerInfo.Instance.RemainStr/(float)PlayerInfo.Instance.MaxStr);
		UILabelStr.text = PlayerInfo.Instance.RemainStr.ToString()+'/'+
			PlayerInfo.Instance.MaxStr.ToString();
		
		
		// Green marks strength above the maximum; otherwise white.
		UILabelStr.color = (PlayerInfo.Instance.RemainStr > PlayerInfo.Instance.MaxStr) ? Color.green : Color.white;
	}

	void OnClickGP () {

		SceneWorld.Instance.ShowStore ("GP");

	}
	void OnClickCP () {

		SceneWorld.Instance.ShowStore ("CP");

	}
	void OnClickKEY () {

		SceneWorld.Instance.ShowStore ("KEY");

	}

	void OnClickStr (){

		// At or above the maximum, a 2-second message is shown instead of the strength popup.
		if (PlayerInfo.Instance.RemainStr >= PlayerInfo.Instance.MaxStr) {
			
			Common.Instance.MsgBox (Localization.instance.Get ("UI_StrFull"), 2f);
			
		}else {

			SceneWorld.Instance.PupopStrLeak ();

		}
		
	}

	void CreateBuff (int idx, string k) {

		
		GameObject go = Common.CreateObject (PrefabBuff, RootBuff);
		// Slot 0 sits at x 0, slot 1 at 135 and slot 2 at 270.
		go.transform.localPosition = new Vector3 (135*idx,0,0);
	
		m_buffs [idx] = go.GetComponent <UI_BuffUnit>();
		m_buffs [idx].Create (k);
		
	}
	
	void CheckBuff () {
		int i = 0;
		// Buffs take consecutive slots in dictionary order; only three fit in m_buffs.
		foreach (PlayerInfo.VehicleBuffInfo bi in PlayerInfo.Instance.VehicleBuffInfos.Values) {
			
			
			CreateBuff (i, bi.Key);
			
			i++;
			
		}
	}
	
	void NewBuff (string k) {
		
		// The new buff takes the first free slot; when all three are used, it is not shown.
		for (int i=0; i<m_buffs.Length; i++) {
			
			if (m_buffs[i] == null) {
				
				CreateBuff (i, k);
				break;
				
			}
			
		}
		
	}
	
	
	void DelBuff (string k) {
		
		for (int i=0; i<m_buffs.Length; i++) {
			
			if (m_buffs[i] == null)
				continue;
			
			// Only the first slot with a matching key is cleared. The unit's Leave is called and
			// the slot becomes free for NewBuff.
			if (m_buffs[i].Key == k) {
				
				m_buffs[i].Leave();
				m_buffs [i] = null;
				break;
				
			}
			
		}
	}
	
	void OnBuffNew(string k){
		
		NewBuff (k);
	}
	void OnBuffDel(string k){
		
		DelBuff (k);
	}
	
}
