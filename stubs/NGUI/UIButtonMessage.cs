// Replaces the NGUI 2.x UI kit: UIButtonMessage, sends a message to a target when its button is clicked.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	/// <summary>
	/// The object that receives the message; the button's own object when null.
	/// </summary>
	public GameObject target;

	/// <summary>
	/// The method called on the target, with the button's object as its argument.
	/// </summary>
	public string functionName;

	[SerializeField] Trigger trigger = Trigger.OnClick;
	[SerializeField] bool includeChildren = false;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void OnHover(bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
	}

	void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject go = target != null ? target : gameObject;

		if (includeChildren)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
