using UnityEngine;

/// <summary>
/// Raises the target's armor multiplier by ConvertRate on each hit the target takes, up to 1 +
/// MaxRate, and removes it on Inactive. When the component sits on a creature and is not already
/// active, Start activates it on that creature.
/// </summary>
public class EffectArmorByDamage : Effect {

    public float ConvertRate = 0.05f;
    public float MaxRate = 1.0f;

    private float m_cur_rate;    
    private string m_handle = string.Empty;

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

        Target.OnTakeDamage += OnTakeDamage;
        // Starts at 1.0, so armor is unchanged until the first hit.
        m_handle = Target.AttribModifierAmor.AddMul(1.0f);
    }

    public override void Inactive()
    {
        if (Target != null)
        {
            Target.OnTakeDamage -= OnTakeDamage;
            Target.AttribModifierAmor.Remove(m_handle);
        }
        
        base.Inactive();
    }

    private void OnTakeDamage(Creature hiter, Effect e, Creature behit, float damage_src, float damage_ret)
    {
        // With ConvertRate 0.05, four hits give 1.2, and the multiplier tops out at 2.0 when
        // MaxRate is 1.
        m_cur_rate = Mathf.Min(MaxRate, m_cur_rate + ConvertRate);
        Target.AttribModifierAmor.SetMul(m_handle, 1.0f + m_cur_rate);
    }
}
