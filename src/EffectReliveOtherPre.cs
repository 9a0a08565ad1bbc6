/*
 * First half of a revive. CanCast requires a suitable corpse, and Active claims the nearest one by
 * attaching an EffectReliveOtherFlag bound to the caster. ForReliveCrt then exposes that corpse to
 * EffectReliveOther.
 */
using UnityEngine;

public class EffectReliveOtherPre : Effect
{
    public GameObject PrefabSummonFX;

    /// <summary>
    /// When SameOther is set, revivers and revivable creatures must share this value.
    /// </summary>
    public int ReliveFlag = 0;

    Creature m_for_relive_crt = null;

    public float SummonRange = 200;
    public bool SameOther = true;

    public Creature ForReliveCrt
    {
        get { return m_for_relive_crt; }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public override bool CanCast(Creature crt_caster, Creature crt_target)
    {
        if(!base.CanCast(crt_caster, crt_target))
        {
            return false;
        }
        
        if(FindNearest(crt_caster) == null)
        {
            return false;
        }
        return true;
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        m_for_relive_crt = FindNearest(caster);
        if(ForReliveCrt == null)
        {
            return;
        }

        EffectReliveOtherFlag eff_flag = ForReliveCrt.gameObject.AddComponent<EffectReliveOtherFlag>();
        eff_flag.PrefabSummonFX = PrefabSummonFX;
        eff_flag.Create(caster);
    }

    public override void Inactive()
    {
        base.Inactive();
    }


    /// <summary>
    /// Scans every Creature under the camera handle and returns the nearest one within SummonRange
    /// that passes all the filters, or null.
    /// </summary>
    Creature FindNearest(Creature caster)
    {
        float min_distance = float.MaxValue;
        Creature min_crt = null;
        Creature[] crts = CameraHandle.Instance.gameObject.GetComponentsInChildren<Creature>();
        foreach(Creature crt in crts)
        {
            // Skips living creatures and corpses whose StateCounter is still below 1.
            if(crt.CurState != Creature.State.Dead || crt.StateCounter < 1)
            {
                continue;
            }
            if(crt.InfectionEffect == 0)
            {
                continue;
            }
            // With SameOther, the corpse must itself carry an EffectReliveOtherPre with the same
            // ReliveFlag.
            if (SameOther)
            {
                EffectReliveOtherPre pre = crt.gameObject.GetComponentInChildren<EffectReliveOtherPre>();
                if (pre == null || pre.ReliveFlag != ReliveFlag)
                {
                    continue;
                }
            }
            EffectReliveOtherFlag flag = crt.gameObject.GetComponent<EffectReliveOtherFlag>();
            // A flag from another caster blocks this corpse even when Idle, because Cancel keeps
            // the caster. A finished flag blocks every caster.
            if (flag != null && flag.Caster != caster)
            {
                continue;
            }
            if(flag != null && flag.CurState == EffectReliveOtherFlag.State.Over)
            {
                continue;
            }

            float distance = Vector3.Distance(caster.transform.localPosition, crt.transform.localPosition);
            // The comparisons are strict, so a corpse exactly at SummonRange is excluded and on a
            // tie the first one found wins.
            if(distance < SummonRange && distance < min_distance)
            {
                min_crt = crt;
                min_distance = distance;
            }
        }
        return min_crt;
    }

}
