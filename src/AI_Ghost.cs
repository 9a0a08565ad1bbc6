/*
 * Hunts the nearest creature found below it, attacking a touched enemy when allowed and otherwise
 * moving at the target, and dies after LifeTime seconds of unpaused updates.
 */
using UnityEngine;

public class AI_Ghost : AI_Controller {
	public float LifeTime = 6.0f;
	private float m_counter = 0.0f;

	public float DetectAngle = 60.0f;//degree
	public float DetectRadius = 400.0f;
	private Creature m_target = null;

	void Update (){
		if(Pause)
			return;

		m_counter += Time.deltaTime;

		// Searches again only when no target is held or it has died, so a living target is kept
		// even if a nearer one appears.
		if(m_target == null || m_target.CurState == Creature.State.Dead ){
			var buffer = Field.Instance.OverlapCreature(~(1 << m_crt.Camp), m_crt.transform.localPosition, DetectRadius, 1 << 2 );
			//find m_target
			float nearest = float.MaxValue;
			Creature choose = null;
			foreach (var item in buffer)
			{ 
				var c = item.GetComponent<Creature>();
				// Keeps creatures within DetectAngle degrees of straight down: from the origin,
				// (100, -100) is 45 degrees off and kept, while (100, 0) is 90 and skipped.
				if( Vector3.Angle((c.transform.localPosition-m_crt.transform.localPosition).normalized, Vector3.down) > DetectAngle ) continue;

				float dist = Vector3.Distance( c.transform.localPosition, m_crt.transform.localPosition );
				if( dist < nearest ){
					choose = c; nearest = dist;
				}
			}

			m_target = choose;
		}

		if(CurContactEnemy!=null && m_crt.CanAction(0, CurContactEnemy)){
			m_crt.Action(0, CurContactEnemy);
		}else if(m_target != null && Vector3.Distance( m_target.transform.localPosition, transform.localPosition ) > float.Epsilon && CurContactBlock == null ){
			if(m_crt.CurState != Creature.State.Moving && CurContactEnemy == null){
				m_crt.MoveTo(m_target.transform.localPosition + Vector3.up*m_target.ScaleBiasFX*20.0f);
			}
		}else if(CurContactBlock != null && m_crt.CurState == Creature.State.Moving){
			m_crt.Idle();
		}

		if( m_counter >= LifeTime && m_crt.CurState != Creature.State.Dead){
			m_crt.Dead();
		}
	}

	public override void OnTriggerEnter(Collider cld){
		// Colliders tagged SpawnDoor skip the base contact handling.
		if(cld.tag == "SpawnDoor")return;
		base.OnTriggerEnter(cld);
	}
}
