/*
 * On any creature's death, scores when that creature carries an active child Effect keyed
 * EffectKey whose target is in camp 0. The target's HP, attack, armor, move and combined HP +
 * armor levels must all fall inside the configured inclusive ranges.
 */
using UnityEngine;

public class Achieve_EffectOnDead : AchieveBase
{
    public string EffectKey;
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
        Creature.OnStaticDead += OnCreatureDead;
    }

    public override void Inactive()
    {
        Creature.OnStaticDead -= OnCreatureDead;
        base.Inactive();
    }

    void Update()
    {
    }

    void OnCreatureDead(Creature crt)
    {
        Effect e = null;
        // Only the first matching active effect is examined. The level checks read that effect's
        // Target rather than the dead creature itself.
        foreach (var e_it in crt.gameObject.GetComponentsInChildren<Effect>())
        {
            if (e_it.Key == EffectKey && e_it.IsEffectActive)
            {
                e = e_it;
                break;
            }
        }
        if (e == null)
            return;

        if (e.Target.Camp != 0)
            return;

        if (e.Target.LevelHP < MinLevelHP || e.Target.LevelHP > MaxLevelHP)
            return;
        if (e.Target.LevelAtk < MinLevelAtk || e.Target.LevelAtk > MaxLevelAtk)
            return;
        if (e.Target.LevelArmor < MinLevelArmor || e.Target.LevelArmor > MaxLevelArmor)
            return;
        if (e.Target.LevelMove < MinLevelMove || e.Target.LevelMove > MaxLevelMove)
            return;
        // Toughness is HP level plus armor level. For example, HP level 2 and armor level 3 give
        // 5, which lies inside the default range of 1 to 6.
        if (e.Target.LevelHP + e.Target.LevelArmor < MinLevelToughness || e.Target.LevelHP + e.Target.LevelArmor > MaxLevelToughness)
            return;
        Param++;
        for (int i = 0; i < CountTable.Length; ++i)
        {
            if (CountTable[i] == Param)
                FinishStage = i + 1;
        }
    }
}
