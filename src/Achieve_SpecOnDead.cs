/*
 * Counts damage events in which a hitter whose name contains KillerKey leaves the damaged
 * creature's RemainHP at exactly 0.
 */
using UnityEngine;

public class Achieve_SpecOnDead : AchieveBase
{
    public string KillerKey;

    public override void Active()
    {
        base.Active();
        Creature.OnStaticTakeDamage += OnCreatureTakeDamage;
    }

    public override void Inactive()
    {
        Creature.OnStaticTakeDamage -= OnCreatureTakeDamage;
        base.Inactive();
    }

    void Update()
    {

    }

    void OnCreatureTakeDamage(Creature hiter, Effect e, Creature behit, float damage_src, float damage_ret)
    {
        // Both creatures must be present. The HP test is an equality, so only a RemainHP of
        // exactly 0 counts.
        if (behit != null && behit.RemainHP == 0 && hiter != null && hiter.name.Contains(KillerKey))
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
