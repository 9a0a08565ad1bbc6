/*
 * Melees a touched enemy, else uses action 1 on itself, else walks 5000 units down, idling when
 * blocked mid-move.
 */
using UnityEngine;

public class AI_SheildWall : AI_Controller {
	public override void Start(){
		base.Start();
		Destination = transform.localPosition + Vector3.down*5000.0f;
	}

	void Update ()
	{
		if(Pause)
			return;

		if(CurContactEnemy != null && m_crt.CanAction(0, CurContactEnemy)){
			m_crt.Action(0, CurContactEnemy);
		}else if(m_crt.CanAction(1, null)){
			m_crt.Action(1, m_crt.gameObject);
		}else if( Vector3.Distance( Destination, transform.localPosition ) > float.Epsilon && CurContactBlock == null ){
			if(m_crt.CurState != Creature.State.Moving){
				m_crt.MoveTo(Destination);
			}
		}else if(CurContactBlock != null && m_crt.CurState == Creature.State.Moving){
			m_crt.Idle();
		}
	}
}
