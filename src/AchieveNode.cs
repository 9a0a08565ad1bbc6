/*
 * Shows one achievement as a list entry; clicking its detail button spawns the detail prefab under
 * the world scene's current content and hands it the same achievement.
 */
using UnityEngine;

public class AchieveNode : MonoBehaviour
{	
	public AchieveDisp		Disp;
	public UIButtonMessage	UIBtnMsgDetail;
	public GameObject		PrefabDetail;
	
	private AchieveBase		m_ach;

	public AchieveBase Achieve
	{
		get { return m_ach; }
	}
	
	public void Create(AchieveBase ach)
	{
		m_ach = ach;
		UIBtnMsgDetail.target = gameObject;
		UIBtnMsgDetail.functionName = "OnClickDetail";
		UpdateInfo();
	}
	
	public void UpdateInfo()
	{
		Disp.Create(Achieve);
	}
	
	void OnClickDetail()
	{
		GameObject obj = Common.CreateObject(PrefabDetail, SceneWorld.Instance.CurContent);
		obj.GetComponent<AchieveDetail>().Create(Achieve);
	}
}
