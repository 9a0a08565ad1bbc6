/*
 * Turns a creature into a spawner that produces a creature each time its counter fills, after an
 * initial wait. The counter advances by real time times a speed that ramps toward MaxSpeed. The
 * fill target is Duration scaled by the AttribModDuration result. Each spawn loads a prefab named
 * after the next creature type, fades it in, notifies listeners and picks the next type at random
 * from Creatures, tinting ColorSign to match. Create must run before spawning; the door's own
 * death pauses it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnDoor : MonoBehaviour 
{
	//==========================================================================
	public delegate void DgtSpawn(Creature crt);
	/// <summary>
	/// Per-door listener, called before the static OnStaticSpawn for each spawned creature.
	/// </summary>
	public DgtSpawn OnSpawn	= null;
    public static DgtSpawn OnStaticSpawn = null;
	
	public UISprite	Body;
	public UISprite	SpawnProgress;
	
	public Puppet.CreatureType[]	Creatures;
	/// <summary>
	/// Type of the next spawn. It is set through NextCreature so the sign colours stay in step.
	/// </summary>
	Puppet.CreatureType			m_crt_next			= 0;
	public UISprite[]				ColorSign;

	public SmartFX					ActFx;
	//--------------------------------------------------------------------------
	public float	StartWaitTime			= 0;
	float			m_start_wait_counter	= 0;
	
	//--------------------------------------------------------------------------
	public float	InitDuration= 0;
	public float	Duration	= 10;
	public float    Accel       = 0;
	
	//--------------------------------------------------------------------------
	float			m_spawn_counter		= 0;
	AttribModifier	m_am_duration		= new AttribModifier();

	//--------------------------------------------------------------------------
	Creature		m_owner;	
	bool			m_pause				= false;
	//==========================================================================

    public float MaxSpeed = 1;
    /// <summary>
    /// Starts at 1 and changes by Accel per second, capped at MaxSpeed. A MaxSpeed below 1 caps it
    /// on the first counted frame.
    /// </summary>
    float m_cur_speed = 1;
	//==========================================================================
	static public Color[] CreatureColor = new Color[]
	{
		new Color(1.0f, 1.0f, 1.0f),
		new Color(0.5f, 0.5f, 0.0f),
		new Color(0.5f, 0.5f, 0.0f),
		new Color(0.5f, 0.5f, 0.0f),
		new Color(0.5f, 0.5f, 0.0f),
		new Color(0.5f, 0.5f, 0.0f),
		new Color(0.5f, 0.5f, 0.0f),
		new Color(0.0f, 1.0f, 0.0f),
		new Color(0.0f, 1.0f, 0.0f),
		new Color(0.0f, 1.0f, 0.0f),
		new Color(0.5f, 0.0f, 0.5f),
		new Color(0.5f, 0.0f, 0.5f),
		new Color(0.5f, 0.0f, 0.5f),
		new Color(0.5f, 0.5f, 0.0f),
		new Color(0.5f, 0.5f, 0.0f),
		new Color(0.5f, 0.5f, 0.0f),
		new Color(0.0f, 0.0f, 1.0f),
		new Color(0.0f, 0.0f, 1.0f),
		new Color(0.0f, 0.0f, 1.0f),
		new Color(1.0f, 0.0f, 0.0f),
		new Color(1.0f, 0.0f, 0.0f),
		new Color(1.0f, 0.0f, 0.0f),
		new Color(0.0f, 0.0f, 1.0f),
		new Color(0.0f, 0.0f, 1.0f),
		new Color(0.0f, 0.0f, 1.0f),
		new Color(0.0f, 0.5f, 0.5f),
		new Color(0.0f, 0.5f, 0.5f),
		new Color(1.0f, 0.0f, 0.0f),
		new Color(1.0f, 0.0f, 0.0f),
		new Color(1.0f, 0.0f, 0.0f),
		new Color(1.0f, 0.0f, 0.0f),
		new Color(0.5f, 0.0f, 0.5f),
		new Color(0.5f, 0.0f, 0.5f),
		new Color(0.0f, 0.0f, 1.0f),
		new Color(0.0f, 0.0f, 1.0f),
		new Color(0.0f, 0.5f, 0.5f),
		new Color(0.0f, 0.5f, 0.5f),
		new Color(1.0f, 1.0f, 1.0f),
		new Color(1.0f, 1.0f, 1.0f),
		new Color(1.0f, 1.0f, 1.0f),
		new Color(0.0f, 0.5f, 0.5f),
	};
	//==========================================================================
	Puppet.CreatureType NextCreature
	{
		get { return m_crt_next; }
		set 
		{
			m_crt_next	= value;
			foreach (UISprite sign_sprt in ColorSign)
			{
				// Each sign gets the type's colour with 0.3 added to every channel.
				sign_sprt.color	= CreatureColor[(int)value] + new Color(0.3f, 0.3f, 0.3f);
			}
		}
	}
	//==========================================================================
	public AttribModifier AttribModDuration
	{
		get { return m_am_duration; }
	}
	//==========================================================================
	List<Puppet.CreatureType> m_for_spawns	= new List<Puppet.CreatureType>();
	//==========================================================================
	public bool Pause
	{
		get { return m_pause; }
		set { m_pause = value; }
	}
	//==========================================================================
	public void Create()
	{
		m_owner							= GetComponent<Creature>();
		m_owner.Create();		
		m_owner.OnDead					+= OnDead;
		// Starting the counter at InitDuration shortens the first wait. With Duration 10, a result
		// of 1 and InitDuration 4, the first spawn comes after 6 counted seconds at speed 1.
		m_spawn_counter					= InitDuration;
		for (int i = 0; i < Creatures.Length; i++)
		{
			m_for_spawns.Add(Creatures[i]);
		}
		
		// Creatures needs at least one entry, because the random pick indexes the list directly.
		NextCreature 					= m_for_spawns[Random.Range(0, m_for_spawns.Count)];
		ActFx.DisableFX();
	}	
	//==========================================================================
	void OnDestroy()
	{
		m_owner.OnDead					-= OnDead;
	}
	//==========================================================================
	void Update () 
	{
		if (Pause)
			return;
		// StartWaitTime is counted once in real time, before the ramp and the counter start.
		if (m_start_wait_counter < StartWaitTime)
		{
			m_start_wait_counter	+= Time.deltaTime;
			return;
        }

        // With Accel 0.1 and MaxSpeed 2, the speed doubles after 10 seconds and the counter then
        // fills twice as fast.
        m_cur_speed = Mathf.Min(MaxSpeed, m_cur_speed + Accel * Time.deltaTime);
        m_spawn_counter			+= Time.deltaTime * m_cur_speed;

		float dur					= m_am_duration.Result * Duration;
		if(SpawnProgress != null)
		{
			SpawnProgress.fillAmount	= m_spawn_counter / dur;
		}
		if (m_spawn_counter >= dur)
		{
			// The counter is reset to zero rather than reduced by dur, so any overshoot past dur
			// is dropped.
			m_spawn_counter			= 0;
			Spawn();
		}	
	}
	//==========================================================================
	void Spawn()
	{
		if (m_for_spawns.Count == 0)
			return;
		// The prefab path is built from the enum name, so each type needs a prefab of the same
		// name under Resources/Creature.
		GameObject crt_obj			= Common.CreateObject((GameObject)Resources.Load("Creature/" + NextCreature.ToString()), CameraHandle.Instance.gameObject);
		// Placed 40 units below the door in the camera handle's space.
		crt_obj.transform.localPosition	= transform.localPosition + Vector3.down * 40;
		Creature crt				= crt_obj.GetComponent<Creature>();
		crt.SpawnTime				= 1.0f;
		Monster mst					= crt_obj.AddComponent<Monster>();
		// The Monster key is the same type name used to load the prefab.
		mst.Create(NextCreature.ToString());

		TweenAlpha ta_act			= crt_obj.AddComponent<TweenAlpha>();
		ta_act.from					= 0;
		ta_act.to					= 1;
		ta_act.duration				= 1;
		ta_act.ignoreTimeScale		= false;
		ta_act.enabled				= true;	
		ActFx.ActiveFX();

        if (OnSpawn != null)
            OnSpawn(crt);

        if (OnStaticSpawn != null)
            OnStaticSpawn(crt);

        NextCreature = m_for_spawns[Random.Range(0, m_for_spawns.Count)];
	}
	//==========================================================================
	void OnDead(Creature crt)
	{
		// Death stops spawning without resetting the counter, so unpausing resumes from the same
		// point.
		Pause						= true;		
	}
	//==========================================================================
	void OnTakeDamage(Creature hiter, Effect e, Creature behit, float damage_src, float damage_ret)
	{
	}
	//==========================================================================
}
