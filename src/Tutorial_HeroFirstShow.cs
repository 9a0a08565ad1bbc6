/*
 * When a fight enters the Fighting state, it shows a first-show popup for the partner tied to the
 * first item ball, then the first effect ball, in the current level that is a defined enum value
 * and has no Tutorial_Unlock_ key yet. It records that key so each ball is introduced only once.
 */
using UnityEngine;

public class Tutorial_HeroFirstShow : TutorialBase
{
	public GameObject PrefabDialog;


	// Use this for initialization
	void Start () {
	}
	
	void OnDestroy() {
	}

	void OnFightStateChange(FightGenerator.State state) {
		if(state!=FightGenerator.State.Fighting) return;

		foreach(Ball.ItemBallType item in PlayerInfo.Instance.CurLevel.ItemBalls) {
			// These three item ball types are never introduced, and the return below limits it to
			// one popup per state change.
			if(item==Ball.ItemBallType.CurveArea || item==Ball.ItemBallType.LineMulti || item==Ball.ItemBallType.CurveMulti) continue;

			if(System.Enum.IsDefined(typeof(Ball.ItemBallType),item) && !PlayerPrefs.HasKey("Tutorial_Unlock_"+item.ToString())) {
				GameObject go=Common.CreateObject(PrefabDialog,GUILayerAnchor.Instance.gameObject);
				go.GetComponent<UI_HeroFirstShow>().Create(PartnerDB.Instance.FindPartnerByItemBall(item));
				PlayerPrefs.SetInt("Tutorial_Unlock_"+item.ToString(),1);
				return;
			}
		}

		foreach(Ball.EffectBallType item in PlayerInfo.Instance.CurLevel.EffectBalls) {
			if(System.Enum.IsDefined(typeof(Ball.EffectBallType),item) && !PlayerPrefs.HasKey("Tutorial_Unlock_"+item.ToString())) {
				GameObject go=Common.CreateObject(PrefabDialog,GUILayerAnchor.Instance.gameObject);
				go.GetComponent<UI_HeroFirstShow>().Create(PartnerDB.Instance.FindPartnerByEffectBall(item));
				PlayerPrefs.SetInt("Tutorial_Unlock_"+item.ToString(),1);
				return;
			}
		}
	}
}
