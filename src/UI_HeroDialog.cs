/*
 * Shows a scripted conversation one line at a time and steps through consecutive localization
 * entries on each click. Build reads the entry for a session key and index, places the portrait
 * and speech bubble on alternating sides, starts the text tweens, enables the input mask and hooks
 * OnClick to MaskUI.OnStaticClick. Update adds up the time since the last Build, so OnClick can
 * ignore clicks that come in under one second. OnClick unhooks itself, then either calls Build
 * with the next index or destroys the object and raises OnOver when no next entry exists.
 */
using UnityEngine;

public class UI_HeroDialog : MonoBehaviour
{
	public delegate void DgtOver(UI_HeroDialog self);
	public DgtOver OnOver;

	public GameObject RootHero;
	public GameObject RootSay;

	public UITexture UITextureHero;
	public UILabel UILabelSay;
	public UILabel UILabelSayAlt;
	public UILabel UILabelName;

	string m_session_key;
	int m_dlg_idx;

	public UITweener[] TweenSayNormal;
	float m_counter;

	/// <summary>
	/// Starts true and flips on every Build, so successive lines alternate between the two layouts.
	/// </summary>
	bool m_dir_say = true;
	public void Build(string session_key, int dlg_idx)
	{
		m_session_key = session_key;
		m_dlg_idx = dlg_idx;
		string str = Localization.instance.Get("Dialog_" + m_session_key + "_" + m_dlg_idx.ToString());
		// The entry needs at least three underscore-separated tokens: token 0 is a hero key or
		// "NONE", token 1 is a tween flag, and token 2 is the text shown.
		string[] toks = str.Split('_');

		// When m_dir_say is true, the x scale is forced positive and the x position negative; when
		// it is false, both signs are reversed, which mirrors the portrait to the other side.
		RootHero.transform.localScale = new Vector3(m_dir_say ? Mathf.Abs(RootHero.transform.localScale.x) : -Mathf.Abs(RootHero.transform.localScale.x), RootHero.transform.localScale.y, RootHero.transform.localScale.z);
		RootHero.transform.localPosition = new Vector3(m_dir_say ? -Mathf.Abs(RootHero.transform.localPosition.x) : Mathf.Abs(RootHero.transform.localPosition.x), RootHero.transform.localPosition.y, RootHero.transform.localPosition.z);
		RootSay.transform.localPosition = new Vector3(m_dir_say ? -75 : -285, RootSay.transform.localPosition.y, RootSay.transform.localPosition.z);
		UILabelName.transform.localPosition = new Vector3(m_dir_say ? -220 : 220, UILabelName.transform.localPosition.y, UILabelName.transform.localPosition.z);
		m_dir_say = !m_dir_say;
		// "NONE" hides the portrait, clears the name and shows the text in the alternate label.
		if (toks[0] == "NONE")
		{
			UILabelSay.gameObject.SetActive(false);
			UILabelSayAlt.gameObject.SetActive(true);
			UILabelSayAlt.text = toks[2];

			UITextureHero.gameObject.SetActive(false);
			UILabelName.text = string.Empty;
		}
		else
		{
			UILabelSay.gameObject.SetActive(true);
			UILabelSay.text = toks[2];
			UILabelSayAlt.gameObject.SetActive(false);

			// Hero
			UITextureHero.mainTexture = Resources.Load("Hero/" + toks[0]) as Texture;
			UITextureHero.MakePixelPerfect();

			// Hero_Key
			if (Localization.instance.Has("Hero_" + toks[0]))
			{
				UILabelName.text = Localization.instance.Get("Hero_" + toks[0]);
			}
			else
			{
				UILabelName.text = string.Empty;
			}
		}

		// Tween
		if (toks[1] == "N")
		{
			foreach (UITweener tw in TweenSayNormal)
			{
				tw.enabled = true;
				tw.Reset();
				tw.Play(true);
			}
		}
		m_counter = 0;

		Common.Instance.EnableMask();
		// OnClick removes this handler before it calls Build again, so only one subscription is
		// active at a time.
		MaskUI.OnStaticClick += OnClick;
	}

	void Update()
	{
		m_counter += Time.deltaTime;
	}

	void OnClick()
	{
		// m_counter is reset in Build, so clicks within one second of each line are ignored.
		if (m_counter < 1f)
		{
			return;
		}

		Common.Instance.DisableMask();
		MaskUI.OnStaticClick -= OnClick;

		// For example, after showing index 3 it checks whether index 4 exists under the same
		// session key.
		if (Localization.instance.Has("Dialog_" + m_session_key + "_" + (m_dlg_idx + 1).ToString()))
		{
			Build(m_session_key, m_dlg_idx + 1);
		}
		else
		{
			DestroyObject(gameObject);
			if (OnOver != null)
			{
				OnOver(this);
			}
		}
	}
}
