/*
 * Gives the vehicle morale when it takes damage from a hitter, at most once per RevCD seconds. The
 * effect activates itself in Start when it sits on a Creature, and IsEffectActive guards against
 * activating twice.
 */
using UnityEngine;

public class EffectVehicleBeDamageRevMorale : Effect
{
	public float RevValue = 1;
	public float RevCD = 0;	
	private float m_rec_cd_counter = 0;
    private Vehicle m_vehicle = null;
	// Use this for initialization
	void Start ()
	{
		Creature crt = GetComponent<Creature>();
		if (crt != null)
		{
			Active(crt,null);
		}

        m_vehicle = GetComponent<Vehicle>();

	}
	
	public override void Active(Creature caster,Creature target)
	{
		if (IsEffectActive) return;
		base.Active(caster,target);

		caster.OnTakeDamage += OnBeHit;
	}

	public override void Inactive()
	{
        if (Caster != null)
        {
            Caster.OnTakeDamage -= OnBeHit;
        }
		base.Inactive();
	}

	public override void EffectUpdate ()
	{
		// The cooldown counter keeps falling below zero while idle, so the next hit after RevCD
		// seconds always counts.
		m_rec_cd_counter -= Time.deltaTime;
	}

    private void OnBeHit(Creature hiter, Effect e, Creature be_hiter, float src, float ret)
    {
        // Hits with no hitter are ignored. For example, with RevCD 2 and hits at 0, 1 and 2.5
        // seconds, morale rises at 0 and at 2.5. With RevCD 0, every hit counts.
        if (hiter != null && m_rec_cd_counter <= 0)
        {
            m_vehicle.Morale += RevValue;
            m_rec_cd_counter = RevCD;
        }
    }
}
