// Replaces the NGUI 2.x UI kit: UIAtlas, the list of sprites of a texture atlas. Missing art is blank.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name = "";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public float paddingLeft = 0f;
		public float paddingRight = 0f;
		public float paddingTop = 0f;
		public float paddingBottom = 0f;
	}

	[HideInInspector][SerializeField] List<Sprite> sprites = new List<Sprite>();
	[HideInInspector][SerializeField] bool mPremultipliedAlpha;

	// Blank sprites handed out for names the atlas does not hold, one per name.
	Dictionary<string, Sprite> mBlanks;

	public List<Sprite> spriteList
	{
		get { return sprites; }
		set { sprites = value ?? new List<Sprite>(); }
	}

	public bool premultipliedAlpha { get { return mPremultipliedAlpha; } }

	/// <summary>
	/// The sprite of that name; for a name the atlas does not hold, a blank sprite of that name (the art is
	/// a blank placeholder), so it never returns null.
	/// </summary>
	public Sprite GetSprite(string name)
	{
		if (name == null) name = "";
		if (sprites != null)
		{
			foreach (Sprite s in sprites)
			{
				if (s != null && s.name == name) return s;
			}
		}
		if (mBlanks == null) mBlanks = new Dictionary<string, Sprite>();
		Sprite blank;
		if (!mBlanks.TryGetValue(name, out blank))
		{
			blank = new Sprite();
			blank.name = name;
			mBlanks[name] = blank;
		}
		return blank;
	}
}
