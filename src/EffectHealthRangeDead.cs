/*
 * Gives a creature a death trigger. When the watched target dies, each creature of the caster's
 * camp within HealthRange of the caster gets its own probability roll and may be healed. A source
 * effect is then spawned where the dead creature stood.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectHealthRangeDead : Effect
{
    public GameObject PrefabSrcFX;

    public float HealthValue = 100;
    public float HealthRange = 200;

    /// <summary>
    /// If the component sits directly on a creature and is not active yet, it activates itself with
    /// that creature as both caster and target.
    /// </summary>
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

    void Update()
    {
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        Target.OnDead += OnDead;
    }

    public override void Inactive()
    {
        if (Target != null)
        {
            Target.OnDead -= OnDead;
        }
        base.Inactive();
    }

    void OnDead(Creature crt)
    {
        // The heal amount is computed once per death and shared by every creature that passes its
        // roll.
        float result = EffectBias.CalcResult(HealthValue);
        if (Caster != null)
        {
            result = Caster.AttribModifierRP.CalcResult(result);
        }
        // 1 << Camp builds a bit mask that selects only the caster's camp.
        List<GameObject> list = Field.Instance.OverlapCreature(1 << Caster.Camp, Caster.transform.localPosition, HealthRange);
        foreach(GameObject obj in list)
        {
            Creature obj_crt = obj.GetComponent<Creature>();
            // Each ally in range rolls against its own InfectionEffect.
            if (!CheckProbability(obj_crt.InfectionEffect))
            {
                continue;
            }
            obj_crt.TakeHealth(result);
            EnableTargetFX(obj.GetComponent<Creature>());
        }

        GameObject cfx = Common.CreateObject(PrefabSrcFX, CameraHandle.Instance.gameObject);
        cfx.transform.localPosition = crt.transform.localPosition;
    }
}
