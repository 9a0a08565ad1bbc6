/*
 * Runs a skill as a three-state machine: Idle, PreCast, then Casting, then back to Idle. Cast
 * checks readiness and stores the caster and target, then runs Init-stage effects and starts
 * PreCast. Update advances the timers and, during PreCast, fires Prepare effects spread over
 * PreCastTime. After CastTimeOffset in Casting, it fires Casting effects and restarts the
 * cooldown. Child Effect components supply all effects and can veto casting. Break, Disturb and
 * Disable can cut a cast short.
 */
using System;
using UnityEngine;

public class Skill : MonoBehaviour
{
	public enum State
	{
		Idle,
		PreCast,
		Casting,
	}
	
	public delegate void DgtPreCastSkill(Skill sk);
	public DgtPreCastSkill OnPreCastSkill = null;
	
	public delegate void DgtCastSkill(Skill sk);
	public DgtCastSkill OnCastSkill = null;
	
	public delegate void DgtCastOver(Skill sk);
	public DgtCastOver OnCastOver = null;

	[SerializeField]
    [HideInInspector]
	public State CurState = State.Idle;
	/// <summary>
	/// Seconds spent in the current state. During PreCast it is scaled by the caster's cast-speed
	/// bias.
	/// </summary>
	private float m_state_counter = 0;
	private bool m_disable = false;
	public bool CanBreak = false;
	public float DisturbBias = 1.0f;
	public float DisturbBreakTime = 5;
	/// <summary>
	/// Pre-cast time lost to Disturb so far. It is reset on each Cast.
	/// </summary>
	public float m_disturb_break_counter = 0;

	public float InitCooldownCounterRate = 0;
	public float CooldownTime = 0;
	/// <summary>
	/// Counts up from the last cast. The skill is ready once it reaches CurCooldownTime.
	/// </summary>
	private float m_cooldown_timer = float.MaxValue;
	private AttribModifier m_am_cd = null;

	public GameObject PreCastFX;
	public float     PreCastTime = 0;
	public int		 PreCastEffectCount = 0;
	private int		 m_pre_cast_effect_counter = 0;
	public float	 CastTimeOffset = 0;
	public bool		 ShowProgress = false;

    [HideInInspector]
    [SerializeField]
    public GameObject    Caster = null;			// 通常为Hero
    [SerializeField]
    [HideInInspector]
	public GameObject    TargetObject = null;	// 通常为Monster
	public AudioClip AudioClipPreCast = null;
	public AudioClip AudioClipOnCast = null;

	private GameObject m_obj_fx = null;

	public AttribModifier AttribModifierCD
	{
		get
		{
			return m_am_cd;
		}
	}
	
	public float CurCooldownTime
	{
		get
		{
			return m_am_cd.Result;
		}
	}
	
	public float CurCooldownTimer
	{
		get
		{
			return m_cooldown_timer;
		}
		set
		{
			m_cooldown_timer = value;
		}
	}

    public string CasterActionKey = string.Empty;
    public string CasterPreActionKey = string.Empty;

    void Awake()
    {
		m_am_cd = new AttribModifier(CooldownTime);
		// The timer starts at InitCooldownCounterRate in seconds. For example, with CooldownTime
		// 10, a value of 10 makes the skill ready at once, and 0 means a full wait.
		m_cooldown_timer = InitCooldownCounterRate;
    }

	// Use this for initialization
	void Start ()
	{
		Idle();
	}
	
	// Update is called once per frame
	void Update ()
	{
		m_state_counter += Time.deltaTime;

		// The cooldown runs at the caster's cast-speed bias, or at normal speed before any caster
		// is set.
		m_cooldown_timer += Time.deltaTime * (Caster == null ? 1 : Caster.GetComponent<Creature>().CurCastSpeedBias);
		if (CurState == State.PreCast)
		{
			// The unscaled step added above is swapped for the scaled one, so pre-cast progress
			// follows cast speed.
			m_state_counter -= Time.deltaTime;
			m_state_counter += Time.deltaTime * Caster.GetComponent<Creature>().CurCastSpeedBias;
			
			if (PreCastEffectCount > 0)
			{
				// Prepare effects fire once per slot of PreCastTime / PreCastEffectCount. For
				// example, with PreCastTime 2 and a count of 4, they fire just after 0, 0.5, 1.0
				// and 1.5 seconds, at most one per frame.
				if (PreCastTime == 0 || (m_state_counter / (PreCastTime / PreCastEffectCount) > m_pre_cast_effect_counter))
				{
					if (m_pre_cast_effect_counter < PreCastEffectCount)
					{
						CastEffect(Effect.ActiveStageType.Prepare);
						++m_pre_cast_effect_counter;
					}
				}
			}

			// With PreCastTime 0, the state moves to Casting in the same frame as the first
			// Prepare effect.
			if (m_state_counter >= PreCastTime)
			{
				if (OnCastSkill != null)
				{
					OnCastSkill(this);
				}

				m_state_counter = 0;
				CurState = State.Casting;
			}
		}
		else if (CurState == Skill.State.Casting)
		{
            // The offset is measured in unscaled time. Effects are rechecked first, and if they
            // refuse, the skill returns to Idle without firing and without restarting the
            // cooldown.
            if (m_state_counter >= CastTimeOffset)
            {
                if (CanCastEffect())
                {
                    CastEffect(Effect.ActiveStageType.Casting);
                    m_cooldown_timer = 0;
                }
                Idle();
            }
		}
	}

    public void Create()
    {
        
    }

	public void Idle()
	{
		// OnCastOver fires only when leaving an active cast, not on repeated Idle calls.
		if (CurState == State.PreCast || CurState == State.Casting)
		{
			if (OnCastOver != null)
			{
				OnCastOver(this);
			}
		}

		if (m_obj_fx != null)
		{
			UnityEngine.Object.DestroyObject(m_obj_fx);
		}

		m_state_counter = 0;
		CurState = State.Idle;
	}

    public void Cast(GameObject caster , GameObject target)
    {
        if (CanCast(caster , target) == false)
        {
            return;
        }

        Caster = caster;
        TargetObject = target;

		m_state_counter = 0;
        CurState = State.PreCast;
		m_pre_cast_effect_counter = 0;
		m_disturb_break_counter = 0;

		CastEffect(Effect.ActiveStageType.Init);

 		// The pre-cast FX is spawned only if there is a pre-cast phase. Idle destroys it.
 		if (PreCastTime > 0 && PreCastFX != null)
		{
			m_obj_fx = Common.CreateObject(PreCastFX,Caster.gameObject);
		}

		if (OnPreCastSkill != null)
		{
			OnPreCastSkill(this);
		}
    }
	
	public bool CanCast(GameObject caster , GameObject target)
	{
		// A disabled skill still casts when CanBreak is false. The caster argument must not be
		// null, because each effect check reads its Creature.
		if (Disable && CanBreak) return false;
        if (CurState != State.Idle) return false;
		if (m_cooldown_timer < CurCooldownTime) return false;

		foreach (Effect effect in GetComponentsInChildren<Effect>())
		{
            Creature crt_tar = target == null ? null : target.GetComponent<Creature>();
            if (effect.CanCast(caster.GetComponent<Creature>(),crt_tar) == false) return false;
		}

		return true;
	}

    public bool CanCastEffect()
    {
        foreach (Effect effect in GetComponentsInChildren<Effect>())
        {
            Creature crt_tar = TargetObject == null ? null : TargetObject.GetComponent<Creature>();
            if (effect.CanCast(Caster.GetComponent<Creature>(), crt_tar) == false) return false;
        }

        return true;
    }
	
	private void CastEffect(Effect.ActiveStageType ast)
	{
		if (ast == Effect.ActiveStageType.Casting 
			&& AudioClipOnCast != null )
		{
			AudioManager.Instance.Play(AudioClipOnCast,false);
		}
		else if (ast == Effect.ActiveStageType.Init && AudioClipPreCast != null)
		{
			AudioManager.Instance.Play(AudioClipPreCast,false);
		}

        foreach (Effect effect in GetComponentsInChildren<Effect>())
        {
            if (effect.ActiveStage != ast) continue;

            Creature crt_tar = null;
            if (TargetObject != null)
            {
                crt_tar = TargetObject.GetComponent<Creature>();
            }

            Effect.ActiveGeneral(effect, Caster.GetComponent<Creature>() , crt_tar);
        }
	}
	
	/// <summary>
	/// A break needs CanBreak or force and an active cast. It puts the skill into a full cooldown
	/// again, whereas Idle alone leaves the timer as it was.
	/// </summary>
	public bool Break(bool force)
	{
		if ((CurState == Skill.State.Casting || CurState == Skill.State.PreCast) 
			&& (CanBreak || force))
		{
			Idle();
			m_cooldown_timer = 0;
			return true;
		}

		return false;
	}

	public bool Disturb()
	{
		if (CurState == Skill.State.PreCast)
		{
			// Disturb pushes progress back by the factor DisturbBias and banks the lost time. For
			// example, a counter of 1.5 with DisturbBias 0.6 drops to 0.9, adding 0.6. It returns
			// true during PreCast even when the break is refused.
			m_disturb_break_counter += (m_state_counter - m_state_counter * DisturbBias);
			m_state_counter *= DisturbBias;

			if (m_disturb_break_counter >= DisturbBreakTime)
			{
				Break(false);
			}
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Reports scaled pre-cast progress, or 0 outside PreCast.
	/// </summary>
	public float PreCastTimer
	{
		get
		{
			if (CurState != State.PreCast)
			{
				return 0;
			}
			else
			{
				return m_state_counter;
			}
		}
	}
	
	public bool Disable
	{
		set
		{
			m_disable = value;
			// Disabling tries a non-forced break, so a cast stops only if CanBreak is true.
			if (m_disable)
			{
				Break(false);
			}
		}
		
		get
		{
			return m_disable;
		}
	}
}
