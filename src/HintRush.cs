/*
 * Shows the remaining rush distance: ModeParam0 minus the scroll offset, divided by ten and
 * clamped at zero.
 */
using UnityEngine;

public class HintRush : MonoBehaviour
{
	public UILabel UILableBatch;

	private void Start()
	{
	}

	private void Update()
	{
		int remain = PlayerInfo.Instance.CurLevel.ModeParam0 - (int)ScrollController.Instance.Offset;
		// Example: 1000 minus an offset of 355.8, truncated to 355, leaves 645, which shows as 64.
		this.UILableBatch.text = Mathf.Max(0, remain / 10).ToString();
	}
}
