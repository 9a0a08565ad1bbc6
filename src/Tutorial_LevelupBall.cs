/*
 * Teaches ball level-up once. When vehicle energy reaches 100 and a ball shows its level-up root,
 * it masks that ball with a hint and raises PauseCounter. The next ball level-up removes the mask,
 * lowers the pause, detaches both listeners and sets Tutorial_LevelupBall, which disables the
 * component on later starts.
 */
using UnityEngine;

public class Tutorial_LevelupBall : TutorialBase
{
	bool m_is_trigger=false;


	// Use this for initialization
	void Start () {
		if(PlayerPrefs.GetInt("Tutorial_LevelupBall",0)==0) {
			Vehicle.OnStaticEnergyUpdate+=new Vehicle.DgtEnergyUpdate(OnEnergyUpdate);
			Vehicle.OnStaticBallLevelup+=new Vehicle.DgtBallLevelup(OnLevelupBall);
		}else {
			this.gameObject.SetActive(false);
		}
	}
	
	void OnDestroy() {
		Vehicle.OnStaticEnergyUpdate-=new Vehicle.DgtEnergyUpdate(OnEnergyUpdate);
		Vehicle.OnStaticBallLevelup-=new Vehicle.DgtBallLevelup(OnLevelupBall);
	}

	// Update is called once per frame
	void Update () {
	}

	void OnEnergyUpdate(Vehicle vehicle) {
		if(PlayerPrefs.GetInt("Tutorial_LevelupBall",0)==0 && vehicle.Energy>=100.0f) {
			foreach(Ball ball in vehicle.Balls) {
				if(ball.LevelupRoot.activeSelf) {
					// The mask takes a position local to HandleUI, so the ball's world position is
					// converted into that space first.
					Vector3 pos=Common.Instance.HandleUI.transform.InverseTransformPoint(ball.transform.position);
					Common.Instance.EnableMask(pos,new Vector2(150,150),Color.black,0.2f,true,Localization.instance.Get("Tutorial_LevelupBall"));
					Common.Instance.PauseCounter++;
					m_is_trigger=true;
					break;
				}
			}
		}
	}

	void OnLevelupBall(Vehicle vehicle,Ball ball) {
		// Level-ups before the hint appears are ignored, so the tutorial stays armed until one
		// happens while the mask is up.
		if(m_is_trigger) {
			m_is_trigger=false;
			Common.Instance.PauseCounter--;
			Common.Instance.DisableMask();

			Vehicle.OnStaticEnergyUpdate-=new Vehicle.DgtEnergyUpdate(OnEnergyUpdate);
			Vehicle.OnStaticBallLevelup-=new Vehicle.DgtBallLevelup(OnLevelupBall);

			PlayerPrefs.SetInt("Tutorial_LevelupBall",1);
		}
	}
}
