/*
 * Heals the target each time more than Duration seconds have built up, by HealthValue passed
 * through the bias and RP modifiers and then multiplied by the target's Level.
 */
using UnityEngine;

public class EffectHealthByTime : Effect
{
    public float HealthValue = 1f;
    public float Duration = 1f;

    private float m_counter;

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);
    }

    public override void Inactive()
    {
        base.Inactive();
    }

    public override void EffectUpdate()
    {
        base.EffectUpdate();

        if (Target != null)
        {
            float heal = EffectBias.CalcResult(HealthValue);

            if (Caster != null)
            {
                heal = Caster.AttribModifierRP.CalcResult(heal);
            }

            // The counter only advances while there is a target and resets to 0 after each tick,
            // so time past Duration is dropped. Example: HealthValue 1 and Level 5 heal 5 per
            // tick.
            m_counter += Time.deltaTime;

            if (m_counter > Duration)
            {
                m_counter = 0f;
                Target.TakeHealth(heal * Target.Level);

                EnableTargetFX(Target);
            }
        }
    }
}
