/*
 * Melees a touched enemy, uses action 1 on the living Vehicle whenever it is farther than
 * CombatDistance, and otherwise walks toward DestPos, an absolute point; nothing new starts while
 * an action runs.
 */
using UnityEngine;

public class AI_WalkBoss : AI_Controller {
	public float CombatDistance = 300.0f;
	public Vector3 DestPos = Vector3.down * 5000.0f;

	private float m_counter = 0.0f;
	GameObject m_skill_target = null;

	public override void Start(){
		base.Start();
		Destination = DestPos;
	}

	void Update ()
	{
		if(Pause)
			return;

		m_counter += Time.deltaTime;

		if(m_crt.CurState == Creature.State.Action){
			
		}else if(CurContactEnemy != null && m_crt.CanAction(0, CurContactEnemy)){
			m_crt.Action(0, CurContactEnemy);
		}else if(Vehicle.Instance.Crt.CurState != Creature.State.Dead && m_crt.CanAction(1, Vehicle.Instance.gameObject) &&
			Vector3.Distance( Vehicle.Instance.transform.localPosition, transform.localPosition )>CombatDistance){
			m_crt.Action(1, Vehicle.Instance.gameObject);
		}else if( Vector3.Distance( Destination, transform.localPosition ) > float.Epsilon && CurContactBlock == null ){
			if(m_crt.CurState != Creature.State.Moving){
				m_crt.MoveTo(Destination);
			}
		}else{
			m_crt.Idle();
		}
	}
}
