using UnityEngine;

/// <summary>
/// Options screen that SceneWorld.ShowAdditive opens: music and sound switches, and the ways on to
/// the language list, the reset prompt and the rating page. Each switch is checked while its
/// sound is on. The language list returns here through ShowAdditive.
/// </summary>
public class DialogOther : DialogBase
{
	public GameObject			PrefabDlgReset;

	public UICheckbox			UICBMusic;
	public UICheckbox			UICBSound;

	public UIButtonMessage		UIBtnMsgLanguage;
	public UIButtonMessage		UIBtnMsgReset;
	public UIButtonMessage		UIBtnMsgEvaluate;

	public void Create()
	{
		// The switches take their state before they get a receiver, so setting them sends nothing.
		Refresh();

		UICBMusic.eventReceiver		= gameObject;
		UICBMusic.functionName		= "OnCheckMusic";

		UICBSound.eventReceiver		= gameObject;
		UICBSound.functionName		= "OnCheckSound";

		UIBtnMsgLanguage.target		= gameObject;
		UIBtnMsgLanguage.functionName	= "OnClickLanguage";

		UIBtnMsgReset.target		= gameObject;
		UIBtnMsgReset.functionName	= "OnClickReset";

		UIBtnMsgEvaluate.target		= gameObject;
		UIBtnMsgEvaluate.functionName	= "OnClickEvaluate";
	}

	public override void Update()
	{
		base.Update();
	}

	void Refresh()
	{
		UICBMusic.isChecked = AudioManager.Instance.EnableMusic;
		UICBSound.isChecked = AudioManager.Instance.EnableSound;
	}

	void OnCheckMusic()
	{
		AudioManager.Instance.EnableMusic = UICBMusic.isChecked;
	}

	void OnCheckSound()
	{
		AudioManager.Instance.EnableSound = UICBSound.isChecked;
	}

	void OnClickLanguage()
	{
		SceneWorld.Instance.ShowLanguage();
	}

	void OnClickReset()
	{
		// DialogReset sets up its own buttons and enters in Start; one prompt at a time.
		if (DialogReset.Instance == null)
		{
			Common.CreateObject(PrefabDlgReset, gameObject);
		}
	}

	void OnClickEvaluate()
	{
		SceneWorld.Instance.ShowEvaluate();
	}
}
