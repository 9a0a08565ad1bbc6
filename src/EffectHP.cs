/*
 * Raises the HP multiplier stored on the target under this effect's Key by Rate on each
 * activation, up to MaxRate. Example: with Rate 0.1 and MaxRate 1.5, successive activations give
 * 1.1, 1.2 and so on, stopping at 1.5.
 */
using UnityEngine;

public class EffectHP : Effect
{
    public float Rate = 0.1f;
    public float MaxRate = 1f;

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        float mul;
        if (target.AttribModifierHP.GetMul(Key, out mul))
        {
            target.AttribModifierHP.SetMul(Key, Mathf.Min(MaxRate, mul + Rate));
        }
        else
        {
            target.AttribModifierHP.SetMul(Key, Mathf.Min(MaxRate, 1f + Rate));
        }
    }
}
