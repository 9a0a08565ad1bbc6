// Replaces the NGUI 2.x UI kit: UIPanel, the group of widgets with a shared alpha and clipping rectangle.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[HideInInspector][SerializeField] float mAlpha = 1f;
	[HideInInspector][SerializeField] Vector4 mClipRange;

	/// <summary>
	/// Alpha applied on top of every widget of the panel (0..1).
	/// </summary>
	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// The clipping rectangle: centre (x, y) and size (z, w), in the panel's local space.
	/// </summary>
	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}
}
