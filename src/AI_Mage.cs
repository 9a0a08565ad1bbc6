/*
 * Chooses one behavior per frame by priority: action 0 on a touched enemy, action 1 on the
 * Vehicle, walking toward a point 5000 units below the start, or idling when a block stops it
 * mid-move.
 */
using UnityEngine;

public class AI_Mage : AI_Controller {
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

		if(CurContactEnemy != null && m_crt.CanAction(0, CurContactEnemy)){
			m_crt.Action(0, CurContactEnemy);
		}else if(m_crt.CanAction(1, Vehicle.Instance.gameObject)){
			m_crt.Action(1, Vehicle.Instance.gameObject);
		}else if( Vector3.Distance( Destination, transform.localPosition ) > float.Epsilon && CurContactBlock == null ){
			if(m_crt.CurState != Creature.State.Moving){
				m_crt.MoveTo(Destination);
			}
		}else if(CurContactBlock != null && m_crt.CurState == Creature.State.Moving){
			m_crt.Idle();
		}
	}
}
