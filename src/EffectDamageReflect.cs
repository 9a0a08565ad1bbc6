/*
 * Sends a flat amount of damage back to whoever hits the owning creature. Start activates the
 * effect with the creature as caster, Active subscribes OnBeHit to the caster's OnTakeDamage, and
 * Inactive unsubscribes it.
 */
using UnityEngine;

public class EffectDamageReflect : Effect
{
    public float ReflectValue = 10f;

    string m_handle;
    GameObject m_fx = null;

    void Start()
    {
        Creature crt = GetComponent<Creature>();
        if (crt != null)
        {
            Active(crt, null);
        }
    }

    public override void Active(Creature caster, Creature target)
    {
        // This guard prevents a second subscription when Active runs again.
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

        base.Inactive();
    }

    void OnBeHit(Creature hiter, Effect e, Creature be_hiter, float src, float ret)
    {
        // The reflected amount is ReflectValue passed through EffectBias and does not depend on
        // the incoming src; hits with no attacker reflect nothing.
        if (hiter != null)
        {
            FxPool.Instance.Alloc(FX_Target, hiter.Handle.gameObject);
            hiter.TakeDamage(Caster, this, EffectBias.CalcResult(ReflectValue));
        }
    }
}
