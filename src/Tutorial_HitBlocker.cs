/*
 * Runs once per install. When a fight starts and a SceneBlocker-tagged object exists, it masks
 * around that object with a hint and raises PauseCounter, then waits for the main gun to select
 * the blocker. Selecting it removes the mask and lowers the pause. Once Tutorial_HitBlocker is
 * set, the component disables itself on later starts.
 */
using UnityEngine;

public class Tutorial_HitBlocker : TutorialBase
{
	bool m_is_trigger=false;


	// Use this for initialization
	void Start () {
		if(PlayerPrefs.GetInt("Tutorial_HitBlocker",0)==0) {
			FightGenerator.OnStaticStateChange+=new FightGenerator.DgtStateChange(OnStateChange);
		}else {
			this.gameObject.SetActive(false);
		}
	}
	
	void OnDestroy() {
		FightGenerator.OnStaticStateChange-=new FightGenerator.DgtStateChange(OnStateChange);
	}

	// Update is called once per frame
	void Update () {
	}

	void OnStateChange(FightGenerator.State state) {
		if(state==FightGenerator.State.Fighting) {
			GameObject blocker=GameObject.FindGameObjectWithTag("SceneBlocker");
			if(blocker!=null) {
				Common.Instance.EnableMask(blocker.transform.localPosition,new Vector2(100,100),Color.black,0.5f,true,Localization.instance.Get("Tutorial_HitBlocker"));
				Common.Instance.PauseCounter++;
				Vehicle.Instance.GunMain.OnTargetSelected+=new Gun.DgtTargetSelected(OnMainGunSelected);
			
				m_is_trigger=true;

				PlayerPrefs.SetInt("Tutorial_HitBlocker",1);

				// The state listener detaches only after a blocker was found; fights without one
				// leave it waiting for a later fight.
				FightGenerator.OnStaticStateChange-=new FightGenerator.DgtStateChange(OnStateChange);
			}
		}
	}

	void OnMainGunSelected(Gun.SightMode mode,Creature crt) {
		// m_is_trigger makes the release run once, so PauseCounter is lowered exactly once for the
		// single increment above.
		if(m_is_trigger && crt!=null && crt.tag=="SceneBlocker") {
			m_is_trigger=false;

			Common.Instance.DisableMask();
			Common.Instance.PauseCounter--;
			Vehicle.Instance.GunMain.OnTargetSelected-=new Gun.DgtTargetSelected(OnMainGunSelected);
		}
	}
}
