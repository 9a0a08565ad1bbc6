/*
 * Counts damage events caused by an effect keyed EffectKey that leave a camp 0 creature at zero or
 * less remaining HP.
 */
using UnityEngine;

public class Achieve_EffectKiller : AchieveBase
{
    public string EffectKey;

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
        // Damage with no effect attached is ignored, as is damage from any other effect key.
        if (e == null || e.Key != EffectKey)
            return;

        if (behit.Camp != 0)
            return;

        if (behit.RemainHP <= 0)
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
