/*
 * While active, applies ReduceRate as a multiplier on the target's damage-reduction bias and sets
 * its AmorGrowTimeLimit to 0.5. Deactivation removes the multiplier by its stored handle and
 * restores the saved limit.
 */
using UnityEngine;

public class EffectShieldWall : Effect
{
    private string m_handle;
    private float m_time_limit;
    public float ReduceRate = 0.2f;

    public EffectShieldWall()
    {
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        m_handle = target.AttribModifierReduceDamageBias.AddMul(ReduceRate);
        m_time_limit = target.AmorGrowTimeLimit;
        target.AmorGrowTimeLimit = 0.5f;
    }

    public override void Inactive()
    {
        if (Target != null)
        {
            Target.AmorGrowTimeLimit = m_time_limit;
            Target.AttribModifierReduceDamageBias.RemoveMul(m_handle);
        }
        base.Inactive();
    }
}
