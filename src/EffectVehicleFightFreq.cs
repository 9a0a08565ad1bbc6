/*
 * Speeds up the vehicle's combat while active. It swaps in its own combat FX, shortens
 * FightInterval, forces combat and calls Combat twice at once. Each post-combat bullet then shakes
 * the camera and gets a damage multiplier. Inactive restores the saved FX and interval.
 */
using UnityEngine;
public class EffectVehicleFightFreq : Effect
{
	public GameObject PrefabCombatFX;
	private GameObject m_obj_fx_orig;
	
	public float Rate = 0.2f;
	public float BoostDamge = 2;
	private float m_prev_interval = 1;
	
	private Vehicle m_vehicle;
	
	public override void Active(Creature caster,Creature target)
	{
		base.Active(caster,target);
		
        m_vehicle = caster.gameObject.GetComponent<Vehicle>();
		// OnStaticPostCombat is static, so OnCombat runs for combat by any vehicle, not only this
		// one.
		Vehicle.OnStaticPostCombat += OnCombat;

        m_obj_fx_orig = m_vehicle.PrefabCombatFX;
        m_vehicle.PrefabCombatFX = PrefabCombatFX;
		m_prev_interval = m_vehicle.FightInterval;
		// The interval only ever shrinks. For example, a previous interval of 1.0 with Rate 0.2
		// becomes 0.2, while 0.1 stays 0.1.
		m_vehicle.FightInterval = Mathf.Min(m_prev_interval , Rate);
        m_vehicle.ForceCombat = true;
        m_vehicle.Combat();
        m_vehicle.Combat();
	}

	public override void Inactive()
	{
		Vehicle.OnStaticPostCombat -= OnCombat;
		m_vehicle.PrefabCombatFX = m_obj_fx_orig;
        m_vehicle.FightInterval = m_prev_interval;
        m_vehicle.ForceCombat = false;

		base.Inactive();
	}
	
	void OnCombat(Vehicle vehicle , Bullet blt)
	{
		CameraHandle.Instance.Shock(0);
		// The bullet must carry an EffectDirectDamage. Its bias is set under a fixed key, so
		// repeated combats overwrite one entry.
		blt.GetComponent<EffectDirectDamage>().EffectBias.SetMul("EffectVehicleFightFreq",EffectBias.CalcResult(BoostDamge));
	}
}
