// Replaces the NGUI 2.x UI kit: UILocalize, puts the current language's text for a key on its label (or sprite).
using System;
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	// The key; when empty, the label's starting text is the key.
	[SerializeField] string key;

	string mLanguage;
	bool mStarted;
	bool mSubscribed;

	/// <summary>
	/// Raised after each Localize().
	/// </summary>
	public event Action<UILocalize> OnLocalizeFinish;

	void Start()
	{
		mStarted = true;
		Subscribe();
		Localize();
	}

	void OnEnable()
	{
		// An object that was hidden while the language changed catches up when shown again.
		if (mStarted && mLanguage != Localization.instance.currentLanguage) Localize();
	}

	void OnDestroy()
	{
		if (mSubscribed) Localization.OnLanguageChange -= OnLanguageChange;
		mSubscribed = false;
	}

	void Subscribe()
	{
		if (mSubscribed) return;
		Localization.OnLanguageChange += OnLanguageChange;
		mSubscribed = true;
	}

	void OnLanguageChange(string language)
	{
		if (this == null || !NGUITools.GetActive(gameObject)) return;
		if (mLanguage != language) Localize();
	}

	/// <summary>
	/// Sets the label's text (or, on a sprite, the sprite name) to the current language's text for the key.
	/// </summary>
	public void Localize()
	{
		Localization loc = Localization.instance;
		UIWidget w = GetComponent<UIWidget>();
		UILabel lbl = w as UILabel;
		UISprite sp = w as UISprite;

		if (string.IsNullOrEmpty(key) && lbl != null) key = lbl.text;
		string val = string.IsNullOrEmpty(key) ? loc.Get(name) : loc.Get(key);

		if (lbl != null)
		{
			lbl.text = val;
		}
		else if (sp != null)
		{
			sp.spriteName = val;
			sp.MakePixelPerfect();
		}
		mLanguage = loc.currentLanguage;

		if (OnLocalizeFinish != null) OnLocalizeFinish(this);
	}
}
