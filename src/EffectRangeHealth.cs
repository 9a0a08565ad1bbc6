/*
 * On activation, heals up to MaxHealthCount creatures of the caster's camp within HealthRange,
 * most injured first. EffectAdd may also be applied to each healed creature other than the caster.
 * Target FX is added unless an instance of it already sits under the creature's Handle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EffectRangeHealth : Effect
{
    public Effect EffectAdd;
    public float HealthValue = 100;
    public float HealthRange = 200;

    public int MaxHealthCount = 5;

    void Start()
    {
    }

    void Update()
    {
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        List<GameObject> list = Field.Instance.OverlapCreature(1 << caster.Camp, caster.transform.localPosition, HealthRange);
        List<Creature> crt_list = new List<Creature>();
        foreach (GameObject obj in list)
        {
            crt_list.Add(obj.GetComponent<Creature>());
        }
        crt_list.Sort(SortByRemainHP);

        // Places count by sorted position. Creatures skipped by the probability roll or for full
        // HP still use up one of the MaxHealthCount places.
        for (int i = 0; i < crt_list.Count && i < MaxHealthCount; i++)
        {
            Creature crt = crt_list[i];
            if (!CheckProbability(crt.InfectionEffect))
            {
                continue;
            }
            if (crt.RemainHP == crt.CurHP)
            {
                continue;
            }
            float result = EffectBias.CalcResult(HealthValue);
            if (Caster != null)
            {
                result = Caster.AttribModifierRP.CalcResult(result);
            }
            crt.TakeHealth(result);
            if (EffectAdd != null && crt != Caster)
            {
                Effect.ActiveGeneral(EffectAdd, Caster, crt);
            }

            // Looks for a direct child of Handle whose name contains the FX prefab's name, so that
            // heal FX are not stacked.
            bool same = false;
            Transform[] t_chd = crt.GetComponentsInChildren<Transform>();
            foreach (Transform t in t_chd)
            {
                if (t.parent == crt.Handle.gameObject.transform)
                {
                    if (FX_Target != null && t.name.Contains(FX_Target.name))
                    {
                        same = true;
                        break;
                    }
                }
            }
            if (!same)
            {
                EnableTargetFX(crt);
            }
        }
    }

    /// <summary>
    /// Orders by missing HP (CurHP minus RemainHP), largest first. With 30 missing against 10 it
    /// returns -20, so the first creature sorts earlier. The int cast truncates, so differences
    /// under 1 compare as equal.
    /// </summary>
    static int SortByRemainHP(Creature crt0, Creature crt1)
    {
        return (int)-((crt0.CurHP - crt0.RemainHP) - (crt1.CurHP - crt1.RemainHP));
    }
}
