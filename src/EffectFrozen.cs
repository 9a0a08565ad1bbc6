/*
 * Freezes a target with a move-speed multiplier of 0, disables all of its skills and shows target
 * FX. Inactive removes the multiplier by its handle, sets Disable to false on every skill and
 * destroys the FX.
 */
using UnityEngine;

public class EffectFrozen : Effect
{
    GameObject m_fx_target;
    string m_handle = null;

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        m_handle = Target.AttribModifierMoveSpeed.AddMul(0f);

        foreach (Skill skill in Target.Skills)
        {
            skill.Disable = true;
        }

        m_fx_target = EnableTargetFX(target);
    }

    public override void Inactive()
    {
        if (Target != null)
        {
            Target.AttribModifierMoveSpeed.Remove(m_handle);
            foreach (Skill skill in Target.Skills)
            {
                skill.Disable = false;
            }
        }

        if (m_fx_target != null)
        {
            DestroyObject(m_fx_target);
        }

        base.Inactive();
    }
}
