/*
 * Stuns a target for a biased duration: breakable skills are disabled, and every skill's
 * direct-damage effects get a Dizzy multiplier of 1 - ReduceDamage. Inactive undoes both and
 * destroys the FX.
 */
using UnityEngine;

public class EffectDizzy : Effect
{
    GameObject m_fx_target;

    public float LifeTimeEffectByRank = 1f;
    public float ReduceDamage = 0.2f;

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        // The duration goes through EffectBias with a floor of 0.5 seconds. LifeTime itself is
        // overwritten, so a later activation of the same instance starts from the value the
        // previous one left.
        float keep_time = LifeTime * 1;
        LifeTime = Mathf.Max(0.5f, EffectBias.CalcResult(keep_time));

        foreach (Skill skill in Target.Skills)
        {
            if (skill.CanBreak)
            {
                skill.Disable = true;
            }

            foreach (EffectDirectDamage eddmg in skill.GetComponentsInChildren<EffectDirectDamage>())
            {
                // The Dizzy key is set on every skill, breakable or not, so skills that keep
                // running also deal less. Example: ReduceDamage 0.2 sets 0.8.
                eddmg.EffectBias.SetMul("Dizzy", (1f - ReduceDamage));
            }
        }

        m_fx_target = EnableTargetFX(target);
    }

    public override void Inactive()
    {
        if (Target != null)
        {
            foreach (Skill skill in Target.Skills)
            {
                if (skill.CanBreak)
                {
                    // Only CanBreak skills are re-enabled, matching what Active disabled.
                    skill.Disable = false;
                }
                foreach (EffectDirectDamage eddmg in skill.GetComponentsInChildren<EffectDirectDamage>())
                {
                    eddmg.EffectBias.Remove("Dizzy");
                }
            }
        }

        if (m_fx_target != null)
        {
            DestroyObject(m_fx_target);
        }

        base.Inactive();
    }
}
