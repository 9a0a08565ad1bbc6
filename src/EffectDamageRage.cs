/*
 * Puts the owning vehicle into a timed rage when an attacker damages it: the body sprites turn
 * pink and the main gun gets an additive damage-scale entry keyed BeRage. Start activates the
 * effect with the creature as caster. OnTakeDamage restarts the timer on every hit that has an
 * attacker, and EffectUpdate ends the rage once more than LastTime seconds pass without such a
 * hit. Inactive detaches the handler and ends any running rage.
 */
using UnityEngine;

public class EffectDamageRage : Effect
{
    public float DamageValue = 10f;
    public float LastTime = 5f;

    bool m_is_enter = false;
    float m_last_counter = 0f;

    Vehicle m_vehicle;
    string m_handle;
    GameObject m_fx = null;

    void Start()
    {
        Creature crt = GetComponent<Creature>();
        if (crt != null)
        {
            Active(crt, null);
        }

        // m_vehicle is fetched after Active; EnterRage and LeaveRage both dereference it.
        m_vehicle = GetComponent<Vehicle>();
    }

    public override void Active(Creature caster, Creature target)
    {
        // The IsEffectActive guard keeps OnBeHit from being subscribed twice.
        if (IsEffectActive)
        {
            return;
        }

        base.Active(caster, target);

        caster.OnTakeDamage += OnBeHit;
    }

    public override void Inactive()
    {
        if (Caster != null)
        {
            Caster.OnTakeDamage -= OnBeHit;
        }

        if (m_is_enter)
        {
            m_last_counter = 0f;
            LeaveRage();
        }

        base.Inactive();
    }

    public override void EffectUpdate()
    {
        if (m_is_enter)
        {
            m_last_counter += Time.deltaTime;
            if (m_last_counter > LastTime)
            {
                m_last_counter = 0f;

                LeaveRage();
            }
        }
    }

    void OnBeHit(Creature hiter, Effect e, Creature be_hiter, float src, float ret)
    {
        // Damage with no attacker (null hiter) neither starts the rage nor extends it.
        if (hiter != null)
        {
            if (!m_is_enter)
            {
                EnterRage();
            }

            m_last_counter = 0f;
        }
    }

    void EnterRage()
    {
        if (m_is_enter)
        {
            return;
        }

        m_is_enter = true;

        foreach (UISprite sprite in m_vehicle.RealBodyHandle.GetComponentsInChildren<UISprite>())
        {
            // Each sprite keeps its own alpha; only the RGB channels are tinted.
            sprite.color = new Color(1f, 0.7f, 0.7f, sprite.color.a);
        }

        // SetAdd under a fixed key means entering again replaces the entry instead of stacking it.
        m_vehicle.GunMain.AttribModDamageScale.SetAdd("BeRage", EffectBias.CalcResult(DamageValue));
    }

    void LeaveRage()
    {
        m_is_enter = false;
        foreach (UISprite sprite in m_vehicle.RealBodyHandle.GetComponentsInChildren<UISprite>())
        {
            sprite.color = new Color(1f, 1f, 1f, sprite.color.a);
        }
        m_vehicle.GunMain.AttribModDamageScale.RemoveAdd("BeRage");
    }
}
