// Replaces the NGUI 2.x UI kit: UIPopupList, a drop-down list of items with one selected.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	/// <summary>
	/// The items offered.
	/// </summary>
	public List<string> items = new List<string>();

	/// <summary>
	/// The object told of a new selection; nothing is sent while it is null.
	/// </summary>
	public GameObject eventReceiver;

	/// <summary>
	/// The method called on the receiver with the selected item (string).
	/// </summary>
	public string functionName = "OnSelectionChange";

	[SerializeField] UILabel textLabel;
	[HideInInspector][SerializeField] string mSelectedItem;

	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (textLabel != null && value != null) textLabel.text = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Start()
	{
		if (string.IsNullOrEmpty(mSelectedItem) && items.Count > 0) selection = items[0];
		else if (textLabel != null && mSelectedItem != null) textLabel.text = mSelectedItem;
	}

	// No list is drawn here: a click picks the next item, as opening the list and choosing it would.
	void OnClick()
	{
		if (!enabled || items.Count == 0) return;
		int i = items.IndexOf(mSelectedItem);
		selection = items[(i + 1) % items.Count];
	}
}
