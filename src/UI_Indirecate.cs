/*
 * When the parent has a UIButton, Start adds a UIButtonMessage to the parent that calls
 * OnTargetClick here, so the first click on that button destroys this object. Without a UIButton
 * parent, nothing removes it.
 */
using UnityEngine;

public class UI_Indirecate : MonoBehaviour
{
	void Start()
	{
		if (transform.parent.gameObject.GetComponent<UIButton>() != null)
		{
			UIButtonMessage msg = transform.parent.gameObject.AddComponent<UIButtonMessage>();
			msg.target = gameObject;
			msg.functionName = "OnTargetClick";
		}
	}

	void Update()
	{
	}

	void OnTargetClick()
	{
		DestroyObject(gameObject);
	}
}
