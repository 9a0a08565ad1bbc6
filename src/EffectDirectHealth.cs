/*
 * Heals a target once by HealthValue passed through this effect's bias and, when there is a
 * caster, through its RP modifier, then shows the target FX; a null target does nothing.
 */
using UnityEngine;

public class EffectDirectHealth : Effect
{
    public float HealthValue = 100f;

    void Start()
    {
    }

    void Update()
    {

    }

    public override void Active(Creature caster, Creature target)
    {
        if (target == null)
        {
            return;
        }

        base.Active(caster, target);

        float damage = EffectBias.CalcResult(HealthValue);

        if (caster != null)
        {
            damage = caster.AttribModifierRP.CalcResult(damage);
        }

        target.TakeHealth(damage);

        EnableTargetFX(target);
    }
}
