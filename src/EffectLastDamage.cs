/*
 * Damages the target every DamageInterval seconds. The amount is either a fraction of the target's
 * CurHP or a flat value scaled by bias and caster AP, and either way it is multiplied by
 * OverlyingCount.
 */
using UnityEngine;

public class EffectLastDamage : Effect
{
    public bool ByRate = false;
    public float DamageInterval = 1;
    public float DamageRate = 0.05f;
    public float DamageValue = 10;

    float m_damage_interval_counter = 0;

    void Start()
    {
    }

    public override void EffectUpdate()
    {
        m_damage_interval_counter += Time.deltaTime;

        if (m_damage_interval_counter >= DamageInterval)
        {
            // The counter is reset to zero rather than reduced by DamageInterval, so any time past
            // the interval is dropped on each tick.
            m_damage_interval_counter = 0;
            if (Target != null)
            {
                float damage = 0;
                if (ByRate)
                {
                    // Example: CurHP 1000 and DamageRate 0.05 give 50 per tick before
                    // OverlyingCount.
                    damage = Target.CurHP * DamageRate;
                }
                else
                {
                    damage = EffectBias.CalcResult(DamageValue);
                    if (Caster != null)
                    {
                        damage = Caster.AttribModifierAP.CalcResult(damage);
                    }
                }
                Target.TakeDamage(Caster, this, damage * OverlyingCount);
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
