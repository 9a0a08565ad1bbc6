using UnityEngine;

/// <summary>
/// Quit prompt that Common opens on the back key in the World scene: yes quits the game, no closes
/// the prompt. It stays out of the back chain, so while it is open a second back key finds
/// Instance set and quits. Instance is set in Awake and cleared in OnDestroy.
/// </summary>
public class DialogQuit : DialogBase
{
	public static DialogQuit Instance;

	public UIButtonMessage		UIBtnMsgYes;
	public UIButtonMessage		UIBtnMsgNo;

	void Awake()
	{
		Instance = this;
		EnableBackChain = false;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	void Start()
	{
		UIBtnMsgYes.target			= gameObject;
		UIBtnMsgYes.functionName	= "OnClickYes";

		UIBtnMsgNo.target			= gameObject;
		UIBtnMsgNo.functionName		= "OnClickNo";

		Enter(0.0f);
	}

	public override void Update()
	{
		base.Update();
	}

	void OnClickYes()
	{
		Application.Quit();
	}

	void OnClickNo()
	{
		Leave();
	}
}
