/*
 * Raises the target's move-speed multiplier by ConvertRate each time the target takes damage, up
 * to 1 + MaxRate, and removes the multiplier on Inactive. When the component sits on a creature
 * and is not already active, Start activates it on that creature.
 */
using UnityEngine;

public class EffectAccelByDamage : Effect {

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
        // Starts at 1.0, so movement is unchanged until the first hit.
        m_handle = Target.AttribModifierMoveSpeed.AddMul(1.0f);
    }

    public override void Inactive()
    {
        if (Target != null)
        {
            Target.OnTakeDamage -= OnTakeDamage;
            Target.AttribModifierMoveSpeed.Remove(m_handle);
        }
        
        base.Inactive();
    }

    private void OnTakeDamage(Creature hiter, Effect e, Creature behit, float damage_src, float damage_ret)
    {
        // With ConvertRate 0.05, three hits give a multiplier of 1.15; with MaxRate 1 it stops
        // rising at 2.0 after 20 hits.
        m_cur_rate = Mathf.Min(MaxRate, m_cur_rate + ConvertRate);
        Target.AttribModifierMoveSpeed.SetMul(m_handle, 1.0f + m_cur_rate);
    }
}
