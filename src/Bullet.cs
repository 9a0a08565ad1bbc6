/*
 * Drives one pooled projectile from launch to recycle. Shoot resets the per-shot state, sets up
 * the sibling BulletPath, and scales speed, spin, size and damage when the shot is a power shot.
 * Collisions reach HitOther through OnTriggerEnter, which filters by camp and creature state and
 * then calls Trigger to pick the affected creatures, apply the child Effects and spawn hit FX.
 * When the path is finished or the penetration distance runs out, OnPathArrive calls Trigger once
 * more and then Over, which fires OnOver and hands the object back to BulletPool. Shoot must run
 * before hits count, because it sets Camp, Shooter and the life counter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Bullet : MonoBehaviour
{
	public delegate void DgtOver(Bullet blt);
	public delegate void DgtKillCreature(Bullet blt, GameObject obj);
	public delegate void DgtHitCreature(Bullet blt, List<GameObject> objs);
	public delegate void DgtPostHitCreature(Bullet blt, List<GameObject> objs);
	public DgtOver OnOver;
	public DgtKillCreature OnKillCreature;
	public static DgtKillCreature OnStaticKillCreature;
	public DgtHitCreature OnHitCreature;
	public DgtPostHitCreature OnPostHitCreature;
	#region member
	public int Level = 1;
	public int ShootCount = 1;
	public float ShootAngle = 90.0f;
	public int ShootCombo = 1;
	public bool IsPenetrate;		// 是否有穿透效果
	/// <summary>
	/// Becomes true after the first hit when IsPenetrate is set; from then on Update adds up the
	/// distance travelled until PenetrateDistance ends the flight.
	/// </summary>
	private bool m_is_penetrating;
	public float PenetrateDistance = 1000.0f;
	/// <summary>
	/// Distance travelled while penetrating. Shoot resets it to zero, and a parried hit jumps it
	/// straight to PenetrateDistance.
	/// </summary>
	float m_penetrate_distance_counter;
	Vector3 m_prev_pos;
	public bool IsFarDistance;		// 是否超远距离攻击
	public bool IsExplosion;		// 是否有爆炸
	public float ExplosionRadius = 100.0f;		// 爆炸半径
	public float ExplosionAngle = 180.0f;		// 爆炸角度
	public float ColliderRadius = 16.0f;
	public bool IgnoreSweet;		// 无视迷惑状态的单位
	public bool OnlyEffectMonster;	// 只攻击怪物targat为monster的单位
	[HideInInspector][SerializeField] public int Camp;		// 阵营

	public float EnableOffset;		// 出发后经过多少时间才能命中
	public float EffectProbability = 1.0f;	// 击中目标时产生效果的概率

	[HideInInspector][SerializeField] public Vector3 ShootPos;				// 射击位置
	[HideInInspector][SerializeField] public Vector3 TargetPos;				// 目标位置
	[HideInInspector][SerializeField] public GameObject Shooter;				// 射击者
	[HideInInspector][SerializeField] public GameObject TargetObject;		// 目标对象
	[HideInInspector][SerializeField] public bool IsOver;		// 是否已经完成而被回收
	
	public UITweener[] TweenShoot;

	public GameObject PrefabFX_FirstHit;
	public float FX_FirstHitLife = 1.0f;
	public GameObject PrefabFX_Trigger;			// 触发时产生的FX
	public float FX_TriggerLife = 1.0f;
	public GameObject PrefabFX_Target;
	public float FX_TargetLife = 1.0f;
	public GameObject PrefabFX_Over;			// 结束时产生的FX
	public float FX_OverLife = 1.0f;

	public GameObject PrefabFX_TriggerPower;	// 大招的爆炸FX

	/// <summary>
	/// Found in Shoot; it is scaled on power shots and read by GetBodyVisible and SetBodyVisible,
	/// which do nothing or return false while it is null.
	/// </summary>
	GameObject m_body_base;

	string m_pool_key;
	/// <summary>
	/// Seconds since Shoot; HitOther ignores collisions until this reaches EnableOffset.
	/// </summary>
	float m_life_counter;

	/// <summary>
	/// Creatures hit during the current Trigger, kept only so that their OnDead subscription can be
	/// removed once Trigger finishes.
	/// </summary>
	List<GameObject> m_effect_crts = new List<GameObject>();

	// 大招特效
	public GameObject RootPowerFX;
	bool m_is_power;
	public float PowerBodyScale = 1.0f;
	public float PowerDamageBias = 1.0f;
	public float PowerFlySpeedBias = 2.0f;
	public float PowerShootIntvalBias = 0.2f;
	public float PowerExplodeRangeBias = 1.0f;

	public float FlyDelayBias;// 坤坤招喵时喵飞出来的延迟

	/// <summary>
	/// Lets other code stack modifiers on top of PowerDamageBias; CurPowerDamageBias returns the
	/// combined result.
	/// </summary>
	AttribModifier m_am_power_damage_bias = new AttribModifier();

	int m_multi_index;	// 多枚子弹时的索引，索引0表示第一枚子弹，用于播放一次音效

   	public AudioClip AudioClipShoot;			// 射击音效
	public AudioClip AudioClipExplode;			// 爆炸音效
	public GameObject EffectAddition;			// 附加效果

	public float HitSoundScale = 1.0f;

	string m_shooter_flag = string.Empty;

	/// <summary>
	/// The value -1 means the shooter's Camp is used; any other value replaces it in Shoot.
	/// </summary>
	public int OverrideCamp = -1;				// 覆盖陣營


	#endregion
	#region function
	public bool IsPower {
		get { return m_is_power; }
		set { m_is_power = value; } 
	}
	// 大招伤害加成
	public AttribModifier AttribModPowerDamageBias { get { return m_am_power_damage_bias; } }

	public float CurPowerDamageBias {
		get { return m_am_power_damage_bias.CalcResult(PowerDamageBias); }
	}
		
	public int MultiIndex {
		get { return m_multi_index; }
		set { m_multi_index = value; }
	}

	public string PoolKey {
        get { return m_pool_key; }
    }

	public string ShooterFlag {
		set { m_shooter_flag = value; }
		get { return m_shooter_flag; }
	}

    /// <summary>
    /// Stores the pool key, clears the shooter flag and the penetration state, and restores a 0.2 s
    /// trail, which Destroy sets to zero.
    /// </summary>
    public void Create(string key) {
        m_pool_key = key;
		m_shooter_flag = string.Empty;

		m_is_penetrating = false;
 
		TrailRenderer trail = gameObject.GetComponentInChildren<TrailRenderer>();
		if (trail!=null)
			trail.time = 0.2f;
    }

    /// <summary>
    /// A trail time of zero leaves no trail drawn while the object is idle.
    /// </summary>
    public void Destroy() {
		TrailRenderer trail = gameObject.GetComponentInChildren<TrailRenderer>();
		if (trail!=null)
			trail.time = 0.0f;
    }

	/// <summary>
	/// These subscriptions are removed again in OnDestroy, with null checks in case the components
	/// are already gone.
	/// </summary>
	void Start() {
		GetComponent<BulletPath>().OnPathArrive += OnPathArrive;
		GetComponentInChildren<EffectDirectDamage>().OnTakeDamage += OnTakeDamage;
	}

	// Effect破盾也停止穿冲
	protected void OnTakeDamage(Effect e, Creature crt, float damage_value) {
		if (e.EffectResult == Effect.Result.Parry && IsPenetrate)
			m_penetrate_distance_counter = PenetrateDistance;
	}

	void OnDestroy() {
		if (GetComponent<BulletPath>() != null)
			GetComponent<BulletPath>().OnPathArrive -= OnPathArrive;
		if (GetComponentInChildren<EffectDirectDamage>() != null)
			GetComponentInChildren<EffectDirectDamage>().OnTakeDamage -= OnTakeDamage;
	}

	void Update() {
        m_life_counter += Time.deltaTime;

		// Uses the position from the previous frame, so the distance adds up the actual path
		// length rather than the straight line from the first hit.
		if (m_is_penetrating) {
			m_penetrate_distance_counter += Vector3.Distance(transform.localPosition, m_prev_pos);
			if (m_penetrate_distance_counter >= PenetrateDistance)
				OnPathArrive();
		}
		m_prev_pos = transform.localPosition;
	}

	/// <summary>
	/// Reinitialises a pooled bullet for a new flight. The shooter must carry a Creature unless
	/// OverrideCamp is set, because its Camp and MotionBias are read.
	/// </summary>
	public virtual void Shoot(GameObject shooter, Vector3 shoot_pos, Vector3 target_pos, GameObject target_obj) {
        IsOver = false;
        m_life_counter = 0.0f;
		m_penetrate_distance_counter = 0;
		m_prev_pos = shoot_pos;

		Shooter = shooter;
		var c_shooter = Shooter.GetComponent<Creature>();

        ShootPos = shoot_pos;
        TargetPos = target_pos;
        TargetObject = target_obj;

		if (OverrideCamp != -1)
			Camp = OverrideCamp;
		else
			Camp = c_shooter.Camp;

        // The collider radius is reapplied on every shot. The position must be set before
        // BulletPath.SetTarget, because the path is built from transform.localPosition.
        // BulletPath.Init replaces the speed modifier, so the speed multipliers below must be set
        // after it.
        if (GetComponent<SphereCollider>() != null)
            GetComponent<SphereCollider>().radius = ColliderRadius;

		// 指向第一个点
        transform.localPosition = shoot_pos;
		// 初始化path
		GetComponent<BulletPath>().Init();
		// 设置path目标
		GetComponent<BulletPath>().SetTarget(IsFarDistance, target_obj, target_pos);

        // 寻找body图标地捏
        foreach (var transform in GetComponentsInChildren<Transform>()) {
            // Each active child with "Base_" in its name overwrites the previous match, so the
            // last one in hierarchy order becomes the body.
            if (transform.name.IndexOf("Base_") != -1 && transform.gameObject.activeSelf) {
                m_body_base = transform.gameObject;
            } 
        }

		// 清空所有effect的Bias属性
		foreach (var e in GetComponentsInChildren<Effect>())
			e.EffectBias.Clear();

		// 大招伤害加成
		foreach (var e in GetComponentsInChildren<EffectDirectDamage>()) {
			// The bias was cleared just above, so a reused bullet fired as a normal shot does not
			// keep the multiplier from a power shot.
			if (IsPower)
				e.EffectBias.AddMul(CurPowerDamageBias);
		}

		// TweenRotation转速加快
		TweenRotation tween_rto = GetComponentInChildren<TweenRotation>();
		// Keeps the spin direction and resets the speed to one turn per tween; with
		// PowerFlySpeedBias 2 a power shot spins to ±720 degrees.
		if (tween_rto != null)
			tween_rto.to.z = IsPower ? Mathf.Sign(tween_rto.to.z) * 360.0f * PowerFlySpeedBias : Mathf.Sign(tween_rto.to.z) * 360.0f;
		// 喵 速度变快
		if (GetComponent<BulletPath>()!=null)
			GetComponent<BulletPath>().AttribModifierSpeed.SetMul("Bullet", IsPower ? PowerFlySpeedBias : 1.0f);
		// 子弹放大
		if (m_body_base != null)
			m_body_base.transform.localScale = IsPower ? new Vector3(PowerBodyScale, PowerBodyScale, 1.0f) : Vector3.one;

		// 子弹呀  速度  跟创物型一致
		if (c_shooter!=null) {
			float spd_depth_ratio = 1;
			var path = gameObject.GetComponent<BulletPath>();
			// Adds the shooter's MotionBias on top of the path speed: with CurSpeed 200 and
			// MotionBias 50 the ratio is 250/200 = 1.25.
			spd_depth_ratio = (c_shooter.MotionBias+path.CurSpeed)/path.CurSpeed;
			path.AttribModifierSpeed.SetMul("ScrollCtl", spd_depth_ratio);
		}

		// 大招FX
		if (RootPowerFX != null)
			RootPowerFX.SetActive(IsPower);
		
		// Restarts each shoot tween from its beginning for the new flight.
		foreach (var t in TweenShoot) {
			t.Play(true);
			t.Reset();
		}

		if (AudioClipShoot != null && MultiIndex == 0)
			AudioManager.Instance.Play(AudioClipShoot, false, false);
	}

	/// <summary>
	/// For explosions the target argument is ignored and PickExplosion chooses the creatures;
	/// otherwise only a target carrying a Creature is hit. The steps run in order: BulletHit on all
	/// creatures, OnHitCreature, the effects for each creature, OnPostHitCreature, and then the
	/// trigger FX and the explode sound, which play even when no creature was hit.
	/// </summary>
	void Trigger(GameObject target) {
		if (Shooter == null)
			return;

		List<GameObject> objs = new List<GameObject>();
		if (IsExplosion)
			PickExplosion(out objs);
		else if (target != null && target.GetComponent<Creature>() != null)
			objs.Add(target);
		
		foreach (var obj in objs) {
			var crt = obj.GetComponent<Creature>();
			crt.BulletHit(this);
		}

		if (OnHitCreature != null && objs.Count > 0)
			OnHitCreature(this, objs);

		foreach (var obj in objs) {
			var crt = obj.GetComponent<Creature>();
			// The OnDead subscription lasts only while the effects are applied, so a creature
			// killed by them is reported through OnEffectCreatureDead. It is removed again after
			// the loop.
			crt.OnDead += OnEffectCreatureDead;
			m_effect_crts.Add(crt.gameObject);

			// 赋予Effect
			// 先处理Direct
			Creature caster = null;
			// The caster stays null when the shooter has no Creature.
			caster = Shooter.GetComponent<Creature>();

			// For each creature, direct damage effects are applied before all other effects.
			foreach (var effect in GetComponentsInChildren<Effect>()) {
				if (effect is EffectDirectDamage)
					Effect.ActiveGeneral(effect, caster, crt);
			}
			// 再处理非Direct
			foreach (var effect in GetComponentsInChildren<Effect>()) {
				if (!(effect is EffectDirectDamage))
					Effect.ActiveGeneral(effect, caster, crt);
			}

			// 击中效果
			GameObject prefab = crt.IsOverrideHitFx ? crt.PrefabOverrideHitFx : PrefabFX_Target;
			if (prefab != null) {
				var fx = FxPool.Instance.Alloc(prefab, FxPool.Instance.gameObject);
				fx.transform.localPosition = Field.AdjustDepth(obj.transform.localPosition);

				if (!crt.IsOverrideHitFx)
					fx.transform.localScale = Vector3.one * crt.ScaleBiasFX;//使用缩放
			}
		}

		// The null check skips creatures whose objects were destroyed during the effects.
		foreach (var crt in m_effect_crts) {
			if (crt != null)
				crt.GetComponent<Creature>().OnDead -= OnEffectCreatureDead;
		}
		m_effect_crts.Clear();

        if (OnPostHitCreature != null && objs.Count > 0)
            OnPostHitCreature(this, objs);

		// 触发出现FX
		if (PrefabFX_Trigger != null) {
			var fx = FxPool.Instance.Alloc(PrefabFX_Trigger, FxPool.Instance.gameObject);
			// The FX matches the body scale on power shots; x and y follow the bullet while z
			// comes from the prefab, so the FX keeps its own depth.
			fx.transform.localScale = IsPower ? new Vector3(PowerBodyScale, PowerBodyScale, 1.0f) : Vector3.one;
			fx.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, PrefabFX_Trigger.transform.localPosition.z);
		}

		if (IsPower && PrefabFX_TriggerPower != null) {
			var fx = FxPool.Instance.Alloc(PrefabFX_TriggerPower, FxPool.Instance.gameObject);
			fx.transform.localScale = Vector3.one;
			fx.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, PrefabFX_TriggerPower.transform.localPosition.z);
		}

		if (AudioClipExplode != null)
			AudioManager.Instance.Play(AudioClipExplode, false, false,1.0f);

	}

    /// <summary>
    /// Marks the bullet finished so that HitOther ignores further collisions. The end FX is created
    /// as a plain object under the camera and destroyed after FX_OverLife instead of coming from
    /// FxPool. OnOver runs before the object is returned to BulletPool.
    /// </summary>
    public void Over() {
        IsOver = true;

		// 触发FX
		if (PrefabFX_Over != null) {
			var fx = Common.CreateObject(PrefabFX_Over, CameraHandle.Instance.gameObject);
			fx.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, PrefabFX_Over.transform.localPosition.z);
			UnityEngine.Object.DestroyObject(fx, FX_OverLife);
		}

        if (OnOver != null)
            OnOver(this);

        BulletPool.Instance.Free(gameObject);
    }

	// 处理爆炸范围
	private void PickExplosion(out List<GameObject> objs) {
		// With PowerExplodeRangeBias 1.5 and ExplosionRadius 100, a power shot searches 150 units.
		float explode_radius = IsPower ? PowerExplodeRangeBias * ExplosionRadius : ExplosionRadius;
		// Layer mask of all camps except the bullet's. The radius is scaled only for power shots.
		objs = Field.Instance.OverlapCreature(~(1 << Camp), transform.localPosition, explode_radius, IgnoreSweet ? 2 : 0);
		for (int i = 0; i < objs.Count; i++) {
			var crtobj = objs[i];
			var dir = (crtobj.transform.localPosition - transform.localPosition).normalized;
			var distance = Vector3.Distance(crtobj.transform.localPosition, transform.localPosition);
			var angle = Vector3.Angle(Vector3.up, dir);
			// A creature is dropped when it lies outside ExplosionAngle from straight up and
			// farther than a fifth of ExplosionRadius (20 units for radius 100), or when
			// OnlyEffectMonster is set and its tag is neither Monster nor MonsterCall. Because
			// Vector3.Angle never exceeds 180, the default angle of 180 keeps every creature in
			// range.
			if (angle > ExplosionAngle && distance > ExplosionRadius * 0.2f || OnlyEffectMonster && crtobj.tag!="Monster" && crtobj.tag!="MonsterCall") {
				// Stepping back before the removal makes the loop revisit this index, which now
				// holds the next creature.
				i--;
				objs.Remove(crtobj);
			}
		}
	}

    /// <summary>
    /// A collision counts only after EnableOffset has passed, only while the bullet is not over,
    /// and only with a Creature or a Blocker of another camp; other objects are ignored.
    /// </summary>
    public void HitOther(GameObject obj) {
        if (IsOver || m_life_counter < EnableOffset)
            return;

		var blk = obj.GetComponent<Blocker>();
		var crt = obj.GetComponent<Creature>();
		if (crt!=null) {
			if (crt.Camp==Camp)
				return;
			// 幽灵免疫伤害
			if (crt.IsGhost)
				return;
			// 被迷惑的单位免疫
			if (IgnoreSweet && crt.IsSweet)
				return;
			// 只攻击怪物
			if (OnlyEffectMonster && obj.tag!="Monster" && obj.tag!="MonsterCall")
				return;
		}
		else if (blk!=null) {
			if (blk.Camp==Camp)
				return;
		}
		else return;

        // A Blocker has no Creature, so Trigger hits no one for it unless the bullet explodes.
        Trigger(obj);

		// 触发命中FX 最开始显示的那个FX 闪烁出现的...
		if (!m_is_penetrating && PrefabFX_FirstHit != null) {
			var fx = FxPool.Instance.Alloc(PrefabFX_FirstHit, FxPool.Instance.gameObject);
			fx.transform.localRotation = transform.localRotation;
			fx.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, PrefabFX_FirstHit.transform.localPosition.z);
		}

        // A non-penetrating bullet ends on its first valid hit; a penetrating one keeps flying
        // until Update measures PenetrateDistance.
        if (!IsPenetrate) {
            Over();
        } else {
			m_is_penetrating = true;
		}
    }

	public bool GetBodyVisible() {
		if (m_body_base != null)
			return m_body_base.activeSelf;
		else return false;
	}

	public void SetBodyVisible(bool v) {
		if (m_body_base != null)
			m_body_base.SetActive(v);
	}

	#endregion
	#region private function
	/// <summary>
	/// Reached at the end of the path or when penetration is used up; Trigger(null) damages
	/// creatures only through an explosion, then the bullet ends.
	/// </summary>
	private void OnPathArrive() {
		Trigger(null);
		Over();
	}

	void OnTriggerEnter(Collider cld) {
        // Ignores the shooter's own collider so a bullet cannot hit whoever fired it.
        if (cld.gameObject != Shooter)
		    HitOther(cld.gameObject);
	}


	/// <summary>
	/// Forwards a kill caused by this bullet's effects to the shooter's Creature, the per-bullet
	/// OnKillCreature and the static OnStaticKillCreature.
	/// </summary>
	private void OnEffectCreatureDead(Creature crt_dead) {
		if (Shooter != null && Shooter.GetComponent<Creature>() != null)
			Shooter.GetComponent<Creature>().NotifyKillCreature(crt_dead);

		if (OnKillCreature != null)
			OnKillCreature(this, crt_dead.gameObject);

		if (OnStaticKillCreature != null)
			OnStaticKillCreature(this, crt_dead.gameObject);
	}

	#endregion

	#region UI

	/// <summary>
	/// Press and drag input on the bullet is passed to FightBG, so touches that land on a bullet
	/// still reach the background.
	/// </summary>
	void OnPress(bool press) {
		FightBG.Instance.OnPress(press);
	}

	void OnDrag(Vector2 delta) {
		FightBG.Instance.OnDrag(delta);
	}

    #endregion
}
