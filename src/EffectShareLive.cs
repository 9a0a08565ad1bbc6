/*
 * Ties this creature's life to the caster: when the caster dies, the creature on this GameObject
 * dies too.
 */
using UnityEngine;

public class EffectShareLive : Effect
{
    public EffectShareLive()
    {
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        Caster.OnDead += OnSourceDead;
    }

    public override void Inactive()
    {
        if (Caster != null)
        {
            Caster.OnDead -= OnSourceDead;
        }
        base.Inactive();
    }

    void OnSourceDead(Creature src)
    {
        Creature crt = GetComponent<Creature>();
        crt.Dead();
    }
}
