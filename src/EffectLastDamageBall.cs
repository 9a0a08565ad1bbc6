/*
 * Deals periodic damage proportional to the target's CurHP every DamageInterval seconds.
 */
using UnityEngine;

public class EffectLastDamageBall : Effect
{
    public float DamageInterval = 1;
    public float DamageRate = 0.05f;

    float m_damage_interval_counter = 0;

    void Start()
    {
    }

    public override void EffectUpdate()
    {
        m_damage_interval_counter += Time.deltaTime;

        if (m_damage_interval_counter >= DamageInterval)
        {
            m_damage_interval_counter = 0;
            if (Target != null)
            {
                // Bias applies to the rate, not to the damage: rate 0.05 unchanged by bias with
                // CurHP 400 gives 20. There is no AP scaling and no OverlyingCount factor.
                float damage = EffectBias.CalcResult(DamageRate);
                damage *= Target.CurHP;

                Target.TakeDamage(Caster, this, damage);
                EnableTargetFX(Target);
            }
        }
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        if (Target != null)
        {
            EnableTargetFX(Target);
        }
    }
}
