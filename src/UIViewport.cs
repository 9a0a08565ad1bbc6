using UnityEngine;

/// <summary>
/// This script offsets the camera's viewport rectangle, thereby causing other objects (like the 3D world)
/// to appear partially off-screen. This trick is useful for when you have on-screen GUI and still want
/// to display world objects in the remaining opening.
/// </summary>

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;
	/// <summary>
	/// Automatically choose the source camera.
	/// </summary>

	void Start()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	/// <summary>
	/// Update the camera's viewport rectangle.
	/// </summary>

	void LateUpdate()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
			// Viewport rect is normalized with its origin at the bottom left, so y comes from the
			// lower corner. Example: tl (100,500), br (700,200) on 800x600 gives (0.125, 0.333,
			// 0.75, 0.5).
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
				(br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

			// The orthographic size scales with the rect height, so a half-height viewport halves
			// the size.
			float size = fullSize * rect.height;

			// Assign only on change, because this runs every frame.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
