/*
 * Makes power shots from the vehicle's main gun absorb HP. The effect activates itself in Start
 * and hooks the gun's OnShoot. On each shot, every bullet's absorb value is cleared, and then only
 * power bullets get AbsorbValue as both absorb and damage value, with the component added if it is
 * missing.
 */
using UnityEngine;

public class EffectVehicleShootAbsorbHP : Effect
{
    private Vehicle m_vehicle = null;
    public float AbsorbValue = 1;

	// Use this for initialization
	void Start ()
	{
        // m_vehicle must be found before Active runs, because Active subscribes to its main gun.
        m_vehicle = GetComponent<Vehicle>();
		Creature crt = GetComponent<Creature>();
		if (crt != null)
		{
			Active(crt,null);
		}
	}

	public override void Active(Creature caster,Creature target)
	{
		if (IsEffectActive) return;
		base.Active(caster,target);

        m_vehicle.GunMain.OnShoot += OnShoot;

        IgnoreTargetProbability = true;
	}

	public override void Inactive()
	{
        if (m_vehicle != null)
        {
            m_vehicle.GunMain.OnShoot -= OnShoot;
        }

		base.Inactive();
	}

	public override void EffectUpdate ()
	{
	}

    private void OnShoot(Gun gun, int idx_combo, Bullet[] multi_blts)
    {
        for (int i = 0; i < multi_blts.Length; ++i)
        {
            Bullet blt = multi_blts[i];
            EffectAbsorbHP cur_ea = blt.gameObject.GetComponent<EffectAbsorbHP>();
            if (cur_ea != null)
            {
                cur_ea.AbsorbValue = 0;
            }

            if (blt.IsPower == false)
            {
                continue;
            }

            if (cur_ea == null)
            {
                cur_ea = blt.gameObject.AddComponent<EffectAbsorbHP>();
            }
            cur_ea.AbsorbValue = AbsorbValue;
            cur_ea.DamageValue = AbsorbValue;
        }
    }
}
