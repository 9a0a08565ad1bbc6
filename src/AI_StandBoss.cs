/*
 * Stays in place while the Vehicle lives, using action 0 on it when allowed and idling otherwise;
 * only after the Vehicle dies does it walk toward a point 5000 units below its start, and it does
 * nothing while an action runs.
 */
using UnityEngine;

public class AI_StandBoss : AI_Controller {
	private float m_counter = 0.0f;
	GameObject m_skill_target = null;

	public override void Start(){
		base.Start();
		Destination = transform.localPosition + Vector3.down*5000.0f;
	}

	void Update ()
	{
		if(Pause)
			return;

		m_counter += Time.deltaTime;

		if(m_crt.CurState == Creature.State.Action){
			
		}else if(Vehicle.Instance.Crt.CurState != Creature.State.Dead && m_crt.CanAction(0, Vehicle.Instance.gameObject)){
			m_crt.Action(0, Vehicle.Instance.gameObject);
		}else if(Vehicle.Instance.Crt.CurState != Creature.State.Dead){
			m_crt.Idle();
		}else if( Vector3.Distance( Destination, transform.localPosition ) > float.Epsilon ){
			if(m_crt.CurState != Creature.State.Moving){
				m_crt.MoveTo(Destination);
			}
		}else{
			m_crt.Idle();
		}
	}
}
