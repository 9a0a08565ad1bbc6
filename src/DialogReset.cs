/*
 * Offers a confirm dialog with three choices. One resets progress but carries over purchased
 * currency and the language. One wipes the player record entirely. The third closes the dialog.
 * Both reset paths unload achievements and reload the Start scene.
 */
using UnityEngine;

public class DialogReset : DialogBase
{
	public static DialogReset Instance;

	public UIButtonMessage		UIBtnMsgReset;
	public UIButtonMessage		UIBtnMsgDestroy;
	public UIButtonMessage		UIBtnMsgCancel;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	void Start()
	{
		UIBtnMsgReset.target		= gameObject;
		UIBtnMsgReset.functionName	= "OnClickReset";

		UIBtnMsgDestroy.target		= gameObject;
		UIBtnMsgDestroy.functionName= "OnClickDestroy";

		UIBtnMsgCancel.target		= gameObject;
		UIBtnMsgCancel.functionName	= "OnClickCancel";

		Enter(0.0f);
	}


	public override void Update()
	{
		base.Update();
	}

	void OnClickReset()
	{
		// Purchased amounts and the language must be read before PlayerInfo.New() replaces the
		// instance, otherwise they would come from the fresh record.
		int _gp = PlayerInfo.Instance.BuyGP;
		int _cp = PlayerInfo.Instance.BuyCP;
		int _key = PlayerInfo.Instance.BuyMagicKey;
		string _lang = Localization.instance.currentLanguage;

		PlayerInfo.New();
		// Only positive amounts are written back, so a fresh record keeps its defaults when
		// nothing was bought.
		if(_gp > 0)
			PlayerInfo.Instance.CacheSetInt("GP",_gp);
		if(_cp > 0)
			PlayerInfo.Instance.CacheSetInt("CP",_cp);
		if(_key > 0)
			PlayerInfo.Instance.CacheSetInt("MagicKey",_key);

		PlayerPrefs.SetString("Language",_lang);

		Common.Instance.UnLoadAchieve();
		Common.Instance.LoadSceneTranslate("Start");
	}
	
	
	void OnClickDestroy()
	{	
		PlayerInfo.New();
		Common.Instance.UnLoadAchieve();
		Common.Instance.LoadSceneTranslate("Start");
	}


	void OnClickCancel()
	{
		Leave();
	}
}
