using UnityEngine;

/// <summary>
/// This script, when attached to a child object, forwards its press, drag and scroll events
/// to the drag object found in its parents.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/Drag Object Contents")]
public class UIDragObjectContents : MonoBehaviour
{
	public UIDragObjectBase DragBase;

	void Awake()
	{
	}

	void Start()
	{
		// The parent search runs only when no drag object was assigned in the inspector.
		if (DragBase == null)
			DragBase = NGUITools.FindInParents<UIDragObjectBase>(gameObject);
	}

	void OnPress (bool pressed)
	{
		// Events are dropped while this is disabled, inactive or has no drag object.
		if (enabled && NGUITools.GetActive(gameObject) && DragBase != null)
			DragBase.OnPress(pressed);
	}

	void OnDrag (Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && DragBase != null)
			DragBase.OnDrag(delta);
	}

	void OnScroll (float delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && DragBase != null)
			DragBase.OnScroll(delta);
	}
}
