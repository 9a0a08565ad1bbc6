using UnityEngine;

/// <summary>
/// The fight's scrolling anchor: ScrollController moves its transform down as the field scrolls,
/// and Field.AdjustDepth and the tutorials add its local position to find where things sit on
/// screen. Instance is set in Awake and cleared in OnDestroy.
/// </summary>
public class CameraAnchor : MonoBehaviour
{
	public static CameraAnchor Instance;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}
}
