/*
 * Shows a one-shot hint in the ready dialog of level "02" while the current city is "DJS". When
 * the dialog opens with an item ball in Balls, that ball is highlighted with a message. Once the
 * ball waiter is shown, the message leaves and the first item ball in WaiterBalls is highlighted
 * until two balls are switched.
 */
using UnityEngine;

public class Tutorial_SwitchBall : TutorialBase
{
	private UI_MsgBox m_obj_msg_box;
	
	// Use this for initialization
	void Start ()
	{
		if(PlayerPrefs.GetInt("Tutorial_SwitchBall", 0) == 0)
		{
			DialogBase.OnStaticEnter += OnDialogEnter;
		}
	}
	
	void OnDestroy()
	{
		DialogBase.OnStaticEnter -= OnDialogEnter;
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	
	void OnDialogEnter(DialogBase dlg)
	{
		if(dlg is DialogReadyConfirm && PlayerPrefs.GetInt("Tutorial_SwitchBall", 0) == 0 && 
			PlayerInfo.Instance.CurCity.Key == "DJS" && PlayerInfo.Instance.CurLevel.Key == "02")
		{
			DialogReadyConfirm drc = dlg as DialogReadyConfirm;
			foreach(ReadyBall b in drc.Balls)
			{
				if(b.BMode == Ball.BallMode.Item)
				{
					Common.Instance.EnableMask(CameraHandle.Instance.transform.InverseTransformPoint(b.transform.position), new Vector2(100, 100), Color.black, 0.5f);
					m_obj_msg_box = Common.Instance.MsgBox(Localization.instance.Get("Tutorial_SwitchBall"), float.MaxValue);
					DialogReadyConfirm.OnStaticShowBallWaiter += OnShowWaiter;
					break;
				}
			}
			// The flag is set even when no item ball is found, so the hint does not come back on
			// the next entry.
			PlayerPrefs.SetInt("Tutorial_SwitchBall", 1);
		}
	}
	
	void OnShowWaiter(DialogReadyConfirm dlg)
	{
		DialogReadyConfirm.OnStaticShowBallWaiter -= OnShowWaiter;
		Common.Instance.DisableMask();
		if(m_obj_msg_box != null)
		{
			m_obj_msg_box.GetComponent<UI_MsgBox>().Leave();
		}
		
		foreach(ReadyBall b in dlg.WaiterBalls)
		{
			if(b.BMode == Ball.BallMode.Item)
			{
				Common.Instance.EnableMask(CameraHandle.Instance.transform.InverseTransformPoint(b.transform.position), new Vector2(100, 100), Color.black, 0.5f);
				DialogReadyConfirm.OnStaticSwitchBall += OnSwitchBall;
				break;
			}
		}
	}
	
	void OnSwitchBall(ReadyBall b0, ReadyBall b1)
	{
		DialogReadyConfirm.OnStaticSwitchBall -= OnSwitchBall;
		Common.Instance.DisableMask();
	}
}
