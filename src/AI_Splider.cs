/*
 * Walks a creature 5000 units down, meleeing touched enemies, and once its start delay has passed
 * and the Vehicle is near, attempts action 1 each frame until that action succeeds once.
 */
using UnityEngine;

public class AI_Splider : AI_Controller {
	GameObject m_cur_target_friend = null;
	private float m_counter_splid = 0.0f;
	private bool m_has_splid = false;

	public override void Start(){
		base.Start();
		Destination = transform.localPosition + Vector3.down*5000.0f;
		// Delays the first action 1 attempt by 1 s after Start.
		m_counter_splid = 1.0f;
	}

	void Update ()
	{
		if(Pause)
			return;

		float walk_threshold = 800.0f;
		// Rush levels widen the trigger range from 800 to 1000 units.
		if( PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Rush ){
			walk_threshold = 1000.0f;
		}

		m_counter_splid -= Time.deltaTime;

		if(CurContactEnemy!=null && m_crt.CanAction(0, CurContactEnemy))
		{
			m_crt.Action(0, CurContactEnemy);
		}
		//Spid
		else if(m_counter_splid < 0.0f && 
            Vector3.Distance( Vehicle.Instance.transform.localPosition, transform.localPosition ) < walk_threshold &&
			!m_has_splid){
			if(m_crt.Action(1, m_cur_target_friend)){
				m_has_splid = true;
			}
		}
		else if( Vector3.Distance( Destination, transform.localPosition ) > float.Epsilon && CurContactBlock == null ){
			if(m_crt.CurState != Creature.State.Moving){
				m_crt.MoveTo(Destination);
			}
		}else if(CurContactBlock != null && m_crt.CurState == Creature.State.Moving){
			m_crt.Idle();
		}
	}
}
