// Replaces the NGUI 2.x UI kit: UIRoot, the top of a UI hierarchy that decides its virtual screen height.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	enum Scaling
	{
		PixelPerfect,
		FixedSize,
		FixedSizeOnMobiles,
	}

	[SerializeField] Scaling scalingStyle = Scaling.PixelPerfect;
	[SerializeField] int manualHeight = 720;
	[SerializeField] int minimumHeight = 320;
	[SerializeField] int maximumHeight = 1536;

	/// <summary>
	/// The height of the UI in virtual pixels: the screen's height kept within the limits, or the fixed
	/// height (which mobiles use when the style says so; this is the Android build).
	/// </summary>
	public int activeHeight
	{
		get
		{
			if (scalingStyle == Scaling.FixedSize || scalingStyle == Scaling.FixedSizeOnMobiles)
				return Mathf.Max(manualHeight, 2);
			return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
		}
	}

	/// <summary>
	/// Virtual pixels per screen pixel, e.g. to turn a touch's movement into UI units.
	/// </summary>
	public float pixelSizeAdjustment
	{
		get
		{
			int h = Screen.height;
			if (h <= 0) return 1f;
			return (float)activeHeight / h;
		}
	}
}
