using UnityEngine;

/// <summary>
/// Adds an armor multiplier to the target while active and shows the target FX, and Inactive
/// removes both. The multiplier starts from AmmorRate and, unless IgnoreTargetLevel is set, adds
/// EffectByRank for each level this effect is above the target. It then passes through EffectBias.
/// </summary>
public class EffectAmmor : Effect {

    public bool IgnoreTargetLevel;
    public bool IsClamp;
    public float AmmorRate = 0.5f;
    public float EffectByRank = 0.25f;

    private string m_handle;
    private GameObject m_fx_target;

	void Start ()
    {
        if (!IsEffectActive)
        {
            Creature crt = GetComponent<Creature>();
            if (crt != null)
            {
                Active(crt, crt);
            }
        }
	}

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        if (IgnoreTargetLevel)
        {
            // The clamped path treats the rate as a fraction in 0..1 and runs its complement
            // through the bias, clamps it, then flips it back, so the result stays in 0..1.
            if (IsClamp)
            {
                float bias = Mathf.Clamp01(AmmorRate);
                bias = 1.0f - Mathf.Clamp01(EffectBias.CalcResult(1.0f - bias));

                m_handle = target.AttribModifierAmor.AddMul(bias);
            }
            else
            {
                float bias = Mathf.Max(0.0f, AmmorRate);
                bias = EffectBias.CalcResult(bias);

                m_handle = target.AttribModifierAmor.AddMul(bias);
            }
        }
        else
        {
            if (IsClamp)
            {
                // With AmmorRate 0.5, Level 3, target Level 1 and EffectByRank 0.25, the sum is
                // 1.0. It is already at the clamp limit, and a lower-level effect reduces it.
                float bias = Mathf.Clamp01(AmmorRate + (this.Level - target.Level) * EffectByRank);
                bias = 1.0f - Mathf.Clamp01(EffectBias.CalcResult(1.0f - bias));

                m_handle = target.AttribModifierAmor.AddMul(bias);
            }
            else
            {
                // This path is only floored at zero, so a large level advantage can push the
                // multiplier well above 1 before the bias.
                float bias = Mathf.Max(0.0f, AmmorRate + (this.Level - target.Level) * EffectByRank);
                bias = EffectBias.CalcResult(bias);

                m_handle = target.AttribModifierAmor.AddMul(bias);
            }
        }
        
        m_fx_target = EnableTargetFX(target);
    }

    public override void Inactive()
    {
        if (Target != null)
        {
            Target.AttribModifierAmor.Remove(m_handle);
        }

        if (m_fx_target != null)
        {
            GameObject.DestroyObject(m_fx_target);
        }        

        base.Inactive();
    }
}
