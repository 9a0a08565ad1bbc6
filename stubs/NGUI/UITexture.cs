// Replaces the NGUI 2.x UI kit: UITexture, a widget that shows a whole texture.
using UnityEngine;

public class UITexture : UIWidget
{
	[HideInInspector][SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	[HideInInspector][SerializeField] Shader mShader;

	// Shown in place of a texture that the art does not provide.
	static Texture mBlank;

	/// <summary>
	/// The part of the texture that is shown, in UV coordinates.
	/// </summary>
	public Rect uvRect
	{
		get { return mRect; }
		set
		{
			if (mRect != value)
			{
				mRect = value;
				mChanged = true;
			}
		}
	}

	/// <summary>
	/// The texture shown; a blank placeholder texture while none is set (missing art is blank).
	/// </summary>
	public override Texture mainTexture
	{
		get
		{
			Texture t = base.mainTexture;
			if (t != null) return t;
			if (mBlank == null)
			{
				mBlank = new Texture();
				mBlank.name = "Blank";
			}
			return mBlank;
		}
		set { base.mainTexture = value; }
	}

	public Shader shader
	{
		get { return mShader; }
		set
		{
			if (mShader != value)
			{
				mShader = value;
				mChanged = true;
			}
		}
	}
}
