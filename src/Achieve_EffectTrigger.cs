/*
 * Counts each activation of an effect of EffectType on a camp 0 target whose levels fall inside
 * the inclusive Min/Max ranges. IsInstanceOfType also matches subclasses of EffectType.
 */
using UnityEngine;

public class Achieve_EffectTrigger : AchieveBase
{
    public System.Type EffectType;
    public int MinLevelHP = 1;
    public int MinLevelAtk = 1;
    public int MinLevelArmor = 1;
    public int MinLevelMove = 1;
    public int MinLevelToughness = 1;//Armor+HP
    public int MaxLevelHP = 3;
    public int MaxLevelAtk = 3;
    public int MaxLevelArmor = 3;
    public int MaxLevelMove = 3;
    public int MaxLevelToughness = 6;//Armor+HP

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
        if (!EffectType.IsInstanceOfType(effect))
            return;

        if (effect.Target.Camp != 0)
            return;

        if (effect.Target.LevelHP < MinLevelHP || effect.Target.LevelHP > MaxLevelHP)
            return;
        if (effect.Target.LevelAtk < MinLevelAtk || effect.Target.LevelAtk > MaxLevelAtk)
            return;
        if (effect.Target.LevelArmor < MinLevelArmor || effect.Target.LevelArmor > MaxLevelArmor)
            return;
        if (effect.Target.LevelMove < MinLevelMove || effect.Target.LevelMove > MaxLevelMove)
            return;
        // With MinLevelToughness 5, as set for Stone, HP level 2 plus armor level 2 gives 4 and is
        // rejected, while 2 plus 3 gives 5 and passes.
        if (effect.Target.LevelHP + effect.Target.LevelArmor < MinLevelToughness || effect.Target.LevelHP + effect.Target.LevelArmor > MaxLevelToughness)
            return;

        Param++;
        for (int i = 0; i < CountTable.Length; ++i)
        {
            if (CountTable[i] == Param)
                FinishStage = i + 1;
        }
    }
}
