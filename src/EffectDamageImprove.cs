/*
 * Multiplies the target's AttribModifierReduceDamageBias by 1 + ImproveRate while the effect
 * lasts, and can attach a target FX to the caster.
 */
using UnityEngine;

public class EffectDamageImprove : Effect
{
    public float ImproveRate;
    public string ModifierKey = null;

    string m_handle;
    GameObject m_fx = null;

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        // In Once mode the multiplier is written under ModifierKey, so repeated activations
        // overwrite it instead of stacking, and m_handle is not set, so Inactive leaves it in
        // place. Other modes add an anonymous multiplier whose handle Inactive removes.
        if (Exist == ExistMode.Once)
        {
            target.AttribModifierReduceDamageBias.SetMul(ModifierKey, 1f + ImproveRate);
        }
        else
        {
            m_handle = target.AttribModifierReduceDamageBias.AddMul(1f + ImproveRate);
        }



        if (FX_Target != null)
        {
            // The FX is parented to the caster, not to the target.
            m_fx = Common.CreateObject(FX_Target, caster.gameObject);
        }
    }

    public override void Inactive()
    {
        if (Target != null && m_handle != null)
        {
            Target.AttribModifierReduceDamageBias.Remove(m_handle);
        }
        if (m_fx != null)
        {
            GameObject.DestroyObject(m_fx);
        }
        
        base.Inactive();
    }
}
