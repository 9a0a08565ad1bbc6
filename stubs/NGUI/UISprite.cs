// Replaces the NGUI 2.x UI kit: UISprite, a widget that shows one sprite of an atlas.
using UnityEngine;

public class UISprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
	}

	[HideInInspector][SerializeField] UIAtlas mAtlas;
	[HideInInspector][SerializeField] string mSpriteName = "";
	[HideInInspector][SerializeField] Type mType = Type.Simple;
	[HideInInspector][SerializeField] float mFillAmount = 1f;
	[HideInInspector][SerializeField] bool mFlipX;

	/// <summary>
	/// The sprite's rectangle in the atlas (as the atlas gives it).
	/// </summary>
	protected Rect mOuterUV = new Rect(0f, 0f, 1f, 1f);

	public virtual Type type
	{
		get { return mType; }
		set
		{
			if (mType != value)
			{
				mType = value;
				mChanged = true;
			}
		}
	}

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				mAtlas = value;
				UpdateUVs();
				mChanged = true;
			}
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (value == null) value = "";
			if (mSpriteName != value)
			{
				mSpriteName = value;
				UpdateUVs();
				mChanged = true;
			}
		}
	}

	/// <summary>
	/// How much of the sprite is shown (0..1), for filled sprites such as progress bars.
	/// </summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mFillAmount != v)
			{
				mFillAmount = v;
				mChanged = true;
			}
		}
	}

	/// <summary>
	/// Whether the sprite is drawn mirrored left to right.
	/// </summary>
	public bool FlipX
	{
		get { return mFlipX; }
		set
		{
			if (mFlipX != value)
			{
				mFlipX = value;
				mChanged = true;
			}
		}
	}

	void Start()
	{
		UpdateUVs();
	}

	// Takes the sprite's rectangle from the atlas (a blank sprite when the atlas lacks the art).
	void UpdateUVs()
	{
		if (mAtlas == null) return;
		UIAtlas.Sprite sp = mAtlas.GetSprite(mSpriteName);
		if (sp != null) mOuterUV = sp.outer;
	}
}
