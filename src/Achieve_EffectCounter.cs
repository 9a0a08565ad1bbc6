/*
 * Scores once when the number of live EffectType effects on camp 0 targets reaches UppderCount,
 * then ignores new activations for ResetTime seconds. OnEffectActive adds effects to m_units and
 * OnEffectInactive removes them, so the set holds only effects that are active now. Update runs
 * the cool-down timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achieve_EffectCounter : AchieveBase
{
    public System.Type EffectType;
    public int UppderCount;
    public float ResetTime = 10f;

    bool m_is_effected = false;
    float m_counter_effect = 0;

    HashSet<Effect> m_units = new HashSet<Effect>();

    public override void Active()
    {
        base.Active();
        Effect.OnStaticActive += OnEffectActive;
        Effect.OnStaticInActive += OnEffectInactive;
    }

    public override void Inactive()
    {
        Effect.OnStaticActive -= OnEffectActive;
        Effect.OnStaticInActive -= OnEffectInactive;
        base.Inactive();
    }

    void Update()
    {
        if (m_is_effected)
        {
            // After a score, deltaTime accumulates until it passes ResetTime (10 seconds by
            // default). Counting then resumes with the timer back at 0.
            m_counter_effect += Time.deltaTime;
            if (m_counter_effect > ResetTime)
            {
                m_is_effected = false;
                m_counter_effect = 0;
            }
        }
    }

    void OnEffectActive(Effect effect)
    {
        if (!EffectType.IsInstanceOfType(effect))
            return;
        // During the cool-down, new effects are not added to m_units either, so they do not count
        // toward the next score.
        if (m_is_effected)
            return;
        if (effect.Target.Camp != 0)
            return;
        m_units.Add(effect);
        if (m_units.Count >= UppderCount)
        {
            m_is_effected = true;
            Param++;
            for (int i = 0; i < CountTable.Length; ++i)
            {
                if (CountTable[i] == Param)
                    FinishStage = i + 1;
            }
        }
    }

    void OnEffectInactive(Effect effect)
    {
        if (m_units.Contains(effect))
            m_units.Remove(effect);
    }
}
