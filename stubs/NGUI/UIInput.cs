// Replaces the NGUI 2.x UI kit: UIInput, a text field shown through its label.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	[SerializeField] UILabel label;

	string mText = "";
	string mDefaultText;
	bool mInit;

	/// <summary>
	/// The text typed in (empty at first); the label shows it, or its own starting text while it is empty.
	/// </summary>
	public string text
	{
		get { return mText; }
		set
		{
			Init();
			mText = value ?? "";
			if (label != null) label.text = mText.Length == 0 ? mDefaultText : mText;
		}
	}

	void Awake()
	{
		Init();
	}

	void Init()
	{
		if (mInit) return;
		mInit = true;
		if (label == null) label = GetComponentInChildren<UILabel>();
		mDefaultText = label != null ? label.text : "";
	}
}
