/*
 * Shows a page-drag hint over the ball-grow dialog and the achievement list until the player first
 * drags each one off page 0. The ball-grow hint appears only once two effect-ball heroes are
 * unlocked. OnDlgEnter creates the hint and binds it to the dialog's drag control. Update polls
 * that control, and once SnapGridCurX leaves 0 it sets the matching flag and destroys the hint.
 */
using UnityEngine;

public class Tutorial_PageDrag : TutorialBase
{
	public GameObject PrefabPageDrag;

	GameObject m_obj_page_drag=null;
	DialogBallGrow m_dlg_ball=null;
	DialogAchieveList m_dlg_achieve=null;


	// Use this for initialization
	void Start () {
		if(PlayerPrefs.GetInt("Tutorial_PageDrag_Ball",0)==0 || PlayerPrefs.GetInt("Tutorial_PageDrag_Achieve",0)==0) {
			DialogBase.OnStaticEnter+=new DialogBase.DgtEnter(OnDlgEnter);
		}
	}
	
	void OnDestroy() {
		DialogBase.OnStaticEnter-=new DialogBase.DgtEnter(OnDlgEnter);
	}
	
	// Update is called once per frame
	void Update () {
		if(m_dlg_ball!=null && m_dlg_ball.UIDrag.SnapGridCurX!=0) {
			m_dlg_ball=null;
			PlayerPrefs.SetInt("Tutorial_PageDrag_Ball",1);
			UnityEngine.Object.DestroyObject(m_obj_page_drag);
		}

		if(m_dlg_achieve!=null && m_dlg_achieve.DragSnap.SnapGridCurX!=0) {
			m_dlg_achieve=null;
			PlayerPrefs.SetInt("Tutorial_PageDrag_Achieve",1);
			UnityEngine.Object.DestroyObject(m_obj_page_drag);
		}
	}

	void OnDlgEnter(DialogBase dlg) {
		// The ball dialog is checked first, and the else-if means one dialog entry creates at most
		// one hint.
		if(PlayerPrefs.GetInt("Tutorial_PageDrag_Ball",0)==0 && dlg is DialogBallGrow && HasEffectBall()) {
			m_dlg_ball=dlg as DialogBallGrow;
			m_obj_page_drag=Common.CreateObject(PrefabPageDrag,SceneWorld.Instance.CurContent);
			m_obj_page_drag.GetComponent<UIDragObjectContents>().DragBase=m_dlg_ball.UIDrag;
		}else if(PlayerPrefs.GetInt("Tutorial_PageDrag_Achieve",0)==0 && dlg is DialogAchieveList) {
			m_dlg_achieve=dlg as DialogAchieveList;
			m_obj_page_drag=Common.CreateObject(PrefabPageDrag,SceneWorld.Instance.CurContent);
			m_obj_page_drag.GetComponent<UIDragObjectContents>().DragBase=m_dlg_achieve.DragSnap;
		}
	}

	/// <summary>
	/// Counts unlocked heroes whose Key is a defined EffectBallType value and returns as soon as
	/// the count reaches two; a single such hero returns false.
	/// </summary>
	bool HasEffectBall() {
		int count=0;
		foreach(PlayerInfo.UnlockHeroInfo info in PlayerInfo.Instance.UnlockHeroInfos.Values) {
			if(System.Enum.IsDefined(typeof(Ball.EffectBallType),info.Key)) {
				++count;
				if(count==2) return true;
			}
		}
		return false;
	}

	bool HasMoreVehcle() {
		return PlayerInfo.Instance.VehicleInfos.Count>1;
	}
}
