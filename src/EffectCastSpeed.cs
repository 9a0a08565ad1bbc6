using UnityEngine;

/// <summary>
/// Adds a cast-speed multiplier of Rate, floored at zero, to the target and shows the target FX;
/// Inactive removes both. It has no Start, so it only runs when Active is called on it.
/// </summary>
public class EffectCastSpeed : Effect {

    public float Rate = 0.5f;

    private string m_handle;
    private GameObject m_fx_target;
    
    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        m_handle = target.AttribModifierCastSpeedBias.AddMul(Mathf.Max(0.0f, Rate)); 
        
        m_fx_target = EnableTargetFX(target);
    }

    public override void Inactive()
    {
        if (Target != null)
        {
            Target.AttribModifierCastSpeedBias.Remove(m_handle);
        }

        if (m_fx_target != null)
        {
            GameObject.DestroyObject(m_fx_target);
        }

        base.Inactive();
    }
}
