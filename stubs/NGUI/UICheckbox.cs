// Replaces the NGUI 2.x UI kit: UICheckbox, a toggle that a click flips and that reports its changes.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	/// <summary>
	/// The object told of changes; the checkbox's own object when null.
	/// </summary>
	public GameObject eventReceiver;

	/// <summary>
	/// The method called on the receiver with the new state (bool) when the state changes.
	/// </summary>
	public string functionName = "OnActivate";

	[SerializeField] UISprite checkSprite;
	[SerializeField] bool startsChecked = true;

	bool mChecked = true;
	bool mStarted;

	public bool isChecked
	{
		get { return mChecked; }
		set { Set(value); }
	}

	void Awake()
	{
		mChecked = startsChecked;
		if (checkSprite != null) checkSprite.alpha = startsChecked ? 1f : 0f;
	}

	void Start()
	{
		// As NGUI: the starting state is applied as a change, so the receiver hears it once.
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			// Before Start only the starting state is changed.
			mChecked = state;
			startsChecked = state;
			if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mChecked == state) return;

		mChecked = state;
		if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;

		GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName))
			receiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
	}
}
