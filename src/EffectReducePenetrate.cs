/*
 * Weakens the caster's penetrating bullets each time one hits. Direct-damage effects on the bullet
 * get a "ReducePenetrate" multiplier, the bullet's speed gets the same rate, and the bullet
 * shrinks.
 */
using UnityEngine;

public class EffectReducePenetrate : Effect
{
    public float ReduceRate = 0.5f;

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

        Caster.OnBulletHit += OnBulletHit;
    }

    public override void Inactive()
    {
        if (Caster != null)
        {
            Caster.OnBulletHit -= OnBulletHit;
        }
        base.Inactive();
    }

    void OnBulletHit(Bullet blt, Creature behit)
    {
        if (blt.IsPenetrate)
        {
            EffectDirectDamage[] e_ds = blt.GetComponentsInChildren<EffectDirectDamage>();
            foreach (EffectDirectDamage e in e_ds)
            {
                // The Has check applies the damage multiplier only once per damage effect, on its
                // first penetration hit.
                if (!e.EffectBias.Has("ReducePenetrate"))
                {
                    e.EffectBias.SetMul("ReducePenetrate", ReduceRate);

                    if (FX_Target != null)
                    {
                        EnableTargetFX(Caster);
                    }
                }
            }
            blt.GetComponent<BulletPath>().AttribModifierSpeed.SetMul("ReducePenetrate", ReduceRate);
            // Scale compounds on every hit: 1, then 0.8, then 0.64.
            blt.transform.localScale *= 1 - 0.2f;
        }
    }
}
