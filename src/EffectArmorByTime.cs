using UnityEngine;

/// <summary>
/// Gives the target an armor bonus that starts at 1 + InitRate and falls by Reduce per second to 1.
/// The multiplier is removed on Inactive. When the component sits on a creature and is not already
/// active, Start activates it on that creature.
/// </summary>
public class EffectArmorByTime : Effect {

    public float InitRate = 1.0f;
    public float Reduce = 0.05f;
    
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

        m_cur_rate = InitRate;
        m_handle = Target.AttribModifierAmor.AddMul(1.0f);
    }

    public override void Inactive()
    {
        if (Target != null)
        {
            Target.AttribModifierAmor.Remove(m_handle);
        }
        
        base.Inactive();
    }

    public override void EffectUpdate()
    {
        base.EffectUpdate();

        // With InitRate 1 and Reduce 0.05, the multiplier goes from 2.0 to 1.0 over 20 seconds and
        // then stays there.
        m_cur_rate -= Reduce * Time.deltaTime;
        m_cur_rate = Mathf.Max(0.0f, m_cur_rate);

        Target.AttribModifierAmor.SetMul(m_handle, 1.0f + m_cur_rate);
    }
}
