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
		// ModeParam0 is the time limit in seconds, clamped at zero; e.g. 125 left shows "2:05".
		int num = Mathf.Max(0, PlayerInfo.Instance.CurLevel.ModeParam0 - (int)Field.Instance.FightTime);
		int num2 = num / 60;
		int num3 = num % 60;
		return num2.ToString() + ":" + string.Format("{0:D2}", num3);
	}
}
