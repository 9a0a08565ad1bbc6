/*
 * Turret behaviour that each frame picks or keeps a target creature, turns toward it at a fixed
 * rate, and fires pooled bullets once its reload counter passes the modified shoot interval.
 * Update drives everything: it resolves the target according to CurSightMode, rotates, then calls
 * Shoot, whose combo result decides how the counter is rewound. Shoot gets bullets from NewBullet,
 * which prefers CurPrefabBullet and otherwise builds pool keys from the ball types stored by
 * Reload and ReloadEffect. Shoot then fans the bullets out and copies the gun's crit and damage
 * modifiers onto them. Shooter must be assigned through Create before Update runs, because Update
 * reads its Creature component every frame.
 */
using UnityEngine;

/// <summary>
/// 枪：自动瞄准目标并发射子弹
/// </summary>
public class Gun : MonoBehaviour {
	
	/// <summary>
	/// idx_combo is the 1-based position of the shot inside a combo burst; multi_blts holds every
	/// bullet fired by that one shot.
	/// </summary>
	public delegate void DgtShoot(Gun gun, int idx_combo, Bullet[] multi_blts);
	public delegate void DgtTargetSelected(SightMode mode, Creature crt);
	
	public enum SightMode
	{
		Auto,
		Postion,
		Creature,
	}
	
	public enum State
	{
		Idle,
		Combo,
	}
	
	public DgtShoot OnShoot;
	/// <summary>
	/// Raised for every gun after the instance OnShoot, with the same arguments.
	/// </summary>
	public static DgtShoot OnStaticShoot;
	public DgtTargetSelected OnTargetSelected;
	
	public State CurState;
	public float Crit;
	public GameObject CurPrefabBullet;
	public SightMode CurSightMode;
	public GameObject CurPrefabEffect;
	public GameObject CurPrefabIncome;
	public GameObject Shooter;
	public bool DisableAutoSelect;
	
	Vector3 m_target_pos;
	Creature m_target_crt;
	float m_target_angle;
	float m_current_angle;
	/// <summary>
	/// Seconds accumulated toward the next shot; Update fires once this exceeds CurShootInterval
	/// and then rewinds it according to the combo.
	/// </summary>
	float m_shoot_counter;
	
	public AudioClip AudioClipReload;
	
	bool m_pause;
	bool m_is_power;
	
	public float ShootRange = 400f;
	public float ShootInterval = 1f;
	AttribModifier m_am_shoot_interval = new AttribModifier();
	AttribModifier m_am_crit = new AttribModifier();
	public float DamageScale = 1f;
	AttribModifier m_am_damage_scale = new AttribModifier();
	public float PowerDamageScale = 1f;
	AttribModifier m_am_power_damage_scale = new AttribModifier();
	
	public int ItemLevel = 1;
	public int EffectLevel = 1;
	public int IncomeLevel = 1;
	
	float m_effect_bias = 1f;
	public float BulletFlySpeedBias = 1f;
	
	/// <summary>
	/// Counts shots already fired in the current burst, starting at 1; follow-up shots in a burst
	/// come m_shoot_combo_interval apart.
	/// </summary>
	int m_shoot_combo_remain = 1;
	float m_shoot_combo_interval = 0.06f;
	
	/// <summary>
	/// A value of -1 cast to the enum marks that no ball is loaded; NewBullet and ReloadEffect test
	/// for it.
	/// </summary>
	Ball.ItemBallType m_ball_item = (Ball.ItemBallType)(-1);
	Ball.EffectBallType m_ball_effect = (Ball.EffectBallType)(-1);
	
	public AttribModifier AttribModShootInterval
	{
		get
		{
			return m_am_shoot_interval;
		}
	}
	
	public float CurShootInterval
	{
		get
		{
			return m_am_shoot_interval.CalcResult(ShootInterval);
		}
	}
	
	public AttribModifier AttribModCrit
	{
		get
		{
			return m_am_crit;
		}
	}
	
	public float CurCrit
	{
		get
		{
			return m_am_crit.CalcResult(Crit);
		}
	}
	
	public AttribModifier AttribModDamageScale
	{
		get
		{
			return m_am_damage_scale;
		}
	}
	
	public float CurDamageScale
	{
		get
		{
			return m_am_damage_scale.CalcResult(DamageScale);
		}
	}
	
	public AttribModifier AttribModPowerDamageScale
	{
		get
		{
			return m_am_power_damage_scale;
		}
	}
	
	public float CurPowerDamageScale
	{
		get
		{
			return m_am_power_damage_scale.CalcResult(PowerDamageScale);
		}
	}
	
	public float EffectBias
	{
		get
		{
			return m_effect_bias;
		}
		set
		{
			m_effect_bias = value;
		}
	}
	
	public float ShootCounter
	{
		get
		{
			return m_shoot_counter;
		}
		set
		{
			m_shoot_counter = value;
		}
	}
	
	public bool IsPower
	{
		get
		{
			return m_is_power;
		}
		set
		{
			if(value)
			{
				// The factor is 0.2 divided by the interval as currently modified, including any
				// existing Power entry; with a 1 s interval it is 0.2.
				float mul = 0.2f / CurShootInterval;
				AttribModShootInterval.SetMul("Power", mul);
			}
			else
			{
				AttribModShootInterval.SetMul("Power", 1f);
			}
			m_is_power = value;
		}
	}
	
	public Ball.ItemBallType BallItem
	{
		get
		{
			return m_ball_item;
		}
	}
	
	public Ball.EffectBallType BallEffect
	{
		get
		{
			return m_ball_effect;
		}
	}
	
	public bool Pause
	{
		get
		{
			return m_pause;
		}
		set
		{
			m_pause = value;
		}
	}
	
	private bool IsInRange(Creature crt)
	{
		// Only the vertical distance in camera-local space is compared, so a creature far to the
		// side still counts while its y offset is under ShootRange.
		return Mathf.Abs(CameraHandle.Instance.ToLocalPointFromWorld(crt.transform.position).y - 
			CameraHandle.Instance.ToLocalPointFromWorld(transform.position).y) < ShootRange;
	}
	
	void Update()
	{
		if(Pause)
		{
			return;
		}
		
		// A dead shooter freezes the gun completely, rotation included.
		if(Shooter.GetComponent<Creature>().CurState == Creature.State.Dead)
		{
			return;
		}
		
		if(m_target_crt != null && m_target_crt.CurState == Creature.State.Dead)
		{
			SetTargetCreature(null);
		}
		
		switch(CurSightMode)
		{
		case SightMode.Auto:
			// Sets every camp bit except the shooter's own (camp 1 gives ~2), so only creatures of
			// other camps are searched.
			int camp_mask = ~(1 << Shooter.GetComponent<Creature>().Camp);
			GameObject near = null;
			if(!DisableAutoSelect)
			{
				// The search flags are 2, or 6 when the gun is not powered.
				int flags = 2;
				if(!IsPower)
				{
					flags |= 4;
				}
				near = Field.Instance.FindNearCreature(camp_mask, CameraHandle.Instance.ToLocalPointFromWorld(transform.position), float.MaxValue, flags);
			}
			
			// A nearest creature that is out of range does not replace the current target, so the
			// gun keeps what it already had.
			if(near == null)
			{
				SetTargetCreature(null);
			}
			else if(IsInRange(near.GetComponent<Creature>()))
			{
				SetTargetCreature(near.GetComponent<Creature>());
			}
			
			if(m_target_crt != null)
			{
				m_target_pos = m_target_crt.transform.localPosition;
			}
			break;
		// Position mode only aims: SetTargetPostion clears the creature, and firing below needs
		// one.
		case SightMode.Postion:
			break;
		case SightMode.Creature:
			if(m_target_crt != null && m_target_crt.CurState != Creature.State.Dead)
			{
				m_target_pos = m_target_crt.transform.localPosition;
			}
			else
			{
				// A missing or dead forced target falls back to Auto, which takes effect on the
				// next frame.
				SetTargetAuto();
			}
			break;
		}
		
		// 转向目标
		m_target_angle = MathEx.GetAngleCw(CameraHandle.Instance.ToLocalPointFromWorld(transform.position), m_target_pos);
		// Turns at most 90 degrees per second, by the shorter way round.
		m_current_angle = Mathf.MoveTowardsAngle(m_current_angle, m_target_angle, Time.deltaTime * 90f);
		transform.localEulerAngles = new Vector3(0f, 0f, m_current_angle);
		
		// Checked again after aiming so that a dead target never reaches the firing step.
		if(m_target_crt != null && m_target_crt.GetComponent<Creature>().CurState == Creature.State.Dead)
		{
			m_target_crt = null;
		}
		
		// 射击
		if(m_target_crt != null && IsInRange(m_target_crt))
		{
			m_shoot_counter += Time.deltaTime;
			if(m_shoot_counter > CurShootInterval)
			{
				int combo = 0;
				Shoot(out combo);
				
				// For ShootCombo 3 and interval 1: the first shot raises remain to 2 and sets the
				// counter to 0.94, and the second raises remain to 3. The third resets remain to
				// 1, sets the counter to 0.18 and plays the reload clip. A failed shot returns 0
				// and resets with counter 0.
				if(combo > m_shoot_combo_remain)
				{
					m_shoot_combo_remain++;
					m_shoot_counter = CurShootInterval - m_shoot_combo_interval;
				}
				else
				{
					m_shoot_combo_remain = 1;
					if(combo == 1)
					{
						m_shoot_counter = 0f;
					}
					else
					{
						m_shoot_counter = combo * m_shoot_combo_interval;
					}
					
					if(AudioClipReload != null)
					{
						AudioManager.Instance.Play(AudioClipReload, false, false, 1f);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Shooter is both the owner checked for death and the source passed to each bullet.
	/// </summary>
	public void Create(GameObject shooter)
	{
		Shooter = shooter;
	}
	
	public void SetTargetAuto()
	{
		CurSightMode = SightMode.Auto;
	}
	
	public void SetTargetPostion(Vector3 pos)
	{
		CurSightMode = SightMode.Postion;
		m_target_pos = pos;
		m_target_crt = null;
	}
	
	public Creature GetTargetCreature()
	{
		return m_target_crt;
	}
	
	/// <summary>
	/// Does nothing when the creature is unchanged, so OnTargetSelected fires only on real changes;
	/// null parks the aim point at a far +y position.
	/// </summary>
	public void SetTargetCreature(Creature crt)
	{
		if(crt == m_target_crt)
		{
			return;
		}
		
		m_target_crt = crt;
		
		if(m_target_crt != null)
		{
			m_target_pos = crt.transform.localPosition;
		}
		else
		{
			m_target_pos = Vector3.up * 99999f;
		}
		
		if(OnTargetSelected != null)
		{
			OnTargetSelected(CurSightMode, crt);
		}
	}
	
	/// <summary>
	/// Always locks Creature mode and raises OnTargetSelected, even when the creature is already
	/// the target.
	/// </summary>
	public void SetTargetCreatureForce(Creature crt)
	{
		CurSightMode = SightMode.Creature;
		
		if(crt == m_target_crt)
		{
			if(OnTargetSelected != null)
			{
				OnTargetSelected(CurSightMode, crt);
			}
		}
		else
		{
			SetTargetCreature(crt);
		}
	}
	
	/// <summary>
	/// combo is the first bullet's ShootCombo, or 0 when no bullet could be made. Both branches can
	/// read m_target_crt.gameObject, so a live target creature must be set, as Update ensures.
	/// </summary>
	public void Shoot(out int combo)
	{
		GameObject first = NewBullet();
		if(first == null)
		{
			combo = 0;
			return;
		}
		
		Bullet proto = first.GetComponent<Bullet>();
		combo = proto.ShootCombo;
		
		Bullet[] blts = new Bullet[proto.ShootCount];
		
		if(proto.ShootCount > 1)
		{
			// 散射
			int idx = 0;
			// Spread across ShootAngle: 3 bullets give i = -1, 0, 1 and rates -1, 0, 1; 4 bullets
			// give i = -2, -1, 1, 2 and rates -1, -0.5, 0.5, 1. Only i == 0 homes, so an even
			// count has no homing bullet.
			for(int i = -proto.ShootCount / 2; i <= proto.ShootCount / 2; i++)
			{
				if(proto.ShootCount % 2 == 0 && i == 0)
				{
					continue;
				}
				
				float rate = (float)i / (proto.ShootCount / 2);
				// The bullet already taken from the pool fills the first slot, so exactly
				// ShootCount bullets are allocated.
				GameObject go = i == -proto.ShootCount / 2 ? first : NewBullet();
				
				Vector3 from = CameraHandle.Instance.ToLocalPointFromWorld(transform.position);
				Matrix4x4 mat = new Matrix4x4();
				mat.SetTRS(Vector3.zero, Quaternion.Euler(0f, 0f, rate * proto.ShootAngle * 0.5f), Vector3.one);
				// Rotates the vector from the gun to the aim point about z, keeping its length.
				Vector3 to = from + mat.MultiplyPoint(m_target_pos - from);
				
				Bullet blt = go.GetComponent<Bullet>();
				blt.MultiIndex = idx;
				blt.IsPower = IsPower;
				blt.Shoot(Shooter, from, to, i == 0 ? m_target_crt.gameObject : null);
				
				blts[idx++] = go.GetComponent<Bullet>();
			}
		}
		else
		{
			first.GetComponent<Bullet>().IsPower = IsPower;
			first.GetComponent<Bullet>().Shoot(Shooter, CameraHandle.Instance.ToLocalPointFromWorld(transform.position), m_target_pos, m_target_crt.gameObject);
			blts[0] = first.GetComponent<Bullet>();
		}
		
		foreach(Bullet blt in blts)
		{
			blt.AttribModPowerDamageBias.SetMul("Gun", CurPowerDamageScale);
			
			foreach(EffectDirectDamage edd in blt.gameObject.GetComponentsInChildren<EffectDirectDamage>())
			{
				edd.Crit = CurCrit;
				edd.EffectBias.SetMul("GunMul", AttribModDamageScale.GetMulSum());
				edd.EffectBias.SetAdd("GunAdd", AttribModDamageScale.GetAddSum());
			}
			
			// Extra effects are touched only when EffectBias differs from 1 and the bullet carries
			// an addition object.
			if(EffectBias != 1f && blt.EffectAddition != null)
			{
				foreach(Effect eff in blt.EffectAddition.GetComponentsInChildren<Effect>())
				{
					eff.EffectBias.SetMul("GunEffectBiasMul", EffectBias);
				}
			}
		}
		
		if(OnShoot != null)
		{
			// Update has not advanced m_shoot_combo_remain yet, so the first shot of a burst
			// reports 1.
			OnShoot(this, m_shoot_combo_remain, blts);
		}
		
		if(OnStaticShoot != null)
		{
			OnStaticShoot(this, m_shoot_combo_remain, blts);
		}
	}
	
	/// <summary>
	/// Only records the ball types; NewBullet uses them when no CurPrefabBullet is set.
	/// </summary>
	public void Reload(int key_item, int key_effect)
	{
		m_ball_item = (Ball.ItemBallType)key_item;
		m_ball_effect = (Ball.EffectBallType)key_effect;
	}
	
	public void ReloadEffect(int key_effect)
	{
		m_ball_effect = (Ball.EffectBallType)key_effect;
		
		// Loads only alongside a prefab bullet, for example Effect/Ball/Effect<type>_1 at level 1.
		if(key_effect != -1 && CurPrefabBullet != null)
		{
			string path = "Effect/Ball/Effect" + ((Ball.EffectBallType)key_effect).ToString() + "_" + EffectLevel.ToString();
			CurPrefabEffect = (GameObject)Resources.Load(path);
		}
		else
		{
			CurPrefabEffect = null;
		}
	}
	
	private GameObject NewBullet()
	{
		// With neither a prefab nor an item ball there is nothing to fire, and Shoot reports combo
		// 0.
		if(m_ball_item == (Ball.ItemBallType)(-1) && CurPrefabBullet == null)
		{
			return null;
		}
		
		GameObject go = null;
		if(CurPrefabBullet != null)
		{
			go = BulletPool.Instance.Alloc(CurPrefabBullet, CurPrefabEffect, ItemLevel, EffectLevel);
		}
		else
		{
			// Pool keys take the form <type>_<level>; a missing effect ball passes null.
			string item_key = m_ball_item.ToString() + "_" + ItemLevel.ToString();
			string effect_key = m_ball_effect == (Ball.EffectBallType)(-1) ? null : m_ball_effect.ToString() + "_" + EffectLevel.ToString();
			go = BulletPool.Instance.Alloc(item_key, effect_key);
		}
		
		return go;
	}
}
