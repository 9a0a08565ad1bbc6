/*
 * Watches the target. When the target dies, MoveSpeedRate is added as a move speed multiplier on
 * the caster, provided the caster still exists.
 */
using UnityEngine;

public class EffectSourceMoveBoost : Effect
{
    public float MoveSpeedRate = 1.5f;

    public EffectSourceMoveBoost()
    {
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        if(Target != null) {
            Target.OnDead += OnDead;
        }
    }

    public override void Inactive()
    {
        if(Target != null) {
            Target.OnDead -= OnDead;
        }
        base.Inactive();
    }

    void OnDead(Creature src)
    {
        if (Caster != null)
        {
            Caster.AttribModifierMoveSpeed.AddMul(MoveSpeedRate);
        }
    }
}
