// Replaces the NGUI 2.x UI kit: UIWidget, the base of every drawn element (colour, alpha, texture, panel).
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	[HideInInspector][SerializeField] Color mColor = Color.white;
	[HideInInspector][SerializeField] Texture mTexture;

	/// <summary>
	/// Set whenever something that changes the geometry changes; the next Update takes it up.
	/// </summary>
	protected bool mChanged = true;

	/// <summary>
	/// The panel that the widget belongs to (found in the parents on Update).
	/// </summary>
	protected UIPanel mPanel;

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor.r != value.r || mColor.g != value.g || mColor.b != value.b || mColor.a != value.a)
			{
				mColor = value;
				mChanged = true;
			}
		}
	}

	public float alpha
	{
		get { return mColor.a; }
		set
		{
			Color c = mColor;
			c.a = value;
			color = c;
		}
	}

	public virtual Texture mainTexture
	{
		get { return mTexture; }
		set
		{
			if (mTexture != value)
			{
				mTexture = value;
				mChanged = true;
			}
		}
	}

	/// <summary>
	/// The widget's size relative to its transform's scale (1 x 1 for sprites and textures).
	/// </summary>
	public virtual Vector2 relativeSize { get { return new Vector2(1f, 1f); } }

	/// <summary>
	/// Would resize the widget to the pixel size of its art; the art is blank here, so sizes stay as set.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
	}

	/// <summary>
	/// Fills the buffers with the widget's geometry. The base widget draws nothing.
	/// </summary>
	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
	}

	/// <summary>
	/// Finds the widget's panel and takes up pending changes (nothing is drawn, so there is no geometry to rebuild).
	/// </summary>
	public virtual void Update()
	{
		if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (mChanged) mChanged = false;
	}
}
