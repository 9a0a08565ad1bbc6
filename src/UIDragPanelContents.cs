using UnityEngine;

/// <summary>
/// This script, when attached to a panel's child object, will make it so the panel can be dragged in the specified direction.
/// This operation is independent of clipping, and works without a UIPanel.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/Drag Panel Contents")]
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	// Deprecated functionality.
	[HideInInspector][SerializeField] UIPanel panel;

	/// <summary>
	/// Converts the deprecated panel reference by reusing or adding a UIDraggablePanel on it. The
	/// field is then cleared so this runs only once.
	/// </summary>
	void Awake()
	{
		if (panel != null)
		{
			if (draggablePanel == null)
			{
				draggablePanel = panel.GetComponent<UIDraggablePanel>();
				
				if (draggablePanel == null)
					draggablePanel = panel.gameObject.AddComponent<UIDraggablePanel>();
			}
			panel = null;
		}
	}

	void Start()
	{
		// The parent search runs only when nothing was assigned in the inspector.
		if (draggablePanel == null)
			draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	}

	void OnPress (bool pressed)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
			draggablePanel.Press(pressed);
	}

	void OnDrag (Vector2 delta)
	{
		// Drag() is called without the delta.
		if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
			draggablePanel.Drag();
	}

	void OnScroll (float delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
			draggablePanel.Scroll(delta);
	}
}
