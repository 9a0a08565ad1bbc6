// Replaces the NGUI 2.x UI kit: UICamera, the event system that turns touches into OnPress/OnClick/OnDrag messages.
// The player has no screen to touch: it delivers taps and drags on a named object through Tap and Drag.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	/// <summary>
	/// One touch (or the mouse) as the event handlers see it.
	/// </summary>
	public class MouseOrTouch
	{
		/// <summary>
		/// Whether releasing the touch sends OnClick: always, never, or only if it has not moved far (a
		/// handler that drags sets BasedOnDelta).
		/// </summary>
		public ClickNotification clickNotification = ClickNotification.Always;

		internal Vector2 delta;
		internal Vector2 totalDelta;
		internal GameObject pressed;
	}

	/// <summary>
	/// The camera that sent the current event.
	/// </summary>
	public static Camera currentCamera = null;

	/// <summary>
	/// The touch of the current event.
	/// </summary>
	public static MouseOrTouch currentTouch = null;

	// A touch that has moved less than this (in pixels) still counts as a click when BasedOnDelta.
	const float TouchClickThreshold = 40f;

	static readonly List<UICamera> mList = new List<UICamera>();

	void Awake()
	{
		if (!mList.Contains(this)) mList.Add(this);
	}

	void OnDestroy()
	{
		mList.Remove(this);
	}

	/// <summary>
	/// A tap on the object, as a touch: OnPress(true), OnPress(false), then OnClick.
	/// </summary>
	public static void Tap(GameObject go)
	{
		if (go == null) return;
		MouseOrTouch touch = Begin(go);
		Notify(go, "OnPress", true);
		End(touch);
	}

	/// <summary>
	/// A drag that starts on the object: OnPress(true), OnDrag(delta), OnDrop(the dragged object) to the object
	/// under the end point, OnPress(false). Unless a handler asks for a click based on the movement and the
	/// movement is short, no click follows.
	/// </summary>
	public static void Drag(GameObject go, Vector2 delta)
	{
		if (go == null) return;
		MouseOrTouch touch = Begin(go);
		Notify(go, "OnPress", true);
		touch.delta = delta;
		touch.totalDelta += delta;
		// The touch moves by the drag's delta (screen pixels) before OnDrag, as a finger does.
		Input.s_mouse += new Vector3(delta.x, delta.y, 0f);
		// A drag is not a click unless a handler says otherwise.
		touch.clickNotification = ClickNotification.None;
		Notify(go, "OnDrag", delta);
		// Where the drag ends, the object under the touch gets OnDrop with the dragged object.
		GameObject under = FindUnder(go.transform.position + new Vector3(delta.x, delta.y, 0f), go);
		if (under != null) Notify(under, "OnDrop", go);
		End(touch);
	}

	// The live, active object nearest the camera (smallest z) whose enabled collider covers the point
	// (in x and y), other than the dragged one.
	static GameObject FindUnder(Vector3 point, GameObject dragged)
	{
		GameObject best = null;
		float bestZ = float.MaxValue;
		foreach (GameObject go in Host.SceneObjects)
		{
			if (go == dragged || !NGUITools.GetActive(go)) continue;
			Collider c = go.GetComponent<Collider>();
			if (c == null || !c.enabled) continue;
			Bounds b = c.WorldBounds;
			if (point.x < b.min.x || point.x > b.max.x || point.y < b.min.y || point.y > b.max.y) continue;
			if (b.center.z < bestZ)
			{
				bestZ = b.center.z;
				best = go;
			}
		}
		return best;
	}

	static MouseOrTouch Begin(GameObject go)
	{
		currentCamera = FindCamera();
		// The touch starts on the object: Input.mousePosition is its point on the screen.
		if (currentCamera != null)
		{
			Vector3 p = currentCamera.WorldToScreenPoint(go.transform.position);
			Input.s_mouse = new Vector3(p.x, p.y, 0f);
		}
		MouseOrTouch touch = new MouseOrTouch();
		touch.pressed = go;
		currentTouch = touch;
		return touch;
	}

	static void End(MouseOrTouch touch)
	{
		currentTouch = touch;
		touch.delta = Vector2.zero;
		GameObject go = touch.pressed;
		Notify(go, "OnPress", false);

		currentTouch = touch;
		bool click = touch.clickNotification == ClickNotification.Always ||
			(touch.clickNotification == ClickNotification.BasedOnDelta && touch.totalDelta.magnitude < TouchClickThreshold);
		if (click) Notify(go, "OnClick", null);
	}

	// Sends the event to the object while it is live and active.
	static void Notify(GameObject go, string funcName, object arg)
	{
		if (!NGUITools.GetActive(go)) return;
		if (arg == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(funcName, arg, SendMessageOptions.DontRequireReceiver);
	}

	// The camera of the latest active UICamera, else the main camera.
	static Camera FindCamera()
	{
		for (int i = mList.Count - 1; i >= 0; i--)
		{
			UICamera uc = mList[i];
			if (uc == null)
			{
				mList.RemoveAt(i);
				continue;
			}
			if (uc.enabled && NGUITools.GetActive(uc.gameObject))
			{
				Camera cam = uc.GetComponent<Camera>();
				if (cam != null) return cam;
			}
		}
		return Camera.main;
	}
}
