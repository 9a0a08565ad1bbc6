/*
 * Shows a countdown of ModeParam0 seconds minus the elapsed fight time, clamped at zero and
 * formatted as m:ss.
 */
using UnityEngine;

public class HintRemainTime : MonoBehaviour
{
	public UILabel UILableBatch;

	private void Start()
	{
		this.UILableBatch.text = this.GetRemainTime();
	}

	private void Update()
	{
		this.UILableBatch.text = this.GetRemainTime();
	}

	private string GetRemainTime()
	{
		// FightTime is truncated: a limit of 125 at 3.7 seconds gives 122, shown as "2:02".
		int remain = Mathf.Max(0, PlayerInfo.Instance.CurLevel.ModeParam0 - (int)Field.Instance.FightTime);
		int minutes = remain / 60;
		int seconds = remain % 60;
		return minutes.ToString() + ":" + string.Format("{0:D2}", seconds);
	}
}
