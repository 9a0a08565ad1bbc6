/*
 * Tracks the active battle scene through a static Instance, raising enter and leave callbacks in
 * Start and OnDestroy and listening to bullet-kill and loot-creation events for its counters.
 * Update adds up fight time while the vehicle is fighting, a damage-per-second window fed by
 * UpdateDPS, and a frames-per-second sample, which OnGUI shows only for usernames containing
 * "tester". The query methods scan creatures under the CameraHandle object or inside a physics
 * overlap sphere, filter them by a camp bitmask and OverlapFlag bits, and pick the nearest, the
 * nearest above, or the lowest-health target, or test whether all camp-0 monsters are dead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Field : MonoBehaviour 
{
	public delegate void DgtEnterField();
	public delegate void DgtLeaveField();
	
	public DgtEnterField OnEnterField;
	static public DgtEnterField OnStaticEnterField;
	
	public DgtLeaveField OnLeaveField;
	static public DgtLeaveField OnStaticLeaveField;
	
	static public Field Instance;
	
	private float m_time_counter;
	private float m_time_counter_act;
	private float m_dps_counter;
	private float m_dps_cur;
	
	private float m_fight_time_counter;
	private int m_fps_cur;
	private int m_fps_times;
	private float m_fps_counter;
	
	private int m_killed_aid;
	private int m_killed_react;
		
	public UILabel UILableDPS;
	
	public float FightTime
	{ 
		get { return m_fight_time_counter; }
	}

	void Awake()
	{
		Instance = this;	
	}

	void Start()
	{
		if(OnEnterField != null)
		{
			OnEnterField();
		}
		
		if(OnStaticEnterField != null)
		{
			OnStaticEnterField();
		}
		// Subscribed here and removed in OnDestroy, because static events would otherwise keep
		// calling this component after it is destroyed.
		Bullet.OnStaticKillCreature += OnKillCreatrue;
		LootItem.OnStaticCreate += OnMoraleCreate;
	}
	
	void OnDestroy()
	{
		Bullet.OnStaticKillCreature -= OnKillCreatrue;
		LootItem.OnStaticCreate -= OnMoraleCreate;
		
		if(OnLeaveField != null)
		{
			OnLeaveField();
		}
		
		if(OnStaticLeaveField != null)
		{
			OnStaticLeaveField();
		}
		
		Instance = null;
	}
	
	void Update()
	{
		if(Vehicle.Instance != null && Vehicle.Instance.CurState == Vehicle.State.Fighting)
		{
			m_fight_time_counter += Time.deltaTime;
		}
		
		// The DPS clock runs only once damage exists, and every 1.2 s window with no damage takes
		// 1.2 s back off it, so idle stretches don't lower the average; e.g. 600 damage in the
		// first window and then an idle window leaves 1.2 s, showing 500.
		if(m_dps_counter != 0)
		{
			m_time_counter += Time.deltaTime;
			m_time_counter_act += Time.deltaTime;
			if(m_time_counter_act >= 1.2f)
			{
				m_time_counter_act = 0;
                if (m_dps_cur == 0) m_time_counter -= 1.2f;
                m_dps_cur = 0;
			}
		}
		
		
		// Counts frames until at least one second has passed, then publishes that count as the
		// current FPS.
		m_fps_times ++;
		m_fps_counter += Time.deltaTime;
		if(m_fps_counter >= 1)
		{
			m_fps_cur = m_fps_times;
			m_fps_counter = 0;
			m_fps_times = 0;
		}
	}
	
	
	private int m_count_morale;
    void OnGUI()
    {
		if(PlayerInfo.Instance.Username.Contains("tester"))
		{
	        // m_time_counter stays 0 until the first damage, so this avoids dividing by zero.
	        if(m_time_counter != 0)
	        {
	            GUI.Label(new Rect(10,10,100,40), "DPS:" + ((int)(m_dps_counter / m_time_counter)).ToString());
	        }
	        GUI.Label(new Rect(70,10,100,40), "TM:" + ((int)FightTime).ToString());
			GUI.Label(new Rect(120,10,100,40), "FPS:" + m_fps_cur.ToString());
			GUI.Label(new Rect(200,10,100,40), "FU:" + m_killed_aid.ToString());
			GUI.Label(new Rect(260,10,100,40), "FAN:" + m_killed_react.ToString());
			
			GUI.Label(new Rect(310,10,100,40), "MR:" + m_count_morale.ToString());
		}
    }
	
	public void UpdateDPS(float v)
	{
		m_dps_counter += v;
        m_dps_cur += v;
    }
	
	public void Create()
	{
		GetComponentInChildren<SpawnPoint>().Create();
	}
	
	/// <summary>
	/// Counts only kills of Monster objects by the player's vehicle; the bullet type is recognised
	/// by its name containing the prefab name, so one kill can raise both counters if the names
	/// overlap.
	/// </summary>
	private void OnKillCreatrue(Bullet blt, GameObject obj)
	{
		if(blt.Shooter == Vehicle.Instance.gameObject)
		{
			if(obj.GetComponent<Monster>() != null)
			{
				if(Vehicle.Instance.Aides.Length > 0 && blt.name.Contains(Vehicle.Instance.Aides[0].AttachGun.CurPrefabBullet.name))
				{
                    m_killed_aid ++;
				}
				
				if(Vehicle.Instance.PrefabBulletFight != null &&  blt.name.Contains(Vehicle.Instance.PrefabBulletFight.name))
				{ 
                    m_killed_react ++;
				}
                
			}
		}		
	}
	
	private void OnMoraleCreate(LootItem li)
	{
		if(li.Loot == LooterSign.LootType.Morale)
		{
			m_count_morale ++;
		}
	}
	
	/// <summary>
	/// Maps y plus the camera anchor's local y onto 0..1 across a 1000-unit span, giving z from
	/// -100 at -500 to 0 at +500; at 0 the z is -50.
	/// </summary>
	static public Vector3 AdjustDepth(Vector3 pos)
	{
		float val = (1 - Mathf.Clamp01((pos.y + CameraAnchor.Instance.transform.localPosition.y + 500f) / 1000f));
		return new Vector3(pos.x, pos.y, -val * 100 );
	}

	/// <summary>
	/// Checks every Creature under CameraHandle by local-position distance; strict less-than keeps
	/// the first of equal candidates, and null is returned if none is within radius.
	/// </summary>
	public GameObject FindNearCreature(int camp_mask, Vector3 orig, float radius, int mask_flag)
	{
		float val = float.MaxValue;
		GameObject ret = null;
		foreach(Creature cure in CameraHandle.Instance.gameObject.GetComponentsInChildren<Creature>())
		{
			// Shift binds tighter than &, so a creature in camp 2 needs bit value 4 set in
			// camp_mask.
			if((1 << cure.Camp & camp_mask) == 0) continue;
			if(cure.CurState == Creature.State.Dead && (mask_flag & (int)OverlapFlag.ContainDeath) == 0) continue;
			if(cure.IsSweet && (mask_flag & (int)OverlapFlag.IgnoreSweet) != 0) continue;
			if(cure.tag != "Monster" && (mask_flag & (int)OverlapFlag.OnlyMonster) != 0) continue;
			
			float v = Vector3.Distance(cure.gameObject.transform.localPosition, orig);
			if(v < val && v <= radius)
			{
				ret = cure.gameObject;
				val = v;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Considers only living creatures strictly above obj_orig and compares the vertical gap alone.
	/// </summary>
	public GameObject FindNearCreatureUp(int camp_mask, GameObject obj_orig, float radius)
	{
		float val = float.MaxValue;
		GameObject ret = null;
		foreach(Creature cure in CameraHandle.Instance.gameObject.GetComponentsInChildren<Creature>())
		{
			if((1 << cure.Camp & camp_mask) == 0) continue;
			if(cure.CurState == Creature.State.Dead) continue;
			if(cure.gameObject == obj_orig) continue;
			if(cure.gameObject.transform.localPosition.y <= obj_orig.transform.localPosition.y) continue;
			
			float v = (float)(Mathf.Abs(cure.gameObject.transform.localPosition.y - obj_orig.transform.localPosition.y));
			
			if(v < val && v <= radius)
			{
				ret = cure.gameObject;
				val = v;
			}
		}
		
		return ret;
	}
	
    /// <summary>
    /// lowhp starts at 1, so only creatures whose RemainHP/CurHP ratio is below 1 can be returned;
    /// if all are at full health the result is null.
    /// </summary>
    public GameObject FindCreature_LowHP(int camp_mask, Vector3 orig, float radius)
	{

		float lowhp = 1;
		List<GameObject> objs = OverlapCreature(camp_mask, orig, radius, 0);
		GameObject ret = null;
		
		foreach(GameObject obj in objs)
		{
			Creature c = obj.GetComponent<Creature>();
			if((1 << c.Camp & camp_mask) == 0)
			{
				continue;
			}
			
			float v = c.RemainHP /(float) c.CurHP;
			if(v < lowhp)
			{
                ret = c.gameObject;
				lowhp = v;
			}

		}

		return ret;
	}
	
	public enum OverlapFlag
	{
		ContainDeath = 1 << 0,
		IgnoreSweet = 1 << 1,
		OnlyMonster = 1 << 2,
	}
	
	/// <summary>
	/// The radius is scaled into world units through the NGUI root, and orig is moved from
	/// CameraHandle space to world space before the sphere test.
	/// </summary>
	public List<GameObject> OverlapCreature(int camp_mask, Vector3 orig, float radius, int mask_flag = 0)
	{
		List<GameObject> objs = new List<GameObject>();
		Vector3 world_range = NGUITools.GetRoot(CameraHandle.Instance.gameObject).transform.TransformPoint(Vector3.left * radius);
		Vector3 world_pos = CameraHandle.Instance.transform.TransformPoint(orig);

		Collider[] ret = Physics.OverlapSphere(world_pos, world_range.magnitude);
		foreach(Collider col in ret)
		{
			Creature cure = col.gameObject.GetComponent<Creature>();
			if(cure == null) continue;
			if(cure.CurState == Creature.State.Dead && (mask_flag & (int)OverlapFlag.ContainDeath) == 0) continue;
			if(cure.IsSweet && (mask_flag & (int)OverlapFlag.IgnoreSweet) != 0) continue;
			// Unlike FindNearCreature, OnlyMonster here also accepts the "MonsterCall" tag.
			if(cure.tag != "Monster" && cure.tag != "MonsterCall" && (mask_flag & (int)OverlapFlag.OnlyMonster) != 0) continue;
			
			if((1 << cure.Camp & camp_mask) == 0) continue;
			// Dead creatures are dropped here even when ContainDeath is set.
			if(cure.CurState == Creature.State.Dead) continue;
			objs.Add(col.gameObject);
		}
		
		return objs;
	}
	
	/// <summary>
	/// A dead monster still blocks the result until its StateCounter reaches 2; returns true when
	/// no camp-0 monster exists.
	/// </summary>
	public bool IsAllEnemyDead()
	{
		bool is_all_dead = true;

		foreach(Creature crt in CameraHandle.Instance.GetComponentsInChildren<Creature>())
		{
            if (crt.Camp == 0 && crt.tag == "Monster")
            {
				if(crt.CurState != Creature.State.Dead || 
                   (crt.CurState == Creature.State.Dead && crt.StateCounter < 2))
				{
                    is_all_dead = false;
                    break;
				}
            }
		}
		
		return is_all_dead;
	}
	
	/// <summary>
	/// Unlike IsAllEnemyDead, this is true as soon as every camp-0 monster enters the Dead state.
	/// </summary>
	public bool IsAllEnemyDown()
	{
		bool is_all_dead = true;

		foreach(Creature crt in CameraHandle.Instance.GetComponentsInChildren<Creature>())
		{
            if (crt.Camp == 0 && crt.tag == "Monster" && crt.CurState != Creature.State.Dead)
            {
				{
                    is_all_dead = false;
                    break;
				}
            }
		}
		
		return is_all_dead;
	}
}
