/*
 * On activation, spawns a blood energy at the effect's local position and deals damage to the
 * target. AbsorbValue is scaled by the caster's CurRP and DamageValue by the caster's CurAP.
 * Without a caster the raw values are used.
 */
using UnityEngine;

public class EffectAbsorbHP : Effect {

    //如果该Skill以Prepare State激发，则Active传入的caster为空，以Active State激发则Caster为发起者
    public float AbsorbValue = 2.0f;
    public float DamageValue = 0.0f;

	void Start () {
	
	}

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);
        
        float fly_value = AbsorbValue;
        if (caster != null)
        {
            fly_value = fly_value * caster.CurRP;
        }

        float ret_damage = DamageValue;
        if (caster != null)
        {
            ret_damage = ret_damage * caster.CurAP;
        }
        
        // A zero amount spawns no energy, but TakeDamage below runs even when the damage is zero.
        if (fly_value != 0)
        {
            FlyEnergyPool.Instance.Alloc(base.transform.localPosition, FlyEnergy.FlyType.Blood, (float)fly_value);
        }        
        target.TakeDamage(caster, this, (float)ret_damage);

        
    }

    public override void Inactive()
    {
        base.Inactive();
    }
}
