/*
 * Walks a creature downward until it touches the Vehicle, which counts a rescue and removes it;
 * each instance also rolls once a second to fire a shared static trigger that resets every live
 * instance's chance.
 */
using UnityEngine;

public class AI_HumanForSave : AI_Controller {
	private delegate void DgtHenshin();
	private static DgtHenshin OnStaticHenshin;

	private float m_counter_state = 0.0f;
	private float m_henshin_rate = 0.0f;

	public override void Start(){
		base.Start();
		Destination = transform.localPosition + Vector3.down*5000.0f;
		OnStaticHenshin += OnOtherHenshin;
		m_crt.ShowHP = false;
	}

	void OnDestroy(){
		OnStaticHenshin -= OnOtherHenshin;
	}

	void Update ()
	{
		if(Pause)
			return;

		m_crt.ShowHP = m_crt.RemainHP < m_crt.CurHP;

		m_counter_state += Time.deltaTime;
		m_henshin_rate += Time.deltaTime;


		if(m_counter_state > 1.0f){
			m_counter_state = 0.0f;
			// The chance grows one point per second since the last reset: after 30 s, the integer
			// roll 0 to 99 passes for 0 to 29, a 30 percent chance.
			if(Random.Range(0,100)<m_henshin_rate && OnStaticHenshin != null){
				OnStaticHenshin();
			}
		}

		if(m_crt.CurState == Creature.State.Action){
			
		}
		//save
		else if(CurContactBlock == Vehicle.Instance.gameObject){
			FightGenerator.Instance.RescueCount++;
			DestroyObject(m_crt.gameObject);
		}else if( Vector3.Distance( Destination, transform.localPosition ) > float.Epsilon && CurContactBlock == null){
			if(m_crt.CurState != Creature.State.Moving){
				m_crt.MoveTo(Destination);
			}
		}else if(CurContactBlock != null && m_crt.CurState == Creature.State.Moving){
			m_crt.Idle();
		}
	}

	void OnOtherHenshin(){
		m_henshin_rate = 0.0f;
	}
}
