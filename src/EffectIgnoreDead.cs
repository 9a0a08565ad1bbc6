/*
 * Lets the caster survive up to IgnoreCount lethal hits. Before damage lands, a hit that would
 * take all remaining HP leaves the caster at 1 HP, and a zero multiplier is added to its
 * damage-reduction bias. The after-damage handler then removes that multiplier.
 */
using UnityEngine;

public class EffectIgnoreDead : Effect
{
    public int IgnoreCount = 3;

    /// <summary>
    /// Counts the lethal hits already absorbed and is never reset. With IgnoreCount 3, the fourth
    /// lethal hit applies normally.
    /// </summary>
    int m_cur_ignore;

    string m_handle = string.Empty;
    void Start()
    {
        Creature crt = GetComponent<Creature>();
        if (!IsEffectActive && crt != null)
        {
            Active(crt, crt);
        }
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        Caster.OnPreTakeDamage += OnPreTakeDamage;
        Caster.OnTakeDamage += OnTakeDamage;
    }

    public override void Inactive()
    {
        if (Caster != null)
        {
            Caster.OnPreTakeDamage -= OnPreTakeDamage;
            Caster.OnTakeDamage -= OnTakeDamage;
        }
        base.Inactive();
    }

    void OnPreTakeDamage(Creature hiter, Effect e, Creature behit, float damage_src)
    {
        if (m_cur_ignore < IgnoreCount)
        {
            if (behit.RemainHP <= damage_src)
            {
                m_cur_ignore++;
                // The handle is kept so that OnTakeDamage can remove this multiplier once the
                // current hit has been applied.
                m_handle = Caster.AttribModifierReduceDamageBias.AddMul(0);
                behit.RemainHP = 1;
            }
        }
    }

    void OnTakeDamage(Creature hiter, Effect e, Creature behit, float damage_src, float damage_ret)
    {
        if(m_handle != string.Empty)
        {
            Caster.AttribModifierReduceDamageBias.RemoveMul(m_handle);
            m_handle = string.Empty;
        }
    }
}
