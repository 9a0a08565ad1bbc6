/*
 * Reacts when a creature enters this creature's trigger. If it is a monster of the same camp and
 * space layer but a different prototype, PrefabEffect is applied to it with probability
 * TouchProbability. A creature that already carries an EffectMoveSpeed keyed
 * "EffectMoveSpeedTouch" is skipped.
 */
using UnityEngine;

public class EffectMoveSpeedTouch : Effect
{
    public float Camp;
    public EffectMoveSpeed PrefabEffect;

    public float MoveSpeedRate = 1.5f;
    public float TouchProbability = 0.25f;
    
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

    }

    public override void Inactive()
    {
        base.Inactive();
    }

    public virtual void OnTriggerEnter(Collider cld)
    {
        Creature crt = cld.gameObject.GetComponent<Creature>();
        // Does nothing before activation, and colliders without a Creature are ignored.
        if (Caster != null && crt != null && crt.SpaceLayer == Caster.SpaceLayer)
        {
            Monster m1 = crt.GetComponent<Monster>();
            Monster m2 = Caster.GetComponent<Monster>();
            // Both sides must be monsters, and monsters with the same Proto.Key are excluded.
            if(m1 != null && m2 != null && m1.Proto.Key != m2.Proto.Key)
            {
                // With TouchProbability 0.25, Random.Range(0f, 1f) lets about a quarter of
                // contacts through.
                if (crt.Camp == Caster.Camp && UnityEngine.Random.Range(0f, 1f) < TouchProbability)
                {
                    bool can_eff = true;
                    EffectMoveSpeed[] effs = crt.GetComponents<EffectMoveSpeed>();
                    // This key check keeps the touch-given speed effect to one per creature, so
                    // repeated contacts don't stack it.
                    foreach (EffectMoveSpeed eff in effs)
                    {
                        if (eff.Key == "EffectMoveSpeedTouch")
                        {
                            can_eff = false;
                            break;
                        }
                    }
                    if (can_eff)
                    {
                        Effect.ActiveGeneral(PrefabEffect, Caster, crt);
                    }
                }
            }
        }
    }
}
