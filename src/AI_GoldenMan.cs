/*
 * Walks a creature 600 units up from its start, pausing now and then to idle and call Say, and
 * destroys it once it reaches that height.
 */
using UnityEngine;

public class AI_GoldenMan : AI_Controller {
	private float m_counter_idle = 0.0f;
	private float m_counter_trigger = 0.0f;

	public override void Start(){
		base.Start();
		Destination = transform.localPosition + Vector3.up*600;
	}

	void Update ()
	{
		if(Pause)
			return;

		if(Destination.y > transform.localPosition.y){
			m_counter_trigger += Time.deltaTime;
			if(m_counter_trigger > 10.0f){
				// After a pause the timer restarts at 0 to 3 s, so the next 3 s pause comes 7 to
				// 10 s later.
				m_counter_trigger = Random.Range(0.0f, 3.0f);
				m_counter_idle = 3.0f; 
			}

			if(m_counter_idle > 0.0f){
				m_counter_idle -= Time.deltaTime;
				if(m_crt.CurState != Creature.State.Idle)
				{
					m_crt.Idle();
					m_crt.Say();
				}
			}else{
				if(m_crt.CurState != Creature.State.Moving){
					m_crt.MoveTo(Destination);
				}
			}
		}else{
			DestroyObject(m_crt.gameObject);
		}
	}
}
