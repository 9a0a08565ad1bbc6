/*
 * Shows how many rescues are still needed for the level, clamped at zero.
 */
using UnityEngine;

public class HintRescue : MonoBehaviour
{
	public UILabel UILableBatch;

	private void Start()
	{
	}

	private void Update()
	{
		int remain = PlayerInfo.Instance.CurLevel.ModeParam0 - FightGenerator.Instance.RescueCount;
		this.UILableBatch.text = Mathf.Max(0, remain).ToString();
	}
}
