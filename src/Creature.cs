using UnityEngine;
using System;
using System.Collections.Generic;

public class Creature : MonoBehaviour 
{
	public delegate void DgtTakeDamage(Creature hiter, Effect e, Creature behit, float damage_src, float damage_ret);
	public DgtTakeDamage OnTakeDamage;
    public static DgtTakeDamage OnStaticTakeDamage;

    public delegate void DgtPreTakeDamage(Creature hiter, Effect e, Creature behit, float damage_src);
    public DgtPreTakeDamage OnPreTakeDamage;
    public static DgtPreTakeDamage OnStaticPreTakeDamage;

    public delegate void DgtBulletHit(Bullet blt, Creature behit);
    public DgtBulletHit OnBulletHit;
    public static DgtBulletHit OnStaticBulletHit;

    public delegate void DgtCreate(Creature crt);
    public DgtCreate OnCreate;
    public static DgtCreate OnStaticCreate;

    public delegate void DgtDead(Creature crt);
    public DgtDead OnDead;
    public static DgtDead OnStaticDead;

    public delegate void DgtKillCreature(Creature crt);
    public DgtKillCreature OnKillCreature;

    public delegate void DgtBeSelect(Creature crt);
    public DgtBeSelect OnBeSelect;
    public static DgtBeSelect OnStaticBeSelect;

	public enum State
	{
		Spawn,
		Idle,
		Moving,
		Action,
		Dead
	}
	[SerializeField]
	[HideInInspector]
	public State CurState = State.Idle;
	private float m_state_counter = 0.0f;
	public float StateCounter
	{
		get {return m_state_counter;}
	}

    public int Camp = 0;
	public int SpaceLayer = 1;

	public float HP = 100.0f;
	private AttribModifier m_am_hp = null;
	public AttribModifier AttribModifierHP
	{
		get {return m_am_hp;}
	}
	public float CurHP
	{
        get { return m_am_hp.Result; }
	}

	public float Amor = 10.0f;
	private AttribModifier m_am_amor = null;
	public AttribModifier AttribModifierAmor
	{
		get {return m_am_amor;}
	}
    public float CurAmor
    {
        get { return m_am_amor.Result; }
    }

    public UITweener[] UITweenHealthHP;

	public float AmorGrow = 0.0f;
	public float AmorGrowTimeLimit = 6.0f;
	public float AmorGrowSpeed = 2.0f;
    private float m_amor_grow_counter = 0.0f;
    private float m_cur_amor_grow = 100.0f;
    public float CurAmorGrow
    {
        get { return m_cur_amor_grow; }
        set
        {
            m_cur_amor_grow = Mathf.Clamp(value, 0.0f, AmorGrow);
            if (m_sprite_amor_grow != null && AmorGrow != 0)
            {
                m_sprite_amor_grow.fillAmount = m_cur_amor_grow / AmorGrow;
            }
        }
    }

	private AttribModifier m_am_move_speed = null;
	public AttribModifier AttribModifierMoveSpeed
	{
		get {return m_am_move_speed;}
	}
    public float MoveSpeed = 20.0f;
    public float CurMoveSpeed
    {
        get { return m_am_move_speed.Result; }
    }

	private AttribModifier m_am_cast_speed_bias = null;
	public AttribModifier AttribModifierCastSpeedBias
	{
		get {return m_am_cast_speed_bias;}
	}
	public float CastSpeedBias = 1.0f;
    public float CurCastSpeedBias
    {
        get { return m_am_cast_speed_bias.Result; }
    }

	public float CastEffectBias = 1.0f;

	private AttribModifier m_am_ap = null;
	public AttribModifier AttribModifierAP
	{
		get {return m_am_ap;}
	}
    public float CurAP
    {
        get { return m_am_ap.Result; }
    }

    private AttribModifier m_am_rp = null;
    public AttribModifier AttribModifierRP
    {
        get { return m_am_rp; }
    }
    public float CurRP
    {
        get { return m_am_rp.Result; }
    }
    
	private AttribModifier m_am_reduce_damage_bias = null;
	public AttribModifier AttribModifierReduceDamageBias
	{
		get {return m_am_reduce_damage_bias;}
	}
    public float ReduceDamageBias = 1.0f;
    public float CurReduceDamageBias
    {
        get { return m_am_reduce_damage_bias.Result; }
    }

    public float Parry = 0.0f;
    private AttribModifier m_am_parry;
    public AttribModifier AttribModifierParry
    {
        get { return m_am_parry; }
    }
    public float CurParry
    {
        get { return m_am_parry.Result; }
    }

    public float Dodge = 0.0f;
    private AttribModifier m_am_dodge;
    public AttribModifier AttribModifierDodge
    {
        get { return m_am_dodge; }
    }
    public float CurDodge
    {
        get { return m_am_dodge.Result; }
    }

	public float EXP = 5;
	public int Level = 1;
	public int LevelHP = 1;
	public int LevelAtk = 1;
	public int LevelMove = 1;
	public int LevelArmor = 1;
	public float InfectionEffect = 1.0f;
	public Dictionary<string, Anti> Antis = new Dictionary<string, Anti>();

    public bool IsOverrideHitFx = false;
    public GameObject PrefabOverrideHitFx = null;

	public float ScaleBiasFX = 1.0f;
	public int DefaultFramePerSecond = 5;
	public int DefaultFramePerSecondForMove = 5;

    public bool DisableAutoAdjustZ = false;
    
    public bool IsGod = false;
    public bool IsGhost = false;
    public bool IsBlock = false;
    public bool IsSweet = false;
    
    public float DeadStayTime = 4.0f;
    public float DeadFadoutTime = 1.0f;
    public GameObject PrefabDeadFX = null;

	public UIAtlas PrefabAtlasAlt = null;
	private List<UIAtlas> m_atlas_body = new List<UIAtlas>();

	private Vector3 m_target_pos = Vector3.zero;
	public Vector3 TargetPos
	{
		get { return m_target_pos; }
		set { m_target_pos = value; }
	}

	[HideInInspector]
	public Creature Summoner = null;

	private UIFilledSprite m_sprite_hp = null;
    private UIFilledSprite m_sprite_glow_hp = null;
    private UIFilledSprite m_sprite_amor_grow = null;
	private UIFilledSprite m_sprite_cast = null;
	private float m_remain_hp = 100.0f;
	private bool m_show_hp = true;
    private UISprite m_sprite_body = null;
    private UISpriteAnimation m_sprite_anim = null;
    private float m_skill_action_counter = 0.0f;

	private float m_spawn_time = 0.0f;

	private TweenScale m_ts_be_hit = null;
	private TweenAlpha m_ta_dead = null;

	public List<Skill> Skills = new List<Skill>();
	private Skill m_cur_skill = null;
	public Skill CurActiveSkill
	{
		get { return m_cur_skill; }
        set { m_cur_skill = value; }
	}

	public enum MoveMode
	{
		Line,
		BrokenLine,
		UpDownLine,
	}
	
	public MoveMode Move = MoveMode.Line;
    public int BrokenLienWidth = 640;
    public float BrokenLienAngle = 30.0f;
    public GameObject HandleBrowkenLineFace = null;
    public bool MoveDoubleFace = false;
	private Vector3 m_cur_target_pos = Vector3.zero;
	public Vector3 CurTargetPos
	{
		get {return m_cur_target_pos;}
        set { m_cur_target_pos = value; }
	}

    public Vector3 FaceDir = Vector3.down;
	public float MotionBias = 0.0f;

	[HideInInspector]
	[SerializeField]
	public GameObject Handle;
	[HideInInspector]
	[SerializeField]
	public GameObject HandleBody;
	[HideInInspector]
	[SerializeField]
	public GameObject SliderHP;
	[HideInInspector]
	[SerializeField]
	public GameObject SliderAmorGrow;
	[HideInInspector]
	[SerializeField]
	public GameObject SliderCast;

    private bool m_pause = false;
    public bool Pause
    {
        set
        {
            m_pause = value;
            AI_Controller[] acs = GetComponentsInChildren<AI_Controller>();
            foreach (AI_Controller c in acs)
            {
                c.Pause = value;
            }
        }
        get { return m_pause; }
    }

    public float SpawnTime = 0;
	public GameObject HandleSay = null;
	private float m_counter_say = 0.0f;

	public AudioClip[] AudioClipBeHit = null;
    public AudioClip AudioClipCrit = null;
	public AudioClip AudioClipDead = null;
	public AudioClip AudioClipSpawn = null;
	public AudioClip AudioClipSay = null;
    public UISprite UISpriteGrowArmorBG = null;
    public UISprite UISpriteNoneGrowArmorBG = null;

    public int IndexInSpawn = -1;
	
	public class Anti
	{
		public bool Enable;
		public bool EnableTimer;
		public string Key;
		public float RemainTime;
		public float IncreTime;
		public Anti(string k, float t)
		{
			Key = k;
			RemainTime = t;
			Enable = true;
			EnableTimer = false;
		}
	}

    public Vector3 BoundCenter
    {
        get
        {
            BoxCollider bc = this.GetComponent<BoxCollider>();
            if (bc == null)
            {
                return Vector3.zero;
            }

            return bc.center;
        }
    }

    public void Create()
	{
		// Every Cur* property reads these modifiers, so Create must run before Update, damage or
		// movement.
		m_am_hp = new AttribModifier(HP);
		m_am_ap = new AttribModifier(1.0f);
        m_am_rp = new AttribModifier(1.0f);
		m_am_amor = new AttribModifier(Amor);
        m_am_parry = new AttribModifier(Parry);
        m_am_dodge = new AttribModifier(Dodge);
		m_am_move_speed = new AttribModifier(MoveSpeed);
		m_am_cast_speed_bias = new AttribModifier(CastSpeedBias);
		m_am_reduce_damage_bias = new AttribModifier(ReduceDamageBias);
		
		// Set after m_am_hp exists, because RemainHP clamps against CurHP.
		RemainHP = CurHP;
        CurAmorGrow = AmorGrow;
		
		foreach(UIFilledSprite fs in GetComponentsInChildren<UIFilledSprite>())
		{
			if (fs.name == "ProgHP")
			{
				m_sprite_hp = fs;
			}
			else if (fs.name == "ProgGlowHP")
			{
				m_sprite_glow_hp = fs;
			}
			else if (fs.name == "ProgCast")
			{
				m_sprite_cast = fs;
			}
			else if (fs.name == "ProgAmorGrow")
			{
				m_sprite_amor_grow = fs;
			}
		}
		
		foreach(Transform t in GetComponentsInChildren<Transform>())
		{
			if (t.name == "Handle")
			{
				Handle = t.gameObject;
			}
			else if (t.name == "HandleBody")
			{
				HandleBody = t.gameObject;
			}
			else if (t.name == "SliderHP")
			{
				SliderHP = t.gameObject;
				SliderHP.SetActive(!(IsGod || !ShowHP));
			}
			else if (t.name == "SliderAmorGrow")
			{
				SliderAmorGrow = t.gameObject;
				SliderAmorGrow.SetActive(AmorGrow != 0.0f);
			}
			else if (t.name == "SliderCast")
			{
				SliderCast = t.gameObject;
			}
		}
		
		UISprite[] us_arr = GetComponentsInChildren<UISprite>();
		foreach(UISprite us in us_arr)
		{
            if (us.name == "Body" && us.transform.parent.name == "HandleBody")
			{
				m_sprite_body = us;
				m_atlas_body.Add(m_sprite_body.atlas);
				if (PrefabAtlasAlt != null)
				{
					m_atlas_body.Add(PrefabAtlasAlt);
				}
			}
		}
		
		UISpriteAnimation[] uisa_arr = GetComponentsInChildren<UISpriteAnimation>();
		foreach(UISpriteAnimation uisa in uisa_arr)
		{
            if (uisa.name == "Body")
			{
				m_sprite_anim = uisa;
			}
		}

		TweenScale[] ts_arr = GetComponentsInChildren<TweenScale>();
		foreach(TweenScale _ts in ts_arr)
		{
            if (_ts.name == "HandleBody")
            {
				m_ts_be_hit = _ts;
                // ScaleBiasFX 1 gives a 1.1 hit pulse and 0 gives 1.2; values outside 0..1 are
                // clamped by Lerp.
                m_ts_be_hit.to = new Vector3(Mathf.Lerp(1.1f, 1.2f, 1.0f - ScaleBiasFX), Mathf.Lerp(1.1f, 1.2f, 1.0f - ScaleBiasFX), 1.0f);
			}
		}
		
		Skill[] sk_arr = GetComponentsInChildren<Skill>();
		foreach(Skill sk in sk_arr)
		{
            // Skill objects must be named with a trailing "_N" index; int.Parse throws when the
            // suffix is not an integer. Gaps in the numbering stay null in Skills, and a later
            // skill with the same index replaces an earlier one.
            int index = int.Parse(sk.name.Substring(sk.name.LastIndexOf("_") + 1));
            while (index >= Skills.Count)
            {
                Skills.Add(null);
            }
            Skills[index] = sk;

            // Handlers are added on each Create call, so calling Create twice would subscribe
            // twice.
            sk.OnCastSkill += OnSkillCast;
            sk.OnPreCastSkill += OnSkillPreCast;
		}

		// Fade tween is added disabled; the Dead state drives body alpha itself through
		// m_state_counter.
		m_ta_dead = gameObject.AddComponent<TweenAlpha>();
		m_ta_dead.style = UITweener.Style.Once;
		m_ta_dead.from = 1.0f;
		m_ta_dead.to = 0.0f;
		m_ta_dead.duration = 1.0f;
		m_ta_dead.enabled = false;
        m_ta_dead.ignoreTimeScale = false;
		
		if (SliderCast != null)
		{
			SliderCast.SetActive(false);
		}
		
		if (CanSpawn())
		{
			Spawn();
		}
		else
		{
			Idle();
		}

        if (OnCreate != null)
        {
            OnCreate(this);
        }
        if (OnStaticCreate != null)
        {
            OnStaticCreate(this);
        }
	}
	
	void Update()
	{
        if (Pause)
        {
            return;
        }
        
		m_state_counter += Time.deltaTime;
		
		switch(CurState)
		{
		case State.Spawn:
			{
				if (m_state_counter >= m_spawn_time)
				{
					Idle();
				}
				break;
			}
		case State.Idle:
			{
				break;
			}
		case State.Moving:
			{
                if (Move == MoveMode.Line)
				{
					transform.localPosition = Vector3.MoveTowards(transform.localPosition, TargetPos, Time.deltaTime * CurMoveSpeed);
				}
                else if (Move == MoveMode.BrokenLine || Move == MoveMode.UpDownLine)
				{
					transform.localPosition = Vector3.MoveTowards(transform.localPosition, m_cur_target_pos, Time.deltaTime * CurMoveSpeed);
                    // Each zig-zag leg ends on an exact arrival, since MoveTowards lands on the
                    // target, and then the next leg is picked.
                    if (Vector3.Distance(transform.localPosition, m_cur_target_pos) <= float.Epsilon)
					{
						if (Move == MoveMode.BrokenLine)
						{
							NextPositionH();
						}
						else
						{
							NextPositionV();
						}
					}
				}
				
				// Arrival is checked against the final TargetPos, not the current leg target.
				if (Vector3.Distance(transform.localPosition, TargetPos) <= float.Epsilon)
				{
					this.gameObject.SendMessage("OnArrived", SendMessageOptions.DontRequireReceiver);
					Idle();
				}
				
				break;
			}
		case State.Action:
			{
				// The cast bar fills from PreCastTimer over PreCastTime; a zero PreCastTime is
				// skipped to avoid dividing by zero.
				if (CurActiveSkill.CurState == Skill.State.PreCast && CurActiveSkill.PreCastTime > 0.0f)
				{
					m_sprite_cast.fillAmount = CurActiveSkill.PreCastTimer / CurActiveSkill.PreCastTime;
				}

                if (m_skill_action_counter >= 0.0f)
                {
                    m_skill_action_counter -= Time.deltaTime;
                }

                // Leaving Action waits for both the skill to go idle and the caster animation time
                // set in OnSkillCast to run out.
                if (CurActiveSkill.CurState == Skill.State.Idle && m_skill_action_counter <= 0.0f)
				{
                    m_skill_action_counter = 0.0f;
                    SliderCast.SetActive(false);
					this.gameObject.SendMessage("OnActionFinish", SendMessageOptions.DontRequireReceiver);
					Idle();
				}
				break;
			}
		case State.Dead:
			{
				if (SliderHP != null && SliderHP.activeSelf)
				{
					SliderHP.SetActive(false);
				}
				if (SliderCast != null && SliderCast.activeSelf)
				{
					SliderCast.SetActive(false);
				}
				if (m_sprite_body != null && DeadFadoutTime > 0.0f)
				{
					// Body alpha stays 1 until the last DeadFadoutTime seconds of DeadStayTime.
					// Example: stay 4, fade 1 gives alpha 0.5 at 3.5 s.
					m_sprite_body.alpha = Mathf.Clamp01((DeadStayTime - m_state_counter) / DeadFadoutTime);
				}

				if (DeadStayTime - m_state_counter < 0.0f)
				{
					GameObject.DestroyObject(gameObject);
				}
				break;
			}
		}
		
		if (Handle != null && !DisableAutoAdjustZ)
		{
            Vector3 new_p = Field.AdjustDepth(transform.localPosition);
			Handle.transform.localPosition = new Vector3(Handle.transform.localPosition.x, Handle.transform.localPosition.y, new_p.z);
		}
		
		foreach(KeyValuePair<string, Anti> kv in Antis)
		{
			if (!kv.Value.Enable)
				continue;
			if (kv.Value.EnableTimer)
			{
				kv.Value.RemainTime -= Time.deltaTime;
				if (kv.Value.RemainTime <= 0)
				{
					kv.Value.RemainTime = 0.0f;
					kv.Value.Enable = kv.Value.EnableTimer = false;
				}
			}
		}
		
		// The counter keeps falling below zero between hits; only TakeDamage resets it.
		m_amor_grow_counter -= Time.deltaTime;
		if (m_amor_grow_counter <= 0.0f)
		{
			if (CurAmorGrow < AmorGrow)
			{
				CurAmorGrow += Time.deltaTime * AmorGrowSpeed;
			}
		}
		
		if (HandleSay != null && HandleSay.activeSelf)
		{
			m_counter_say -= Time.deltaTime;
			if (m_counter_say < 0.0f)
			{
				HandleSay.SetActive(false);
			}
		}

        // A live Monster that passes below the vehicle's y position is killed.
        if (Vehicle.Instance != null && transform.localPosition.y < Vehicle.Instance.transform.localPosition.y && gameObject.tag == "Monster" && CurState != State.Dead)
        {
            Dead();
        }
	}
	
	public void Say()
	{
		HandleSay.SetActive(true);
		m_counter_say = 3.0f;
		
		if (AudioClipSay != null)
		{
			AudioManager.Instance.Play(AudioClipSay, false, true, 1.0f);
		}
	}

	public bool ShowHP
	{
		get { return m_show_hp; }
		set { m_show_hp = value; SliderHP.SetActive(m_show_hp); }
	}

    public bool ShowGrowAmor
    {
        get { return SliderAmorGrow != null && SliderAmorGrow.activeSelf; }
        set
        {
            if (SliderAmorGrow != null)
            {
                SliderAmorGrow.SetActive(value);
            }
            if (UISpriteGrowArmorBG != null)
            {
                UISpriteGrowArmorBG.gameObject.SetActive(value);
            }
            if (UISpriteNoneGrowArmorBG != null)
            {
                UISpriteNoneGrowArmorBG.gameObject.SetActive(!value);
            }
        }
    }

	public float RemainHP
	{
		get { return m_remain_hp; }
		set
		{
			// HP is clamped to 0..CurHP, and the bars show the fraction of CurHP; CurHP of 0 would
			// make that fraction invalid.
			m_remain_hp = Mathf.Clamp(value, 0.0f, CurHP);
			if (m_sprite_hp != null)
			{
				m_sprite_hp.fillAmount = m_remain_hp / CurHP;
			}
            if (m_sprite_glow_hp != null)
            {
                m_sprite_glow_hp.fillAmount = m_remain_hp / CurHP;
            }
		}
	}

	public void UpdateHP(float hp)
	{
        HP = hp;
		// A fresh modifier drops any modifiers applied earlier, and RemainHP is not rescaled.
		m_am_hp = new AttribModifier(HP);
	}

    public void UpdateAmor(float amor)
    {
        Amor = amor;
        m_am_amor = new AttribModifier(Amor);
    }

	public bool CanSpawn()
	{
		float spawn_duration = 0.0f;
		if (null != m_sprite_anim)
		{
			// This check plays the spawn animation as a side effect.
			PlayAnimation("spawn", false, DefaultFramePerSecond);
			if (m_sprite_anim.frames != 0)
			{
				// Spawn duration is frames / fps, but never less than SpawnTime. Example: 10
				// frames at 5 fps gives 2 s. Without a body animation it stays 0, so no spawn
				// state is entered.
				spawn_duration = (float)m_sprite_anim.frames / DefaultFramePerSecond;
			}
			spawn_duration = Mathf.Max(SpawnTime, spawn_duration);
		}

		return spawn_duration > 0;
	}

	public void Spawn()
	{
		if (!CanSpawn())
		{
			return;
		}

		if (null != m_sprite_anim)
		{
			PlayAnimation("spawn", false, DefaultFramePerSecond);
			if (m_sprite_anim.frames != 0)
			{
				m_spawn_time = (float)m_sprite_anim.frames / DefaultFramePerSecond;
			}
			m_spawn_time = Mathf.Max(SpawnTime, m_spawn_time);
		}

		if (AudioClipSpawn != null)
		{
            AudioManager.Instance.Play(AudioClipSpawn, false, true, 1.0f);
		}
		CurState = State.Spawn;
		m_state_counter = 0.0f;
	}

	public bool CanIdle()
	{
		return CurState != State.Dead && (CurState != State.Spawn || m_state_counter >= m_spawn_time);
	}

	public void IdleForce()
	{
		if (CurState == State.Action)
		{
			CurActiveSkill.Idle();
            CurActiveSkill = null;
		}

		if (null != m_sprite_anim)
		{
			PlayAnimation("idle", true, DefaultFramePerSecondForMove);
			
			// frames counts the sprites matching the prefix. When no idle sprites exist, the move
			// animation is played in their place.
			if (m_sprite_anim.frames == 0)
			{
				PlayAnimation("move", true, DefaultFramePerSecondForMove);
			}
		}

		CurState = State.Idle;
		m_state_counter = 0.0f;
	}

	public void Idle()
	{
		if (!CanIdle())
		{
			return;
		}

		IdleForce();
	}

	public bool CanMove()
	{
		return CurState != State.Dead && CurState != State.Action && (CurState != State.Spawn || m_state_counter >= m_spawn_time);
	}

	public void MoveTo(Vector3 target_pos)
	{
		if (!CanMove())
		{
			return;
		}

		TargetPos = target_pos;
		
		PlayAnimation("move", true, DefaultFramePerSecondForMove);
		
		if (Move == MoveMode.BrokenLine)
		{
			NextPositionH();
		}
		else if (Move == MoveMode.UpDownLine)
		{
			NextPositionV();
		}

		CurState = State.Moving;
		m_state_counter = 0.0f;
	}

	public bool CanAction(int idx_skill, GameObject target)
	{
        var skill = Skills[idx_skill].GetComponent<Skill>();
        // Skills[idx_skill] must be non-null; gaps from the skill numbering would throw here.
        return skill.CanCast(this.gameObject, target) && CurState != State.Dead && CurState != State.Action && (CurState != State.Spawn || m_state_counter >= m_spawn_time);
	}
	
	public bool Action(int idx_skill, GameObject target)
	{
		if (!CanAction(idx_skill, target))
		{
			return false;
		}

        CurActiveSkill = Skills[idx_skill];
		CurActiveSkill.Cast(gameObject, target);

		// The cast bar only appears for skills with a precast phase that ask to show progress.
		if (CurActiveSkill.PreCastTime > 0.0f)
		{
            if (CurActiveSkill.ShowProgress)
            {
                SliderCast.SetActive(true);
            }
		}

		CurState = State.Action;
		m_state_counter = 0.0f;

		return true;
	}

	public static float GetAmorResist(float amor, int level)
	{
		if (amor < 0)
		{
			amor = 0.0f;
		}
		// Armour resist curve: with armour per level a, damage is scaled by 1 - a/(a+8). Example:
		// armour 8 at level 1 gives 1 - 8/16 = 0.5, so half the damage gets through; armour 0
		// gives 1. Negative armour is treated as 0, and level must not be 0.
		float r = 1.0f - amor / level / (amor / level + 8);
		return r;
	}

	public float TakeDamage(Creature hiter, Effect e, float v)
	{
		if (CurState == State.Dead)
		{
			return 0.0f;
		}
		
		if (IsGod)
		{
			return 0.0f;
		}

        if (OnPreTakeDamage != null)
        {
            OnPreTakeDamage(hiter, e, this, v);
        }
        if (OnStaticPreTakeDamage != null)
        {
            OnStaticPreTakeDamage(hiter, e, this, v);
        }
		
		float r = GetAmorResist(CurAmor, 1);
        float damage = v;
        damage *= r;
        damage *= CurReduceDamageBias;
		// The shield soaks the reduced damage first; only the overflow past zero reaches HP.
		// Example: shield 30, damage 50 leaves shield -20, so damage becomes 20 and the shield is clamped
		// back to 0. With shield 30 and damage 10, damage becomes 0.
		if (CurAmorGrow != 0.0f)
		{
			float left = CurAmorGrow - damage;
			damage = Mathf.Max(0.0f, -left);
			CurAmorGrow = Mathf.Clamp(left, 0.0f, AmorGrow);
		}
		RemainHP = Mathf.Max(0.0f, RemainHP - damage);
		
		// Any hit, even one fully absorbed, restarts the regen delay, so the shield only regrows
		// after AmorGrowTimeLimit seconds without damage.
		m_amor_grow_counter = AmorGrowTimeLimit;

        if (OnTakeDamage != null)
        {
            // Listeners get both the raw incoming value and the damage actually applied after
            // armour, bias and shield.
            OnTakeDamage(hiter, e, this, v, damage);
        }
        if (OnStaticTakeDamage != null)
        {
            OnStaticTakeDamage(hiter, e, this, v, damage);
        }
			
        if (Field.Instance != null && Camp == 0)
		{
			Field.Instance.UpdateDPS(damage);
		}
		
		// RemainHP is clamped at 0, so an exact compare is reliable here.
		if (RemainHP == 0.0f)
		{
			Dead();
		}
		else
		{
			TweenColor[] tc_arr = GetComponentsInChildren<TweenColor>();
			foreach(TweenColor tc in tc_arr)
			{
				if (tc.tweenGroup == 1)
				{
					tc.enabled = true;
					tc.Reset();
					tc.Play(true);
				}
			}
			if (m_ts_be_hit != null)
			{
				// Crits push the hit-scale tween toward 2.0 instead of 1.2; ScaleBiasFX 1 keeps it
				// at 1.1 and 0 gives the full size.
				float f = Mathf.Lerp(1.1f, e != null && e.EffectResult == Effect.Result.CritHit ? 2.0f : 1.2f, 1.0f - ScaleBiasFX);
				m_ts_be_hit.to = new Vector3(f, f, 1);
				m_ts_be_hit.enabled = true;
				m_ts_be_hit.Reset();
				m_ts_be_hit.Play(true);
			}
		}
		
		return damage;
	}
	
	public float TakeHealth(float v)
	{
		if (CurState == State.Dead)
		{
			return 0.0f;
		}
		
		RemainHP = Mathf.Min(CurHP, RemainHP + v);
		foreach(UITweener t in UITweenHealthHP)
		{
			t.enabled = true;
			t.Reset();
			t.Play(true);
		}
		
		return v;
	}

	public bool CanDead()
	{
		return CurState != State.Dead;
	}

	public void Dead()
	{
		if (!CanDead())
		{
			return;
		}
		
		PlayAnimation("dead", false, DefaultFramePerSecond);
		
		if (AudioClipDead != null)
		{
			AudioManager.Instance.Play(AudioClipDead, false, false, 1.0f);
		}
		
		// Every Skills entry is touched, so null gaps in the list would throw here.
		foreach(Skill sk in Skills)
		{
			sk.Break(true);
			sk.Disable = true;
		}
		CurActiveSkill = null;
		
		if (PrefabDeadFX != null)
		{
			GameObject go = (GameObject)GameObject.Instantiate(PrefabDeadFX);
			go.transform.parent = CameraHandle.Instance.transform;
			go.transform.localPosition = transform.localPosition;
			go.transform.localScale = new Vector3(ScaleBiasFX, ScaleBiasFX, 1);
		}
		
		// Colliders are turned off so the dead body no longer takes hits or clicks.
		Collider[] c_arr = GetComponentsInChildren<Collider>();
		foreach(Collider c in c_arr)
		{
			c.enabled = false;
		}
		
		CurState = State.Dead;
		m_state_counter = 0.0f;

        if (OnDead != null)
        {
            OnDead(this);
        }
		if (OnStaticDead != null)
		{
			OnStaticDead(this);
		}

		Effect[] ec = GetComponentsInChildren<Effect>();
		foreach(Effect e in ec)
		{
			e.Inactive();
		}
		
		if (Field.Instance != null && Camp == 0)
		{
			// RemainHP is already 0 when death comes from damage, so this reports 0 in that case.
			Field.Instance.UpdateDPS(RemainHP);
		}
	}
	
	public void ResetDeadStayTime(float t)
	{
		DeadStayTime = t;
		if (CurState == State.Dead)
		{
			// Restarting the counter while dead also restarts the fade-out.
			m_state_counter = 0.0f;
		}
	}
	
	public void Hit()
	{
		if (AudioClipBeHit != null && AudioClipBeHit.Length > 0)
		{
            AudioManager.Instance.Play(AudioClipBeHit[UnityEngine.Random.Range(0, AudioClipBeHit.Length)], false, false, 1.0f);
		}
	}

    public void BulletHit(Bullet blt)
    {
        if (null != CurActiveSkill)
        {
            CurActiveSkill.Disturb();
        }

        if (AudioClipBeHit != null && AudioClipBeHit.Length > 0)
        {
            AudioManager.Instance.Play(AudioClipBeHit[UnityEngine.Random.Range(0, AudioClipBeHit.Length)], false, false, blt.HitSoundScale);
        }

        if (this.OnBulletHit != null)
        {
            this.OnBulletHit(blt, this);
        }
        if (OnStaticBulletHit != null)
        {
            OnStaticBulletHit(blt, this);
        }
    }

	public float GetSurvivalTime(float dps)
	{
		// Base Amor is used here, not CurAmor, and a dps of 0 gives infinity.
		return CurHP / (dps * GetAmorResist(Amor, 1));
	}

    public bool GetBodyInfo(out UIAtlas atlas, out string sprite_name)
    {
        UISprite[] us_arr = GetComponentsInChildren<UISprite>();
        foreach (UISprite sp in us_arr)
        {
            if (sp.name == "Body" && sp.transform.parent.name == "HandleBody")
            {
                atlas = sp.atlas;
                sprite_name = sp.spriteName;
                return true;
            }
        }

        atlas = null;
        sprite_name = string.Empty;
        return false;
    }

    public void SetBodyInfo(UIAtlas atlas, string sprite_name)
    {
        UISprite[] us_arr = GetComponentsInChildren<UISprite>();
        foreach (UISprite sp in us_arr)
        {
            if (sp.name == "Body" && sp.transform.parent == HandleBody.transform)
            {
                sp.atlas = atlas;
                sp.spriteName = sprite_name;
                sp.MakePixelPerfect();
            }
        }

        UISpriteAnimation[] uisa_arr = GetComponentsInChildren<UISpriteAnimation>();
        foreach (UISpriteAnimation uisa in uisa_arr)
        {
            if (uisa.name == "Body" && uisa.transform.parent == HandleBody.transform)
            {
                uisa.enabled = false;
            }
        }
    }

    public bool HasAnimation(string key)
    {
        List<UIAtlas.Sprite> ss = m_sprite_body.atlas.spriteList;
        foreach (UIAtlas.Sprite s in ss)
        {
            // This is a substring match, so a key like "move" also matches "move_l".
            if (s.name.Contains(key))
            {
                return true;
            }
        }
        return false;
    }
    
	public void PlayAnimation(string key, bool loop, int fps)
	{
		if (null == m_sprite_anim || key == string.Empty)
		{
			return;
		}
		// Animations are picked by sprite-name prefix. When the current atlas has none, each body
		// atlas is tried in turn, and the first one that has frames stays on the body.
		m_sprite_anim.namePrefix = key + "_";
	
        if (m_sprite_anim.frames == 0)
        {
            foreach (UIAtlas a in m_atlas_body)
            {
                m_sprite_body.atlas = a;
                m_sprite_anim.RebuildSpriteList();
                if (m_sprite_anim.frames != 0)
                {
                    break;
                }
            }
        }
		
		if (m_sprite_anim.frames != 0)
		{
			m_sprite_anim.loop = loop;
			m_sprite_anim.framesPerSecond = fps;
			m_sprite_anim.Reset();
		}
	}
	
	private void OnSkillPreCast(Skill sk)
	{
		PlayAnimation(sk.CasterPreActionKey, true, DefaultFramePerSecond);
	}

	private void OnSkillCast(Skill sk)
	{
		PlayAnimation(sk.CasterActionKey, false, DefaultFramePerSecond);
        // Uses the caster-action animation length to hold the Action state. A skill with no such
        // frames gives 0.
        m_skill_action_counter = (float)m_sprite_anim.frames / DefaultFramePerSecond;
	}
	
	private void NextPositionH()
	{
        if (transform.localPosition.x < 0)
        {
            // Legs alternate between the two edges at +/- half width; the integer division drops
            // any odd remainder.
            m_cur_target_pos.x = BrokenLienWidth / 2;
            if (HandleBrowkenLineFace != null)
            {
                HandleBrowkenLineFace.transform.localScale = new Vector3(-1, 1, 1);
            }
        }
        else
        {
            m_cur_target_pos.x = -BrokenLienWidth / 2;
            if (HandleBrowkenLineFace != null)
            {
                HandleBrowkenLineFace.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        m_cur_target_pos.y = transform.localPosition.y;
		if (transform.localPosition.y > TargetPos.y)
		{
			// The vertical step is the horizontal run times tan(angle). Example: x 0, width 640,
			// 30 degrees gives 320*0.577, about 185. A step that would pass the target is cut to
			// the target.
			m_cur_target_pos.y -= (Mathf.Abs(transform.localPosition.x) + BrokenLienWidth / 2) * Mathf.Tan(BrokenLienAngle * Mathf.Deg2Rad);
			if (m_cur_target_pos.y < TargetPos.y)
			{
				m_cur_target_pos = TargetPos;
			}
		}
		else
		{
			m_cur_target_pos.y += (Mathf.Abs(transform.localPosition.x) + BrokenLienWidth / 2) * Mathf.Tan(BrokenLienAngle * Mathf.Deg2Rad);
			if (m_cur_target_pos.y > TargetPos.y)
			{
				m_cur_target_pos = TargetPos;
			}
		}

        if ((m_cur_target_pos - transform.localPosition).x < 0)
        {
            if (HasAnimation("move_l"))
            {
                PlayAnimation("move_l", true, DefaultFramePerSecondForMove);
            }
            else
            {
                PlayAnimation("move", true, DefaultFramePerSecondForMove);
            }
        }
        else
        {
            if (HasAnimation("move_r"))
            {
                PlayAnimation("move_r", true, DefaultFramePerSecondForMove);
            }
            else
            {
                PlayAnimation("move", true, DefaultFramePerSecondForMove);
            }
        }
	}
	
	private void NextPositionV()
	{
        m_cur_target_pos = transform.localPosition + Vector3.down * BrokenLienWidth;
        // Flipping the sign each leg makes the unit alternate down and up by the same distance.
        // This changes the public field itself.
        BrokenLienWidth = -BrokenLienWidth;

        if ((m_cur_target_pos - transform.localPosition).y < 0)
        {
            if (HasAnimation("move_d"))
            {
                PlayAnimation("move_d", true, DefaultFramePerSecondForMove);
            }
            else
            {
                PlayAnimation("move", true, DefaultFramePerSecondForMove);
            }
        }
        else
        {
            if (HasAnimation("move_u"))
            {
                PlayAnimation("move_u", true, DefaultFramePerSecondForMove);
            }
            else
            {
                PlayAnimation("move", true, DefaultFramePerSecondForMove);
            }
        }
	}

    private void OnPress(bool is_press)
    {
        FightBG.Instance.OnPress(is_press);
    }

    public void NotifyKillCreature(Creature crt)
    {
        if (OnKillCreature != null)
        {
            OnKillCreature(crt);
        }
    }

	private void OnClick()
	{
		if (Camp != 1)
		{
            // Clicking a creature outside camp 1 forces it as the main gun's target.
            Vehicle.Instance.GunMain.GetComponent<Gun>().SetTargetCreatureForce(this);
		}

        if (OnBeSelect != null)
        {
            OnBeSelect(this);
        }
        if (OnStaticBeSelect != null)
        {
            OnStaticBeSelect(this);
        }
	}
	
	private void OnDrag(Vector2 delta)
	{
		FightBG.Instance.OnDrag(delta);
	}
}
