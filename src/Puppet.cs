/*
 * Runs a staged spawn marker for a creature prefab. Spawn moves the state from Frozen to Wait, and
 * UpdatePuppet, which nothing here calls per frame, then advances it. Wait counts up to DelayTime,
 * jitters and shifts the position, starts the spawn effects, records SpawnPosition and enters
 * Spawning. Spawning counts up to PrepareTime, then enters Spawned and fires OnSpawn.
 * GetSurvivalTime and GetMoveSpeed estimate from the prefab's stats and average them with the
 * transformed form when the prefab has EffectDeadHenshin.
 */
using System;
using UnityEngine;

public class Puppet : MonoBehaviour
{
	public delegate void DgtSpawn(Puppet ppt);
	/// <summary>
	/// Invoked at most once per spawn cycle, when Spawning turns into Spawned; null means no
	/// listener.
	/// </summary>
	public DgtSpawn OnSpawn = null;
	#region logic

	/// <summary>
	/// UpdatePuppet acts only in Wait and Spawning, so a Frozen or Spawned puppet is left
	/// unchanged.
	/// </summary>
	public State CurState = State.Frozen;

	#region setting

	/// <summary>
	/// 和 Creature 的 Prefab 一致。
	/// </summary>
	public GameObject PrefabCreature = null;
	
	/// <summary>
	/// Half-ranges of the jitter, with each axis drawn from [-x, x]; x = 10 gives an offset between
	/// -10 and 10.
	/// </summary>
	public Vector2 RandomOffset = Vector2.zero;
	
	/// <summary>
	/// The offset prepare.
	/// 在倒數時一幕的 offset y。
	/// </summary>
	public float SpawnOffset = 0;
	
	/// <summary>
	/// delay time = 0 will not show anything.
	/// static delay
	/// </summary>
	public float DelayTime = 0;
	
	/// <summary>
	/// Both counters grow by deltaTime, and only Reset clears them; Spawn leaves them as they are.
	/// </summary>
	float m_delay_counter= 0;
	/// <summary>
	/// The prepare time. Prepare Time = 0 will spawn immediately. static Prepare
	/// </summary>
	public float PrepareTime = 0;
	
	float m_prepare_counter = 0;

	public SpawnFX_Type SpawnFX = SpawnFX_Type.None;
	
	public GameObject PrefabSpawnOnceFX = null;
	
	/// <summary>
	/// 生成延遲時間
	/// </summary>
	public float CreatureSpawnTime = 0;

	public int LootCount;

	public int OverrideSkillInitCooldown;
	public bool IgnoreInWave;

	public bool IsTowerBoss;
	public enum CreatureType
	{
		None,
		
		Bomber01,
		Bomber02,
		Bomber03,
		
		Dancer01,
		Dancer02,
		Dancer03,
		
		Doctor01,
		Doctor02,
		Doctor03,
		
		Mage01,
		Mage02,
		Mage03,
		
		Runner01,
		Runner02,
		Runner03,
		
		Shieldman01,
		Shieldman02,
		Shieldman03,
		
		Swordman01,
		Swordman02,
		Swordman03,
		
		Titan01,
		Titan02,
		Titan03,
		
		Angrier02,
		Angrier03,
		
		Staler02,
		Staler03,
		
		CombinerA03,
		CombinerB03,
		
		Reliver02,
		Reliver03,
		
		ShieldWall02,
		ShieldWall03,
		
		Splider02,
		Splider03,
		
		HumanA01,
		HumanB01,
		HumanC01,
		
		Splider01,
	}
	
	public float HP = 10;
	public float OverrideHP = -1;
	public float Amor = 10;
	public float MoveSpeed = 20;
	
	public LooterSign.LootType Loot = LooterSign.LootType.Energy;
	
	public int OverrideSkillIndex = -1;
	
	public enum SpawnFX_Type
	{
		None,
		FX_Stone01,
	}
	#endregion setting
	
	Vector3 m_spawn_pos;

	public enum State
	{
		Frozen,
		Wait,
		Spawning,
		Spawned,
	}

	public Vector3 SpawnPosition
	{
		get
		{
			return m_spawn_pos;
		}
	}

	// Use this for initialization
	void Start ()
	{
	}
	

	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset()
	{
		CurState = State.Frozen;

		m_delay_counter		= 0;
		m_prepare_counter	= 0;
	}

	public void UpdatePuppet ()
	{
		if (CurState == State.Wait) 
		{
			m_delay_counter += Time.deltaTime;
			// With DelayTime 0 this passes on the first Wait update.
			if (m_delay_counter >= DelayTime) 
			{
				Vector3 rand = new Vector3 (
                                            UnityEngine.Random.Range (-RandomOffset.x, RandomOffset.x),
                                            UnityEngine.Random.Range (-RandomOffset.y, RandomOffset.y), 
				                            0
				);


				// The jitter and SpawnOffset are added to the current localPosition, not set from
				// a base, so each completed Wait shifts the puppet again.
				this.transform.localPosition += rand;
				this.transform.localPosition += Vector3.down * SpawnOffset;

				var local_pos = CameraHandle.Instance.ToLocalPointFromWorld (this.transform.position);
				// Maps camera-local y from -500..500 to 1..0, so y=-500 gives 1, y=0 gives 0.5 and
				// y=500 gives 0. The raise effect is then pulled up to 100 units toward the
				// camera.
				var ratio = (1 - Mathf.Clamp01((local_pos.y + 500)/1000.0f));

				float bias = PrefabCreature.GetComponent<Creature>().ScaleBiasFX;



				// With a nonzero PrepareTime a rise effect plays for that long. With 0, a pooled
				// splash plays instead, and Spawning completes on the next update because the
				// counter is already at least 0.
				if (PrepareTime != 0) 
				{
					//只有非石頭人有
					if (SpawnFX != SpawnFX_Type.None) 
					{
						var spawn_fx = Instantiate (Resources.Load ("Spawn/" + SpawnFX.ToString ())) as GameObject;
						spawn_fx.transform.parent = CameraHandle.Instance.transform;
						spawn_fx.transform.localScale = new Vector3 (bias, bias, 1);
						spawn_fx.transform.localPosition = Field.AdjustDepth (local_pos) + Vector3.back;
						foreach(UITweener tw in spawn_fx.GetComponentsInChildren<UITweener>())
						{
							// The stone effect's tweens and its lifetime run one second past the
							// rise.
							tw.duration = PrepareTime + 1;
						}
						                             
						DestroyObject (spawn_fx, PrepareTime + 1);
					}

					var raise = Instantiate (Resources.Load ("Spawn/CreatureRaise")) as GameObject;
					raise.transform.parent = CameraHandle.Instance.transform;
					raise.transform.localScale = Vector3.one;

					
					raise.transform.localPosition = local_pos + Vector3.back * ratio * 100;
					raise.GetComponentInChildren<CreatureRaise> ().Duration = PrepareTime;
					raise.GetComponentInChildren<CreatureRaise> ().IgnoreInWave = IgnoreInWave;


					var my_sprite = this.gameObject.GetComponent<UISprite> ();
					var raise_contruct_sprite = raise.GetComponentInChildren<UISprite> ();

					// The rise shows the same sprite that RefreshCreature put on this puppet.
					raise_contruct_sprite.atlas = my_sprite.atlas;
					raise_contruct_sprite.spriteName = my_sprite.spriteName;
					
					DestroyObject (raise, PrepareTime);
				} 
				else 
				{
					var spawn_once = FxPool.Instance.Alloc (Resources.Load ("Spawn/FX_Splash01") as GameObject, CameraHandle.Instance.gameObject);
					spawn_once.transform.localPosition = Field.AdjustDepth (local_pos) + Vector3.back;
					spawn_once.transform.localScale = new Vector3(bias, bias, 1);
				}
				
				CurState = State.Spawning;
				// Recorded after the jitter and offset, in camera-local space, and exposed through
				// SpawnPosition.
				m_spawn_pos = CameraHandle.Instance.transform.InverseTransformPoint(transform.position);
			}
		}
		else if (CurState == State.Spawning) 
		{
			m_prepare_counter += Time.deltaTime;
			if (m_prepare_counter >= PrepareTime) 
			{
				CurState = State.Spawned;

				if(OnSpawn != null)
				{
					OnSpawn(this);
				}

			}
		}
	}
	#endregion logic
	

	public void Spawn()
	{
		CurState = State.Wait;
		if(IsTowerBoss == true)
		{
			// A tower boss swaps its prefab for the boss of the current tower level when Spawn is
			// called.
			PrefabCreature = Resources.Load("Creature/" + WorldDB.Instance.Cities[PlayerInfo.Instance.TowerInfos.TowerLevel].Boss) as GameObject;
		}
	}

	public void RefreshCreature(GameObject prefab_crt)
	{
		PrefabCreature = prefab_crt;
		GameObject temp_crt = (GameObject)Instantiate(PrefabCreature);

		UIAtlas body_atlas;
		string body_sprite;
		if (temp_crt.GetComponent<Creature>().GetBodyInfo (out body_atlas, out body_sprite)) 
		{
			UISprite myUIsprite = this.gameObject.GetComponent<UISprite>();
			
			if (myUIsprite == null)
			{
				myUIsprite = (UISprite)this.gameObject.AddComponent(typeof(UISprite));
			}
			
			myUIsprite.atlas = body_atlas;
			myUIsprite.spriteName = body_sprite;	
			myUIsprite.MakePixelPerfect();	
		}

		DestroyImmediate(temp_crt);
	}


	public float GetSurvivalTime(float dps)
	{
		// These calls overwrite the public HP and Amor fields with the prefab's stats.
		HP = PrefabCreature.GetComponent<Creature>().HP;
		Amor = PrefabCreature.GetComponent<Creature>().Amor;

		if(PrefabCreature.GetComponent<EffectDeadHenshin>() != null)
		{
			
			// With a death transformation, the HP values are summed while the armour is averaged:
			// 10 and 20 give 15. The result is HP divided by dps scaled by GetAmorResist.
			Creature para_crt = PrefabCreature.GetComponent<EffectDeadHenshin>().PrefabAngrier.GetComponent<Creature>();
			
			HP += para_crt.HP;
			Amor += para_crt.Amor;

			Amor *= 0.5f;
		}

		return HP/(dps * Creature.GetAmorResist(Amor, 1));		
	}

	/// <summary>
	/// Gets the move speed. can get broken line distance if crt is broken line
	/// </summary>
	/// <returns>The move speed.</returns>
	public float GetMoveSpeed()
	{
		Creature crt = PrefabCreature.GetComponent<Creature>();
		MoveSpeed = crt.MoveSpeed;
		if(crt.Move == Creature.MoveMode.BrokenLine) 
		{
			// Broken-line movers are scaled by the sine of their angle, so at 30° a speed of 20
			// becomes 10.
			MoveSpeed *= Mathf.Sin(Mathf.Deg2Rad * crt.BrokenLienAngle);
		}

		if(PrefabCreature.GetComponent<EffectDeadHenshin>() != null)
		{
			Creature para_crt = PrefabCreature.GetComponent<EffectDeadHenshin>().PrefabAngrier.GetComponent<Creature>();
			
			var angrier_ms = para_crt.MoveSpeed;
			if(para_crt.Move == Creature.MoveMode.BrokenLine) 
			{
				angrier_ms *= Mathf.Sin(Mathf.Deg2Rad * para_crt.BrokenLienAngle);
			}
			
			// The transformed form's speed is averaged with the base speed: 10 and 30 give 20.
			MoveSpeed += angrier_ms;

			MoveSpeed *= 0.5f;
		}

		return MoveSpeed;
	}
}
