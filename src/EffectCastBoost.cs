using UnityEngine;

/// <summary>
/// Each cast of the caster's skill at SkillIndex raises the caster's cast-speed multiplier and
/// lowers that skill's cooldown multiplier, both cumulatively and with caps. Both modifiers start
/// at 1.0 on activation. Inactive removes them and the cast handler. This effect works on Caster,
/// not Target; Start passes the same creature as both.
/// </summary>
public class EffectCastBoost : Effect {

    public float BiasCastSpeed = 0.5f;
    public float BiasCDAccel = 0.1f;
    public float MaxCastSpped = 4.0f;
    public float MaxCDAccel = 0.8f;
    public int SkillIndex = 1;

    /// <summary>
    /// Never reset by Active, so the cast count carries over if the same component is activated
    /// again.
    /// </summary>
    private int m_boost_count;    
    private string m_handle_speed;
    private string m_handle_cd;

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

        Caster.Skills[SkillIndex].OnCastSkill += OnCastSkill;
        m_handle_speed = Caster.AttribModifierCastSpeedBias.AddMul(1.0f);
        m_handle_cd = Caster.Skills[SkillIndex].AttribModifierCD.AddMul(1.0f);
    }

    public override void Inactive()
    {
        if (Caster != null)
        {
            // The event handler and the two modifiers are removed.
            Caster.Skills[SkillIndex].OnCastSkill -= OnCastSkill;
            Caster.AttribModifierCastSpeedBias.Remove(m_handle_speed);
            Caster.Skills[SkillIndex].AttribModifierCD.Remove(m_handle_cd);
        }

        base.Inactive();
    }

    public override void EffectUpdate()
    {
        base.EffectUpdate();        
    }

    private void OnCastSkill(Skill sk)
    {
        m_boost_count++;

        // After 3 casts, speed is 1 + 1.5 = 2.5 and cooldown is 1 − 0.3 = 0.7. Both caps are
        // reached at 8 casts, giving 5.0 and 0.2.
        Caster.AttribModifierCastSpeedBias.SetMul(m_handle_speed, 1.0f + Mathf.Min(MaxCastSpped, m_boost_count * BiasCastSpeed));
        Caster.Skills[SkillIndex].AttribModifierCD.SetMul(m_handle_cd, 1.0f - Mathf.Min(MaxCDAccel, m_boost_count * BiasCDAccel));
    }    
}
