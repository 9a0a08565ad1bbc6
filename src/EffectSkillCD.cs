/*
 * Applies Rate as a cooldown multiplier to each of the target's skills, keeping one handle per
 * skill. Deactivation removes those multipliers and the FX.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectSkillCD : Effect
{
    public float Rate = 0.5f;

    private List<string> m_handle = new List<string>();
    private GameObject m_fx_target;

    public EffectSkillCD()
    {
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        for (int i = 0; i < Target.Skills.Count; i++) {
            m_handle.Add(Target.Skills[i].AttribModifierCD.AddMul(Rate));
        }
        m_fx_target = EnableTargetFX(target);
    }

    public override void Inactive()
    {
        if (Target != null)
        {
            for (int i = 0; i < Target.Skills.Count; i++) {
                // Handles are matched to skills by index, in the order Active added them.
                Target.Skills[i].AttribModifierCD.RemoveMul(m_handle[i]);
            }
        }
        m_handle.Clear();
        if (m_fx_target != null)
        {
            GameObject.DestroyObject(m_fx_target);
        }
        base.Inactive();
    }
}
