/*
 * Changes the target's move speed through a multiplier. Its lifetime grows with how far the
 * effect's level is above the target's level. The multiplier and target FX are removed on
 * deactivation.
 */
using UnityEngine;
using System.Linq;

public class EffectMoveSpeed : Effect
{
    public float Rate = 0.5f;

    private string m_handle;
    private GameObject m_fx_target;

    public float LifeTimeEffectByRank = 1;

    public EffectMoveSpeed()
    {
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        m_handle = target.AttribModifierMoveSpeed.AddMul(Mathf.Max(0, Rate));
        // Example: LifeTime 3, Level 5 against target level 3 and LifeTimeEffectByRank 1 give 5
        // seconds before bias. The result is never below 0.5.
        LifeTime += (Level - target.Level) * LifeTimeEffectByRank;
        LifeTime = Mathf.Max(0.5f, EffectBias.CalcResult(LifeTime));
        m_fx_target = EnableTargetFX(target);
    }

    public override void Inactive()
    {
        if (Target != null)
        {
            Target.AttribModifierMoveSpeed.RemoveMul(m_handle);
        }
        if (m_fx_target != null)
        {
            GameObject.DestroyObject(m_fx_target);
        }
        base.Inactive();
    }
}
