/*
 * Allows casting only when the caster's RemainHP is below NearRate of its CurHP and the target is
 * farther away than DistanceEnermy.
 */
using UnityEngine;

public class EffectDeadNear : Effect
{
    public float NearRate = 0.25f;
    public float DistanceEnermy = 400f;

    void Start()
    {

    }

    public override bool CanCast(Creature crt_caster, Creature crt_target)
    {
        if (!base.CanCast(crt_caster, crt_target))
        {
            return false;
        }

        // Example: 20 out of 100 gives 0.2, which passes the default threshold of 0.25.
        float rate = crt_caster.RemainHP / crt_caster.CurHP;

        float distance = Vector3.Distance(crt_target.transform.localPosition, crt_caster.transform.localPosition);

        return rate < NearRate && distance > DistanceEnermy;
    }
}
