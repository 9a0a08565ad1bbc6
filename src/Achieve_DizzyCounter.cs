/*
 * Counts activations of the effect keyed EffectKey that land while the target's current active
 * skill is still in its PreCast state. Stages are set by exact CountTable matches.
 */
using UnityEngine;

public class Achieve_DizzyCounter : AchieveBase {

    public string EffectKey;

    public override void Active()
    {
        base.Active();
        Effect.OnStaticActive += OnEffectActive;
    }

    public override void Inactive()
    {
        Effect.OnStaticActive -= OnEffectActive;
        base.Inactive();
    }

    void Update()
    {

    }

    void OnEffectActive(Effect effect)
    {
        if (effect.Key != EffectKey)
            return;
        // A target with no active skill, or with a skill past PreCast, does not count.
        if (effect.Target.CurActiveSkill != null)
        {
            var skill = effect.Target.CurActiveSkill;
            if (skill.CurState == Skill.State.PreCast)
            {
                Param++;
                for (int i = 0; i < CountTable.Length; ++i)
                {
                    if (CountTable[i] == Param)
                        FinishStage = i + 1;
                }
            }
        }
    }
}
