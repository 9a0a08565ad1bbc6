using UnityEngine;

/// <summary>
/// While the chosen skill is being cast, damage taken is turned into an AP multiplier, capped at
/// MaxDamage.
/// </summary>
public class EffectCastDamageConvert : Effect {

    public float ConvertRate = 0.1f;
    public float MaxDamage = 100.0f;
    public int SkillIndex;

    private string m_handle;
    private bool m_is_trigger;
    private float m_damage_counter;
    private GameObject m_fx_target;

    void Start()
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

        Target.Skills[SkillIndex].OnPreCastSkill += OnPreCast;
        Target.Skills[SkillIndex].OnCastOver += OnCastOver;
        Target.OnTakeDamage += OnTakeDamage;
    }

    public override void Inactive()
    {
        if (Target != null)
        {
            Target.Skills[SkillIndex].OnPreCastSkill -= OnPreCast;
            Target.Skills[SkillIndex].OnCastOver -= OnCastOver;
            Target.OnTakeDamage -= OnTakeDamage;
            if (m_is_trigger)
            {
                m_is_trigger = false;
                Target.AttribModifierAP.Remove(m_handle);
            }
        }
        base.Inactive();
    }

    private void OnPreCast(Skill sk)
    {
        m_is_trigger = true;
        m_damage_counter = 0.0f;
        // Each cast adds a new modifier that OnCastOver removes, or Inactive if the effect ends
        // mid-cast.
        m_handle = Target.AttribModifierAP.AddMul(1.0f);
    }

    private void OnCastOver(Skill sk)
    {
        m_is_trigger = false;
        Target.AttribModifierAP.Remove(m_handle);
    }

    private void OnTakeDamage(Creature hiter, Effect e, Creature behit, float damage_src, float damage_ret)
    {
        if (m_is_trigger)
        {
            m_damage_counter += damage_src;
            // Starts at x1.0 and grows with the damage taken, e.g. 50 damage taken * 0.1 gives x6.
            Target.AttribModifierAP.SetMul(m_handle, 1.0f + Mathf.Min(MaxDamage, m_damage_counter * ConvertRate));
        }
    }
}
