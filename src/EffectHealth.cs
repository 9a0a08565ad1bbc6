/*
 * Heals a target once, either by HealthRate of its CurHP or by a biased, RP-scaled HealthValue
 * times three times the target's Level, then shows the target FX.
 */
using UnityEngine;

public class EffectHealth : Effect
{
    public bool IsByRate = false;
    public float HealthValue = 4f;
    public float HealthRate = 0.1f;


    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        float heal;
        if (IsByRate)
        {
            heal = target.CurHP * HealthRate;
        }
        else
        {
            heal = EffectBias.CalcResult(HealthValue);
            if (caster != null)
            {
                heal = caster.AttribModifierRP.CalcResult(heal);
            }

            // Example: HealthValue 4 left unchanged by the modifiers and a target Level of 2 heal
            // 24.
            heal *= target.Level * 3;
        }

        target.TakeHealth(heal);

        EnableTargetFX(target);
    }

    public override void Inactive()
    {
        base.Inactive();
    }
}
