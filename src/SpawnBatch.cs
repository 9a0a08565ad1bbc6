/*
 * Manages one wave of enemy spawns. Create gathers Puppet markers into nodes and pre-picks which
 * node indices will drop energy. In Time modes the markers are the batch's own children; in Random
 * modes they come from a randomly chosen batch prefab that is instantiated, reparented and then
 * destroyed. Once unpaused and past DelayTime, Update ticks the puppets and spawns them, either in
 * place or as they scroll below y 0. It then either repeats the wave through Reset or pauses and
 * raises OnBatchOver. Each puppet's OnSpawn is routed to OnPuppetSpawn, which builds the creature,
 * attaches loot and raises OnCreatureSpawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnBatch : MonoBehaviour {
	public enum BatchType {
		Normal,Rescue
	}
	public delegate void DgtBatchOver(SpawnBatch sb);
	public DgtBatchOver OnBatchOver;
	public delegate void DgtCreatureSpawn(Creature crt);
	public DgtCreatureSpawn OnCreatureSpawn;
	//State
	public enum SpawnMode {
		TimeOrder,
		TimeOnce,
		RandomOrder,
		RandomOnce,
		RandomOrderSpawn,
	};
	public SpawnMode Spawn;
	public BatchType Batch;
	//Advance Speed
	public float AdvanceSpeedAccel;
	public float AdvanceSpeedAccelDelay;//in seconds
	/// <summary>
	/// SpawnPoint starts the next batch this many seconds after starting this one, or sooner if
	/// this batch finishes and all enemies are dead.
	/// </summary>
	public float NextBatchWaitTime = 30.0f;
	private float m_counter_adv_acc;
	private float m_counter_adv_acc_delay;
	//Delay time
	public float DelayTime;
	private float m_start_wait_counter;
	private float m_active_counter;
	//Energy Probility
	public float SrcEnergyProbilityAccel;
	/// <summary>
	/// Running energy-drop budget: its integer part is how many node indices Create pre-picks, and
	/// Update raises it by SrcEnergyProbilityAccel per second.
	/// </summary>
	private float m_cur_prob_eng;
	private float m_eng_counter;
	//Random
	public float[] RandomDynaBatchRate;
	public GameObject[] RandomBatchs;
	public bool EnableRandomCreature;
	public bool IsLimitInUnlocked;
	public Puppet.CreatureType[] RandomCreatures;
	/// <summary>
	/// These overrides are copied onto each puppet at creation in RandomOnce mode, and just before
	/// each spawn in RandomOrderSpawn mode.
	/// </summary>
	public float RandomOnceOverideSpawnTime;
	public float RandomOnceOverideSpawnOffset = 360.0f;
	public float RandomOnceOveridePrepare = 2.0f;
	public Puppet.SpawnFX_Type RandomOnceOverideSpawnFX = Puppet.SpawnFX_Type.FX_Stone01;
	public GameObject PrefabRandomOverideOnceFX;
	//Repeat
	public float RepeatWaitTime = 6.0f;
	public float RepeatAccel = 1.0f;
	public float RepeatMaxAccel = 15.0f;
	public bool IsAutoRepeat;
	/// <summary>
	/// Indices into SpawnPoint's batch list; when this batch starts, each listed batch gets
	/// CurRepeat set to its RepeatCount, so it will not repeat.
	/// </summary>
	public int[] DisableRepeatTable;
	public bool IsAutoShurnk;
	public float ShurnkHeight = 300.0f;
	public int RepeatCount = 1;
	private float m_repeat_counter;
	/// <summary>
	/// Keeps each puppet's creation-time local position so that Reset can restore it in Time modes.
	/// </summary>
	public class Node {
		public Puppet PPT;
		public Vector3 InitPos;
		public Node(Puppet ppt, Vector3 pos) {
			PPT = ppt;
			InitPos = pos;
		}
	}
	//AdvanceSpeed
	public float AdvanceSpeed = 30.0f;
	public float AdvanceSpeedMax = 60.0f;
	/// <summary>
	/// Update adds the batch acceleration under the key Batch; SpawnPoint adds its bias under the
	/// key SpawnPoint.
	/// </summary>
	private AttribModifier m_am_adv_speed = new AttribModifier();
	private List<Node> m_nodes = new List<Node>();
	/// <summary>
	/// Gold-man puppets from CreateGoldMan; Update ticks them even while paused, and
	/// GetSpawnedCount ignores them.
	/// </summary>
	private List<Puppet> m_loot_nodes = new List<Puppet>();
	private bool m_pause;
	//Energy
	public LooterSign.LootType Loot = LooterSign.LootType.Accel;
	public float SrcEnergyProbility = 1.0f;
	public bool EnableProbilityFix = true;
	private HashSet<int> m_cur_index_eng = new HashSet<int>();
	//EnableRandomCreature
	public bool EnableRandomCrtSort = true;
	/// <summary>
	/// Maps active time, normalized over RCSCurveDuration, to a level value for GetRandomSortCrt;
	/// the default curve rises from 0 to 3.
	/// </summary>
	public AnimationCurve RCSCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 3, 1, 0));
	public float RCSCurveDuration = 200.0f;

	/// <summary>
	/// Starts at 1 because the first play counts toward RepeatCount.
	/// </summary>
	private int m_cur_repeat = 1;

	public List<Node> Nodes {
		get { return m_nodes; }
	}
	public AttribModifier AttribModAdvanceSpeed {
		get { return m_am_adv_speed; }
	}
	public int CurRepeat {
		get { return m_cur_repeat; }
		set { m_cur_repeat = value; }
	}

	void Start () {
		
	}
	/// <summary>
	/// Create appends to m_nodes, so Reset clears the list before calling it again.
	/// </summary>
	public void Create() {
		transform.localPosition = Vector3.zero;

		if(this.Spawn == SpawnMode.TimeOnce || this.Spawn == SpawnMode.TimeOrder) {
			Component[] ppts = GetComponentsInChildren(typeof(Puppet));
			foreach(Component c in ppts) {
				Puppet ppt = c as Puppet;
				m_nodes.Add(new Node(ppt, ppt.transform.localPosition));
				ppt.OnSpawn = OnPuppetSpawn;
				ppt.gameObject.SetActive(false);
			}
		}else if(this.Spawn == SpawnMode.RandomOnce || this.Spawn == SpawnMode.RandomOrder || this.Spawn == SpawnMode.RandomOrderSpawn) {
			//Proc Random Attr
			GameObject pfb_bt = null;
			// A fixed list of prefabs takes priority; otherwise a weighted rate bucket is drawn
			// and DynaBatchManager supplies a batch for it.
			if(RandomBatchs.Length > 0)
				pfb_bt = RandomBatchs[Random.Range(0, RandomBatchs.Length)];
			else {
				//dynabatch
				int idx_rate = 0;
				float counter = 0.0f;
				float rbr = Random.Range (0.0f, 1.0f);
				// Cumulative weighted pick: with rates {0.5, 0.3, 0.2} and rbr 0.65, the sum first
				// exceeds 0.65 at index 1. If the rates never exceed rbr, index 0 is used.
				for(int i = 0; i < RandomDynaBatchRate.Length; i++) {
					counter += RandomDynaBatchRate[i];
					if(counter > rbr) {
						idx_rate = i;
						break;
					}
				}
				pfb_bt = DynaBatchManager.Instance.GetRandomBatch(idx_rate);
				Debug.Log("random batch: " + pfb_bt.name);
			}
			//Create Batch
			GameObject inst_bt = (GameObject)GameObject.Instantiate(pfb_bt);
			// Maps an original creature prefab name to its substitute, so every puppet sharing
			// that prefab gets the same replacement.
			Dictionary<string, Puppet.CreatureType> can_refresh_crt_map = new Dictionary<string, Puppet.CreatureType>();
			List<Puppet.CreatureType> rc = new List<Puppet.CreatureType>();
			rc.AddRange(RandomCreatures);
			//Init immortal type 1,2,3 level
			List<Puppet.CreatureType>[] ret_crts = new List<Puppet.CreatureType>[3];
			if(EnableRandomCrtSort) {
				for(int i = 0; i < ret_crts.Length; i++) {
					ret_crts[i] = new List<Puppet.CreatureType>();
				}
				//sort type by level 1 3
				foreach(Puppet.CreatureType ct in this.RandomCreatures) {
					// This unlock filter applies only to the sorted buckets, not to rc.
					if(IsLimitInUnlocked && !PlayerInfo.Instance.UnlockMonsterInfos.ContainsKey(ct.ToString()))
						continue;
					string name_ct = ct.ToString();
					// The level is read from the last two characters of the enum name, so names
					// must end in digits or int.Parse throws; a name ending in 02 goes to bucket
					// 1.
					string level_ct = name_ct.Substring(name_ct.Length - 2);
					int iLevel = int.Parse(level_ct);
					ret_crts[Mathf.Clamp(iLevel - 1, 0, 3)].Add(ct);
				}
			}
			//refresh
			float shurnk_bias = 1;
			// Scales heights so that the tallest puppet sits at ShurnkHeight; x and z are
			// unchanged.
			if(IsAutoShurnk) {
				shurnk_bias = GetShurnkBias(inst_bt);
			}
			Component[] ppts = inst_bt.GetComponentsInChildren(typeof(Puppet));
			foreach(Component c in ppts) {
				Puppet ppt = c as Puppet;
				Vector3 pos_init = ppt.transform.localPosition;
				// The local position is read before reparenting and reapplied afterward, so the
				// prefab layout is kept relative to this batch and survives the later destruction
				// of inst_bt.
				ppt.transform.parent = this.transform;
				ppt.transform.localPosition = new Vector3(pos_init.x, pos_init.y * shurnk_bias, pos_init.z);
				ppt.transform.localScale = Vector3.one;
				m_nodes.Add(new Node(ppt, ppt.transform.localPosition));
				if(this.Spawn == SpawnMode.RandomOnce) {
					ppt.PrepareTime = RandomOnceOveridePrepare;
					ppt.CreatureSpawnTime = RandomOnceOverideSpawnTime;
					ppt.SpawnFX = RandomOnceOverideSpawnFX;
					ppt.SpawnOffset = RandomOnceOverideSpawnOffset;
				}else if(this.Spawn == SpawnMode.RandomOrderSpawn) {
				}
				ppt.PrefabSpawnOnceFX = PrefabRandomOverideOnceFX;
				ppt.OnSpawn = OnPuppetSpawn;
				ppt.gameObject.SetActive(false);
				// The first puppet with a new prefab name draws a substitute type; later puppets
				// with that name reuse it. Once rc is empty, no new names are substituted.
				if(EnableRandomCreature) {
					if(!can_refresh_crt_map.ContainsKey(ppt.PrefabCreature.name)) {
						if(rc.Count > 0) {
							Puppet.CreatureType ctt = Puppet.CreatureType.None;
							if(EnableRandomCrtSort) {
								ctt = GetRandomSortCrt(ret_crts);
							}else {
								ctt = rc[Random.Range(0, rc.Count)];
							}
							// A None result, meaning all buckets were empty, leaves this prefab
							// unreplaced.
							if(ctt != Puppet.CreatureType.None)
								can_refresh_crt_map[ppt.PrefabCreature.name] = ctt;
							//del
							for(int k = 0; k < rc.Count; k++) {
								if(rc[k] == ctt) {
									rc.RemoveAt(k);
								}
							}
						}
					}
					if(can_refresh_crt_map.ContainsKey(ppt.PrefabCreature.name)) {
						ppt.RefreshCreature((GameObject)Resources.Load("Creature/" + can_refresh_crt_map[ppt.PrefabCreature.name].ToString().ToString()));
					}
				}
			}
			GameObject.DestroyObject(inst_bt);
		}
		// With the fix on, any unspent fraction carries into the next Create. Example: a source of
		// 1.5 gives 1.5 (one index); after one drop it is 0.5, and the next Create gives 2.0 (two
		// indices).
		if(EnableProbilityFix) {
			m_cur_prob_eng += SrcEnergyProbility;
		}else {
			m_cur_prob_eng = SrcEnergyProbility;
		}
		m_cur_index_eng.Clear();
		List<int> un_ass = new List<int>(m_nodes.Count);
		for(int i = 0; i < m_nodes.Count; i++) {
			un_ass.Add (i);
		}
		// Draws (int)m_cur_prob_eng distinct node indices without replacement, capped at the node
		// count.
		for(int i = 0; i < (int)m_cur_prob_eng && un_ass.Count > 0; i++) {
			int ia = Random.Range(0, un_ass.Count);
			m_cur_index_eng.Add(un_ass[ia]);
			un_ass.RemoveAt(ia);
		}
	}
	float GetShurnkBias(GameObject inst_bt) {
		Component[] ppts = inst_bt.GetComponentsInChildren(typeof(Puppet));
		float max_height = float.MinValue;
		foreach(Component c in ppts) {
			max_height = Mathf.Max(max_height, c.transform.localPosition.y);
		}
		// Example: ShurnkHeight 300 and tallest puppet at y=600 give a bias of 0.5. A batch whose
		// highest puppet sits at y=0 is left unscaled.
		if(max_height == 0.0f)
			return 1.0f;
		return this.ShurnkHeight / max_height;
	}
	/// <summary>
	/// Chooses a bucket from the curve value at the current active time, falling back to
	/// neighbouring buckets when it is empty, then returns a random type from it.
	/// </summary>
	Puppet.CreatureType GetRandomSortCrt(List<Puppet.CreatureType>[] crts) {
		float pi = RCSCurve.Evaluate(Mathf.Clamp01(m_active_counter / this.RCSCurveDuration));
		// This is a random rounding of pi - 1. Example: pi 1.3 gives index 1 with a 30% chance and
		// index 0 otherwise; pi 2.0 always gives 1.
		pi = pi - (int)pi > Random.Range(0.0f, 1.0f) ? pi : pi - 1;
		int idx = (int)Mathf.Clamp(pi, 0, 2);
		// Falls back to a neighbouring level when the chosen bucket is empty; if all three are
		// empty, None is returned.
		if(crts[idx].Count == 0) {
			if(idx == 0) {
				idx = crts[1].Count != 0 ? 1 : 2;
			}else if(idx == 1) {
				idx = crts[2].Count != 0 ? 2 : 0;
			}else if(idx == 2){
				idx = crts[1].Count != 0 ? 1 : 0;
			}
		}
		if(crts[idx].Count == 0)
			return Puppet.CreatureType.None;
		return crts[idx][Random.Range(0, crts[idx].Count)];
	}
	/// <summary>
	/// Compares two types by their two-digit level suffix in ascending order; levels 03 and 01
	/// return 2.
	/// </summary>
	static int SortCrtByLevel(Puppet.CreatureType ct0, Puppet.CreatureType ct1) {
		string name_ct0 = ct0.ToString();
		string name_ct1 = ct1.ToString();
		string level_ct0 = name_ct0.Substring(name_ct0.Length - 2);
		string level_ct1 = name_ct1.Substring(name_ct1.Length - 2);
		int iLevel0 = int.Parse(level_ct0);
		int iLevel1 = int.Parse(level_ct1);
		return iLevel0 - iLevel1;
	}
	/// <summary>
	/// Restarts the wave for a repeat. Time-mode puppets are reset, moved back to their start
	/// positions and reactivated; Random-mode puppets are destroyed, because Create builds a fresh
	/// random batch.
	/// </summary>
	void Reset () {
		m_start_wait_counter = 0.0f;
		transform.localPosition = Vector3.zero;
		if(this.Spawn == SpawnMode.TimeOnce || this.Spawn == SpawnMode.TimeOrder) {
			foreach(Node nd in m_nodes) {
				nd.PPT.Reset();
				nd.PPT.transform.localPosition = nd.InitPos;
				nd.PPT.gameObject.SetActive(true);
			}
		}else {
			foreach(Node nd in m_nodes) {
				GameObject.DestroyObject(nd.PPT.gameObject);
			}
		}
		m_nodes.Clear();
		//recreate
		this.Create();
	}
	// Update is called once per frame
	void Update () {
		foreach(Puppet ppt in m_loot_nodes) {
			ppt.UpdatePuppet();
		}
		if(Pause)
			return;
		// Active time keeps counting during the start delay and feeds GetRandomSortCrt.
		m_active_counter += Time.deltaTime ;
		// Reset zeroes this counter, so every repeat waits DelayTime again.
		if(m_start_wait_counter < DelayTime) {
			m_start_wait_counter += Time.deltaTime;
			return;
		}
		// After the accel delay, extra speed grows by AdvanceSpeedAccel per second. Reset does not
		// clear it, so repeats keep the higher speed.
		if(AdvanceSpeedAccel != 0.0f) {
			m_counter_adv_acc_delay += Time.deltaTime;
			if(m_counter_adv_acc_delay > AdvanceSpeedAccelDelay) {
				m_counter_adv_acc += Time.deltaTime * AdvanceSpeedAccel;
			}
			AttribModAdvanceSpeed.SetAdd("Batch", m_counter_adv_acc);
		}
		foreach(Node nd in m_nodes) {
			nd.PPT.UpdatePuppet();
		}
		switch(this.Spawn) {
		case SpawnMode.RandomOnce:
		case SpawnMode.TimeOnce:
			for(int i = 0; i < m_nodes.Count; i++) {
				if(m_nodes[i].PPT.CurState != Puppet.State.Frozen)
					continue;
				m_nodes[i].PPT.Spawn();
			}
			break;
		case SpawnMode.RandomOrderSpawn:
		case SpawnMode.RandomOrder:
		case SpawnMode.TimeOrder:
			foreach(Node nd in m_nodes) {
				// The speed is AdvanceSpeed passed through the modifiers and capped at
				// AdvanceSpeedMax.
				nd.PPT.transform.localPosition += 
					Vector3.down * Time.deltaTime * Mathf.Min(AdvanceSpeedMax, AttribModAdvanceSpeed.CalcResult(AdvanceSpeed));
			}
			//spawn
			for(int j = 0; j < m_nodes.Count; j++) {
				Puppet ppt = m_nodes[j].PPT;
				if(ppt.CurState != Puppet.State.Frozen)
					continue;
				// A puppet's authored height sets its delay: at an effective speed of 30, a puppet
				// at y 300 spawns after about ten seconds.
				if(ppt.transform.localPosition.y < 0.0f) {
					if(this.Spawn == SpawnMode.RandomOrderSpawn) {
						ppt.PrepareTime = RandomOnceOveridePrepare;
						ppt.CreatureSpawnTime = RandomOnceOverideSpawnTime;
						ppt.SpawnFX = RandomOnceOverideSpawnFX;
						ppt.SpawnOffset = RandomOnceOverideSpawnOffset;
					}
					ppt.Spawn();
				}
			}
			break;
		}
		// An empty node list counts as fully spawned.
		if(GetSpawnedCount() == m_nodes.Count) {
			if(CurRepeat < RepeatCount) {
                m_repeat_counter += Time.deltaTime;
                if (m_repeat_counter > RepeatWaitTime || 
                    (IsAutoRepeat && GetSpawnedCount() == m_nodes.Count && Field.Instance.IsAllEnemyDown())) {
                    // The counter is preset to min(RepeatMaxAccel, CurRepeat*RepeatAccel) to
                    // shorten later waits. With RepeatAccel 1 and RepeatWaitTime 6, the second
                    // wait lasts about 5 seconds.
                    m_repeat_counter = Mathf.Min(RepeatMaxAccel, m_cur_repeat * RepeatAccel);
                    CurRepeat++;
					Reset ();
				}
			}else {
				// Pausing stops later frames from reaching this point again unless Pause is
				// cleared.
				Pause = true;
				if(OnBatchOver != null) {
					OnBatchOver(this);
				}
			}
		}
		// This growth feeds either the next Create or the per-spawn roll used when the fix is off.
		m_cur_prob_eng += Time.deltaTime * SrcEnergyProbilityAccel;
	}
	public bool IsBatchOver {
		get {
			// True only on the last play with every node spawned; DisableRepeatTable can force
			// this by raising CurRepeat.
			return GetSpawnedCount() == m_nodes.Count && CurRepeat == RepeatCount;
		}
	}
	public bool Pause {
		get {
			return m_pause;
		}
		set {
			m_pause = value;
		}
	}
	/// <summary>
	/// The gold man spawns immediately and routes its creature through OnPuppetSpawn; m_loot_nodes
	/// keeps it ticking.
	/// </summary>
	public void CreateGoldMan(int idx) {
		GameObject go = Common.CreateObject((GameObject)Resources.Load("Field/Loot/PuppetGoldMan" + idx.ToString()), this.gameObject);
		Puppet ppt = go.GetComponent<Puppet>();
		ppt.OnSpawn = OnPuppetSpawn;
		ppt.Spawn();
		ppt.gameObject.SetActive(false);
		m_loot_nodes.Add(ppt);
	}
	/// <summary>
	/// Creates a box creature under the camera handle directly, with no puppet or loot handling.
	/// </summary>
	public void CreateBox(int idx) {
		GameObject go = Common.CreateObject((GameObject)Resources.Load("Creature/Box" + idx.ToString()), CameraHandle.Instance.gameObject);
		Creature crt = go.GetComponent<Creature>();
		crt.Create();
	}
	void OnPuppetSpawn(Puppet ppt) {
		Vector3 boss_pos_local = ppt.SpawnPosition;
		GameObject go = (GameObject)GameObject.Instantiate(ppt.PrefabCreature);
		// Layer 9 objects go under GhostLayer; the local position is set after parenting, so it is
		// relative to the chosen parent.
		if(go.layer == 9) {
			go.transform.parent = GhostLayer.Instance.transform;
		}else
			go.transform.parent = CameraHandle.Instance.transform;
		go.transform.localPosition = boss_pos_local;
		go.transform.localScale = Vector3.one;
		Creature crt = go.GetComponent<Creature>();
		crt.SpawnTime = ppt.CreatureSpawnTime;
		// IndexInSpawn is the node index matched against m_cur_index_eng; gold men, which are not
		// in m_nodes, do not get it set here.
		for(int i = 0; i < m_nodes.Count; i++) {
			if(m_nodes[i].PPT == ppt) {
				crt.IndexInSpawn = i;
			}
		}
		//Override HP
		if(ppt.OverrideHP > 0) {
			crt.HP = ppt.OverrideHP;
		}
		// Creatures listed in MonsterDB get a Monster component created by name; all others use
		// Creature.Create.
		if(null != MonsterDB.Instance.FindMonster(ppt.PrefabCreature.name)) {
			Monster ctt_m = go.AddComponent<Monster>();
			ctt_m.Create(ppt.PrefabCreature.name);
		}
		else
			crt.Create();
		//skill init wait time
		if(ppt.OverrideSkillIndex >= 0 && crt.Skills.Count > ppt.OverrideSkillIndex) {
			crt.Skills[ppt.OverrideSkillIndex].CurCooldownTimer = ppt.OverrideSkillInitCooldown;
		}
		// With no prepare time, the body fades in over 0.6 seconds.
		if(ppt.PrepareTime == 0.0f) {
			//Init alpha
			TweenAlpha ta = crt.HandleBody.AddComponent<TweenAlpha>();
			ta.duration = 0.6f;
			ta.from = 0.0f;
			ta.to = 1.0f;
		}
		if(ppt.LootCount > 0) {
			LooterSign ls = crt.gameObject.AddComponent<LooterSign>();
			ls.Loot = ppt.Loot;
			ls.LootProblility = 1.0f;
			ls.LootCount = ppt.LootCount;
		}
		//Blood Loot
		if(SpawnPoint.Instance.BloodLootCounter > SpawnPoint.Instance.BloodLootBias) {
			LooterSign ls = crt.gameObject.AddComponent<LooterSign>();
			ls.Loot = LooterSign.LootType.Blood;
			ls.LootProblility = 1.0f;
			ls.LootCount = 1;
			SpawnPoint.Instance.BloodLootCounter = Random.Range(0.0f, SpawnPoint.Instance.BloodLootBias * 0.4f);
		}
		//Energy Drop(if root)
		if(!EnableProbilityFix) {
			// Unfixed mode rolls the budget divided by the node count for each creature, so 1.0
			// over 10 nodes is a 10% chance, and resets the budget after a drop.
			if(m_cur_prob_eng / m_nodes.Count > Random.Range(0.0f, 1.0f)) {
				LooterSign ls = crt.gameObject.AddComponent<LooterSign>();
				ls.Loot = this.Loot;
				ls.LootProblility = 1.0f;
				ls.LootCount = 1;
				m_eng_counter ++;
				m_cur_prob_eng = SrcEnergyProbility;
			}
		}else {
			// Fixed mode drops only on pre-picked indices and spends one unit per drop.
			if(this.m_cur_index_eng.Contains(crt.IndexInSpawn)) {
				LooterSign ls = crt.gameObject.AddComponent<LooterSign>();
				ls.Loot = this.Loot;
				ls.LootProblility = 1.0f;
				ls.LootCount = 1;
				m_eng_counter ++;
				m_cur_prob_eng -= 1;
			}
		}

		if(OnCreatureSpawn != null) {
			OnCreatureSpawn(go.GetComponent<Creature>());
		}
	}
	public int GetSpawnedCount() {
		int sp = 0;
		foreach(Node nd in m_nodes) {
			if(nd.PPT.CurState == Puppet.State.Spawned)
				sp ++;
		}
		return sp;
	}
}
