// Replaces the NGUI 2.x UI kit: UIFont, the font that labels draw with.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[HideInInspector][SerializeField] UIAtlas mAtlas;
	[HideInInspector][SerializeField] string mDynamicFontName = "";

	bool mUseNative;
	bool mChecked;

	/// <summary>
	/// Decides whether labels use the device's native (system) font: they do when the font has no glyph
	/// atlas of its own, which is the case for every font here since the art is blank.
	/// </summary>
	public void CheckNativeFont()
	{
		mUseNative = mAtlas == null || !string.IsNullOrEmpty(mDynamicFontName);
		mChecked = true;
	}

	internal bool usesNativeFont { get { return mChecked && mUseNative; } }
}
