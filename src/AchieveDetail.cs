/*
 * Shows one achievement's detail panel and lets the player collect its reward. Create stores the
 * achievement, looks up the player's progress record, wires the three buttons by method name,
 * plays the enter tweens and fills Disp. UpdateState then shows either the reward button or the
 * yes button, depending on CanTake. Collecting adds CP, records the take, refreshes the buttons
 * and opens a confirmation dialog. Closing plays the leave tweens and destroys the panel once the
 * first leave tween has had time to finish.
 */
using UnityEngine;

public class AchieveDetail : MonoBehaviour
{
	public delegate void	DgtTakeReward();
	public DgtTakeReward	OnTakeReward;

	public AchieveDisp		Disp;
	public UIButtonMessage	UIBtnMsgReward;
	public UIButtonMessage	UIBtnMsgYes;
	public UIButtonMessage	UIBtnMsgClose;
	
	private AchieveBase			Achieve;
	private PlayerInfo.AchieveInfo	AchInfo;
	public	UITweener[]			TweenEnter;
	public	UITweener[]			TweenLeave;
	public	GameObject			PrefabFlyTo;
	public	GameObject			PrefabTakeConfirm;

	public void Create(AchieveBase ach)
	{
		Achieve = ach;
		// AchInfo stays null when the player has no record for this key, which makes CanTake
		// return false.
		PlayerInfo.Instance.AchieveInfos.TryGetValue(Achieve.Key, out AchInfo);	
		UIBtnMsgReward.target	= gameObject;
		UIBtnMsgReward.functionName = "OnClickReward";
		UIBtnMsgYes.target = gameObject;
		UIBtnMsgYes.functionName = "OnClickClose";
		UIBtnMsgClose.target	= gameObject;
		UIBtnMsgClose.functionName = "OnClickClose";
		foreach(UITweener tween in TweenEnter)
		{
			tween.enabled = true;
			tween.Reset();
			tween.Play(true);
		}
		Disp.Create(Achieve);
		UpdateState();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void UpdateState()
	{
		Disp.RefreshState();
		bool can_take = CanTake();
		UIBtnMsgReward.gameObject.SetActive(can_take);
		UIBtnMsgYes.gameObject.SetActive(!can_take);
	}

	public bool CanTake()
	{
		// A reward is pending while fewer stages have been taken than have been finished.
		return (AchInfo != null && AchInfo.TakeCount < AchInfo.FinishStage);
	}

	void OnClickReward()
	{
		for(int i = 0; i < Disp.FinishFlagGlow.Length; i++)
		{
			if(Disp.FinishFlagGlow[i].gameObject.activeSelf)
			{
				Vector3 v_pos = CameraHandle.Instance.transform.InverseTransformPoint(Disp.FinishFlagGlow[i].transform.position);
				GameObject obj = Common.CreateObject(PrefabFlyTo, CameraHandle.Instance.gameObject);
				obj.transform.localPosition = v_pos;
			}
		}
		// Each finished stage not yet taken is worth 10 CP, so TakeCount 1 and FinishStage 3 gives
		// (3 - 1) * 10 = 20.
		int cp_add = (AchInfo.FinishStage - AchInfo.TakeCount) * 10;
		PlayerInfo.Instance.CP += cp_add;
		PlayerInfo.Instance.AchieveTake(AchInfo.Key);
		UpdateState();
		
		GameObject obj_conf = Common.CreateObject(PrefabTakeConfirm, CameraHandle.Instance.gameObject);
		obj_conf.GetComponent<DialogMissionListTake>().Create(0, cp_add, 0, 0, null);
	}
	
	void OnClickClose()
	{
		foreach(UITweener tween in TweenLeave)
		{
			tween.enabled = true;
			tween.Reset();
			tween.Play(true);
		}
		
		DestroyObject(gameObject, TweenLeave[0].duration);
	}
}
