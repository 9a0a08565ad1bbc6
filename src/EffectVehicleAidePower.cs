/*
 * Boosts the vehicle and its aide guns while active. The vehicle's attack power gets a biased
 * damage multiplier, and each aide gun gets a faster shot interval, extra shots per bullet and a
 * camera-shake hook. Inactive removes each change by the same key and count.
 */
using UnityEngine;
public class EffectVehicleAidePower : Effect
{
	private Vehicle m_vehicle = null;
	
	public float Rate = 0.2f;
    public int   AdditionCount = 3;
	public float BoostDamge = 10;
	
	public override void Active(Creature caster,Creature target)
	{
		base.Active(caster,target);

        m_vehicle = caster.gameObject.GetComponent<Vehicle>();
        // Modifiers are stored under the key "EffectVehicleAidePower", which Inactive uses to
        // remove exactly these entries.
        m_vehicle.Crt.AttribModifierAP.SetMul("EffectVehicleAidePower", EffectBias.CalcResult(BoostDamge));

        for (int i = 0; i < m_vehicle.Aides.Length; ++i)
        {
            Gun view_gun = m_vehicle.Aides[i].AttachGun;

            // The multiplier is Rate divided by the gun's current interval. For example, Rate 0.2
            // with an interval of 1.0 gives 0.2, and with 0.5 it gives 0.4.
            float interval = Rate / view_gun.CurShootInterval;
            view_gun.AttribModShootInterval.SetMul("EffectVehicleAidePower", interval);
            // ShootCount is raised on the gun's bullet prefab rather than on a fired bullet, so
            // Inactive must subtract the same AdditionCount.
            view_gun.CurPrefabBullet.GetComponent<Bullet>().ShootCount += AdditionCount;

            view_gun.ShootCounter = float.MaxValue;
            view_gun.OnShoot += OnAidShoot;
        }        
	}

	public override void Inactive()
	{
        m_vehicle.Crt.AttribModifierAP.RemoveMul("EffectVehicleAidePower");
        for (int i = 0; i < m_vehicle.Aides.Length; ++i)
        {
            Gun view_gun = m_vehicle.Aides[i].AttachGun;
            view_gun.AttribModShootInterval.RemoveMul("EffectVehicleAidePower");
            view_gun.CurPrefabBullet.GetComponent<Bullet>().ShootCount -= AdditionCount;
            view_gun.OnShoot -= OnAidShoot;
        }

		base.Inactive();
	}

	void OnAidShoot(Gun gun , int idx_combo, Bullet[] multi_blts)
	{
		// Only shots from the first aide's gun shake the camera.
		if (gun.gameObject == m_vehicle.Aides[0].AttachGun.gameObject)
		{
			CameraHandle.Instance.Shock(0);
		}
	}
}
