/*
 * Shows a one-shot hint in the ready dialog of level "04" under "THD". When the dialog opens with
 * an item ball, that ball is highlighted with a message. When the ball waiter is shown, the
 * message leaves; if Balls holds a third item ball, that ball is highlighted until two balls are
 * switched.
 */
using UnityEngine;

public class Tutorial_SwapBall : TutorialBase
{
	private UI_MsgBox m_obj_msg_box;
	
	// Use this for initialization
	void Start ()
	{
		if(PlayerPrefs.GetInt("Tutorial_SwapBall", 0) == 0)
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
		if(dlg is DialogReadyConfirm && PlayerPrefs.GetInt("Tutorial_SwapBall", 0) == 0 && 
			PlayerInfo.Instance.CurLevel.Parent.Key == "THD" && PlayerInfo.Instance.CurLevel.Key == "04")
		{
			DialogReadyConfirm drc = dlg as DialogReadyConfirm;
			foreach(ReadyBall b in drc.Balls)
			{
				if(b.BMode == Ball.BallMode.Item)
				{
					Common.Instance.EnableMask(CameraHandle.Instance.transform.InverseTransformPoint(b.transform.position), new Vector2(100, 100), Color.black, 0.5f);
					m_obj_msg_box = Common.Instance.MsgBox(Localization.instance.Get("Tutorial_SwapBall"), float.MaxValue);
					DialogReadyConfirm.OnStaticShowBallWaiter += OnShowWaiter;
					break;
				}
			}
			// The flag is set even when no item ball is found, so the hint is not retried on a
			// later entry.
			PlayerPrefs.SetInt("Tutorial_SwapBall", 1);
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
		
		int index = 0;
		for(int i = 0; i < dlg.Balls.Count; i++)
		{
			ReadyBall b = dlg.Balls[i];
			if(b.BMode == Ball.BallMode.Item)
			{
				// index counts the item balls already passed, so this picks the third one; with
				// item balls at positions 0, 2, 3 and 5, it stops at 3.
				if(index > 1)
				{
					Common.Instance.EnableMask(CameraHandle.Instance.transform.InverseTransformPoint(b.transform.position), new Vector2(100, 100), Color.black, 0.5f);
					DialogReadyConfirm.OnStaticSwitchBall += OnSwitchBall;
					break;
				}
				
				index++;
			}
		}
	}
	
	void OnSwitchBall(ReadyBall b0, ReadyBall b1)
	{
		DialogReadyConfirm.OnStaticSwitchBall -= OnSwitchBall;
		Common.Instance.DisableMask();
	}
}
