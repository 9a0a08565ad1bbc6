// Replaces the NGUI 2.x UI kit: Localization, the language tables ("key = value" lines) and the current language.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInst;

	/// <summary>
	/// Raised with the language's name each time a language table is loaded.
	/// </summary>
	public static event Action<string> OnLanguageChange;

	/// <summary>
	/// The language tables offered; each asset is named after its language.
	/// </summary>
	public TextAsset[] languages = new TextAsset[0];

	// The language used when the player has not chosen one (PlayerPrefs "Language").
	[SerializeField] string startingLanguage = "Chinese";

	Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	string mLanguage;
	bool mMadeByKit;   // made by the instance getter because no scene held one

	/// <summary>
	/// The object that holds the language tables: the live one in the scene, else one made for the purpose
	/// (kept across scenes).
	/// </summary>
	public static Localization instance
	{
		get
		{
			if (mInst == null)
			{
				foreach (GameObject go in Host.SceneObjects)
				{
					Localization loc = go.GetComponent<Localization>();
					if (loc != null)
					{
						mInst = loc;
						break;
					}
				}
				if (mInst == null)
				{
					// A scene object even if asked while assets are loading.
					bool loading = Host.LoadingAssets;
					Host.LoadingAssets = false;
					try
					{
						GameObject go = new GameObject("_Localization");
						DontDestroyOnLoad(go);
						mInst = go.AddComponent<Localization>();
						mInst.mMadeByKit = true;
					}
					finally
					{
						Host.LoadingAssets = loading;
					}
				}
			}
			return mInst;
		}
	}

	/// <summary>
	/// The language in use. Setting it loads that language's table -- the asset of that name among
	/// languages, else Resources "Localization/NAME" -- keeps the choice in PlayerPrefs "Language" and
	/// raises OnLanguageChange. The first read loads the player's chosen (or the starting) language.
	/// </summary>
	public string currentLanguage
	{
		get
		{
			EnsureLoaded();
			return mLanguage;
		}
		set
		{
			if (string.IsNullOrEmpty(value) || mLanguage == value) return;
			Load(value);
		}
	}

	void Awake()
	{
		if (mInst == null || mInst == this)
		{
			mInst = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (mInst.mMadeByKit && !mMadeByKit)
		{
			// A scene's own holder (with its language list) replaces the one made for lack of it.
			Destroy(mInst.gameObject);
			mInst = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			// One table holder is kept across scenes; a scene's own copy gives way to it.
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		if (mInst == this) mInst = null;
	}

	void Start()
	{
		EnsureLoaded();
	}

	/// <summary>
	/// The text of the key in the current language, or the key itself where the table has no text for it.
	/// </summary>
	public string Get(string key)
	{
		EnsureLoaded();
		if (key == null) return null;
		string val;
		return mDictionary.TryGetValue(key, out val) ? val : key;
	}

	/// <summary>
	/// Whether the current language's table has a text for the key.
	/// </summary>
	public bool Has(string key)
	{
		EnsureLoaded();
		return key != null && mDictionary.ContainsKey(key);
	}

	// Loads the player's chosen language, or the starting one, if no table is loaded yet.
	void EnsureLoaded()
	{
		if (mLanguage != null) return;
		string lang = PlayerPrefs.HasKey("Language") ? PlayerPrefs.GetString("Language") : null;
		if (string.IsNullOrEmpty(lang)) lang = startingLanguage;
		if (string.IsNullOrEmpty(lang)) lang = "Chinese";
		Load(lang);
	}

	void Load(string language)
	{
		TextAsset asset = null;
		if (languages != null)
		{
			foreach (TextAsset t in languages)
			{
				if (t != null && t.name == language)
				{
					asset = t;
					break;
				}
			}
		}
		if (asset == null) asset = Resources.Load("Localization/" + language) as TextAsset;
		if (asset == null) Debug.Log("Localization: no table for the language " + language);

		// A language without a table still becomes current: every text then shows its key.
		mDictionary = asset != null ? Parse(asset.text) : new Dictionary<string, string>();
		mLanguage = language;
		PlayerPrefs.SetString("Language", language);

		if (OnLanguageChange != null) OnLanguageChange(language);
	}

	// Reads "key = value" lines. Blank lines and lines starting with "//" are skipped; a literal \n in a
	// value is a line break.
	static Dictionary<string, string> Parse(string text)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		if (string.IsNullOrEmpty(text)) return dict;
		if (text[0] == '\uFEFF') text = text.Substring(1);

		foreach (string raw in text.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			if (line.Length == 0 || line.StartsWith("//", StringComparison.Ordinal)) continue;
			int eq = line.IndexOf('=');
			if (eq <= 0) continue;
			string key = line.Substring(0, eq).Trim();
			if (key.Length == 0) continue;
			dict[key] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		return dict;
	}
}
