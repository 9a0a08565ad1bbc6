/*
 * Scales the caster's AttribModifierReduceDamageBias by 1 - ReduceRate while the effect is active.
 * Inactive removes that entry by its handle and destroys the FX.
 */
using UnityEngine;

public class EffectDamageReduce : Effect
{
    public float ReduceRate = 1f;

    Vehicle m_vehicle;
    string m_handle;
    GameObject m_fx = null;

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        // ReduceRate is clamped to 0..1 first. Example: 0.3 adds a multiplier of 0.7, and the
        // default 1 adds 0.
        m_handle = caster.AttribModifierReduceDamageBias.AddMul(1f - Mathf.Clamp01(ReduceRate));

        if (FX_Target != null)
        {
            m_fx = Common.CreateObject(FX_Target, caster.gameObject);
        }
    }

    public override void Inactive()
    {
        if (Caster != null)
        {
            Caster.AttribModifierReduceDamageBias.Remove(m_handle);
        }
        if (m_fx != null)
        {
            GameObject.DestroyObject(m_fx);
        }

        base.Inactive();
    }
}
