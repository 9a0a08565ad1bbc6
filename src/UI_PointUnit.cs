/*
 * Stores a key and count given to Create and shows them, with the key used as the icon's sprite
 * name and the count as label text.
 */
using UnityEngine;

public class UI_PointUnit : MonoBehaviour {

	public UISprite UISpriteIcon;
	public UILabel UILabelCount;

	private string m_key;
	private int m_count;

	public string Key {
		get {
			return m_key;
		}
	}


	public int Count {
		get {
			return m_count;
		}
	}

	public void Create (string k, int count) {

		m_key = k;
		m_count = count;

		// Each widget is optional; a null reference skips that display, while the key and count
		// are still stored.
		if (UISpriteIcon!=null){
			UISpriteIcon.spriteName = k;
			UISpriteIcon.MakePixelPerfect();
		}
		if (UILabelCount != null) {
			UILabelCount.text = count.ToString();
		}

	
	}

	// Update is called once per frame
	void Update () {			

	}
}
