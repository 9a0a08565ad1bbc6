// Replaces the NGUI 2.x UI kit: UIDraggablePanel, a clipped panel whose contents are scrolled by dragging.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	// Which axes a drag moves (1 = fully, 0 = not at all).
	[SerializeField] Vector3 scale = Vector3.one;
	// How far a scroll-wheel step moves the contents (0 = the wheel does nothing).
	[SerializeField] float scrollWheelFactor = 0f;

	UIPanel mPanel;
	bool mPressed;

	/// <summary>
	/// A press on the contents begins (true) or ends (false) a drag.
	/// </summary>
	public void Press(bool pressed)
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		mPressed = pressed;
	}

	/// <summary>
	/// Moves the contents by the current touch's movement.
	/// </summary>
	public void Drag()
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		UICamera.MouseOrTouch touch = UICamera.currentTouch;
		if (touch == null) return;
		touch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

		float adjust = 1f;
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root != null) adjust = root.pixelSizeAdjustment;

		Vector3 offset = new Vector3(touch.delta.x * adjust, touch.delta.y * adjust, 0f);
		offset.Scale(scale);
		MoveRelative(offset);
	}

	/// <summary>
	/// Moves the contents by a scroll-wheel step.
	/// </summary>
	public void Scroll(float delta)
	{
		if (!enabled || !NGUITools.GetActive(gameObject) || scrollWheelFactor == 0f) return;
		Vector3 offset = new Vector3(0f, -delta * scrollWheelFactor, 0f);
		offset.Scale(scale);
		MoveRelative(offset);
	}

	// Moves the panel and shifts its clipping the other way, so the window stays and the contents slide.
	void MoveRelative(Vector3 offset)
	{
		if (offset.x == 0f && offset.y == 0f) return;
		transform.localPosition += offset;
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		if (mPanel != null)
		{
			Vector4 cr = mPanel.clipRange;
			cr.x -= offset.x;
			cr.y -= offset.y;
			mPanel.clipRange = cr;
		}
	}
}
