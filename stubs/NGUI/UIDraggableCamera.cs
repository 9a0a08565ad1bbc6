// Replaces the NGUI 2.x UI kit: UIDraggableCamera, a camera that dragging moves across the UI.
using UnityEngine;

public class UIDraggableCamera : MonoBehaviour
{
	// Which axes a drag moves the camera along.
	[SerializeField] Vector2 scale = new Vector2(1f, 1f);

	// A drag delivered to the camera's own object moves the camera against the finger.
	void OnDrag(Vector2 delta)
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		float adjust = 1f;
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root != null) adjust = root.pixelSizeAdjustment;
		Vector3 offset = new Vector3(-delta.x * adjust * scale.x, -delta.y * adjust * scale.y, 0f);
		transform.localPosition += offset;
	}
}
