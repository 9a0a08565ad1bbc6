/*
 * Melees a touched enemy, casts its skills in rotation at the living Vehicle while farther than
 * CombatDistance, and otherwise walks to DestPos, used as an absolute point rather than relative
 * to the start.
 */
using UnityEngine;

public class AI_Lvbu : AI_Controller {
	public float CombatDistance = 300.0f;
	public Vector3 DestPos = Vector3.down * 5000.0f;

	private float m_counter = 0.0f;
	GameObject m_skill_target = null;

	private int m_idx_skill = 1;

	public override void Start(){
		base.Start();
		Destination = DestPos;
	}

	void Update ()
	{
		if(Pause)
			return;

		// Casting time is excluded from the 1 s gap between casts.
		if(m_crt.CurState != Creature.State.Action)
			m_counter += Time.deltaTime;

		if(m_crt.CurState == Creature.State.Action){
			
		}else if(CurContactEnemy != null && m_crt.CanAction(0, CurContactEnemy)){
			m_crt.Action(0, CurContactEnemy);
		}else if(Vehicle.Instance.Crt.CurState != Creature.State.Dead && m_crt.CanAction(m_idx_skill, Vehicle.Instance.gameObject) &&
			Vector3.Distance( Vehicle.Instance.transform.localPosition, transform.localPosition )>CombatDistance && m_counter > 1.0f){
			m_counter = 0.0f;
			m_crt.Action(m_idx_skill, Vehicle.Instance.gameObject);

			// Rotates from index 1 to Skills.Count - 1, skipping 0: with 4 skills the order is 1,
			// 2, 3, 1.
			if(m_idx_skill < m_crt.Skills.Count-1){
				m_idx_skill++;
			}else{
				m_idx_skill = 1;
			}
		}else if( Vector3.Distance( Destination, transform.localPosition ) > float.Epsilon && CurContactBlock == null ){
			if(m_crt.CurState != Creature.State.Moving){
				m_crt.MoveTo(Destination);
			}
		}else{
			m_crt.Idle();
		}
	}
}
