/*
 * Completes a revive. It reads the corpse claimed by the caster's EffectReliveOtherPre, spawns
 * PrefabSummon at that corpse's position, then finishes the corpse's flag.
 */
using UnityEngine;

public class EffectReliveOther : Effect
{
    public GameObject PrefabSummon;

    void Start()
    {
    }

    void Update()
    {
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        Creature crt = caster.GetComponentInChildren<EffectReliveOtherPre>().ForReliveCrt;
        if(crt == null)
        {
            return;
        }

        GameObject obj = Common.CreateObject(PrefabSummon, CameraHandle.Instance.gameObject);
        obj.transform.localPosition = crt.transform.localPosition;
        Creature new_crt = obj.GetComponent<Creature>();
        new_crt.Create();

        // Finish ends the claim and resets the corpse's dead stay time to 1.
        crt.GetComponent<EffectReliveOtherFlag>().Finish();
    }
}
