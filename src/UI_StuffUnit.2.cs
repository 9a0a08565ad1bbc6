/*
 * Draws one item from a key and a rank: icon, special icon, glow, quality background, localized
 * name, description and count. Each widget is optional and skipped when it is not assigned.
 * Disable greys the icons and hides the glow without changing any stored data.
 */
using UnityEngine;

public class UI_StuffUnit : MonoBehaviour {

	public UISprite UISpriteIcon;
	public UISprite UISpriteIconSpec;
	public UISprite UISpriteIconGlow;
	public UISprite UISpriteBG;

	public UILabel UILabelName;
	public UILabel UILabelDesc;
	public UILabel UILabelCount;

	public Color DisableColor = Color.gray;
	public float TargetAlpha = 0.5f;

	string m_key;
	int m_rank;
	int m_count;
	bool m_disable;

	public string Key {
		get { return m_key; }
	}

	public int Rank {
		get { return m_rank; }
	}

	public int Count {
		get { return m_count; }
	}

	public bool Disable {
		get { return m_disable; }
		set {
			m_disable = value;

			if (UISpriteIcon != null) 
				UISpriteIcon.color = m_disable ? DisableColor : Color.white;
			if (UISpriteIconSpec != null)
				UISpriteIconSpec.color = m_disable ? DisableColor : Color.white;

			if (UISpriteIconGlow != null)
				UISpriteIconGlow.gameObject.SetActive (!m_disable);
		}
	}

	/// <summary>
	/// Takes a key of the form "base_rank". For example, "Core_2" becomes Create("Core", 2, count),
	/// which then stores "Core" as the key. The key needs an underscore followed by an integer, or
	/// the split or int.Parse fails. Parts after a second underscore are dropped.
	/// </summary>
	public void Create (string k, int count) {
		string[] ss = k.Split ('_');
		m_key = k;

		Create (ss [0], int.Parse (ss [1]), count);
	}

	public void Create (string k, int rank, int count) {
		m_key = k;
		m_rank = rank;
		m_count = count;

		if (UISpriteIcon != null) {
			// The icon uses the plain key when the atlas has that sprite, and otherwise the
			// per-rank name key_rank.
			if (UISpriteIcon.atlas.GetSprite(k) != null) {
				UISpriteIcon.spriteName = k;
			}
			else {
				UISpriteIcon.spriteName = k + "_" + rank.ToString ();
			}
			UISpriteIcon.MakePixelPerfect();
		}
		if (UISpriteIconSpec != null) {
			UISpriteIconSpec.spriteName = k + "_" + rank.ToString ();
			UISpriteIconSpec.MakePixelPerfect();
		}
		if (UISpriteIconGlow != null) {
			UISpriteIconGlow.spriteName = k + "_G";
			UISpriteIconGlow.MakePixelPerfect();
			// The glow takes its color from the quality table at rank+1. Rank 0 gets alpha 0 and a
			// 0-to-0 tween, so it never glows. Higher ranks fade from 0 to TargetAlpha.
			UISpriteIconGlow.color = Common.ColorQA_Alpha(rank+1, rank == 0 ? 0f : TargetAlpha);

			if (UISpriteIconGlow.GetComponent<TweenAlpha>() != null) {
				if (rank == 0) {
					UISpriteIconGlow.GetComponent<TweenAlpha>().to = 0;
					UISpriteIconGlow.GetComponent<TweenAlpha>().from = 0;
				} else {
					UISpriteIconGlow.GetComponent<TweenAlpha>().to = TargetAlpha;
					UISpriteIconGlow.GetComponent<TweenAlpha>().from = 0;
				}
			}
		}

		if (UISpriteBG != null) {
			// The background sprite is picked by rank, for example "BG_Q_3" for rank 3.
			UISpriteBG.spriteName = "BG_Q_" + m_rank.ToString();
			UISpriteBG.MakePixelPerfect();
		}

		if (UILabelName != null) {
			// A localization entry under the plain key is shared by all ranks. Otherwise a
			// per-rank entry is used. The name is prefixed with the quality color string at
			// rank+1.
			if (Localization.instance.Has("Stuff_" + k)) 
				UILabelName.text = Common.ColorStrQA[m_rank+1] + Localization.instance.Get("Stuff_" + k);
			else
				UILabelName.text = Common.ColorStrQA[m_rank+1] + Localization.instance.Get("Stuff_" + k + "_" + rank.ToString());
		}

		if (UILabelDesc != null) {
			if (Localization.instance.Has("Stuff_" + k))
				UILabelDesc.text = Localization.instance.Get("Stuff_Desc_" + k);
			else 
				UILabelDesc.text = Localization.instance.Get("Stuff_Desc_" + k + "_" + rank.ToString());
		}

		if (UILabelCount != null) {
			UILabelCount.text = count.ToString();
			// The count label is shown only for counts above 1, so counts of 0 and 1 both hide it.
			UILabelCount.gameObject.SetActive(count > 1);
		}
	}

	void Update () {
	
	}
}
