/*
 * Runs a level's sequence of spawn batches. Create builds the proxy children, then sorts the child
 * batches by local y, creates each one and leaves it inactive. Update starts batches in order
 * through NextBatch when the previous batch's wait expires, or when it is over and all enemies are
 * dead. The class also relays batch events to instance and static delegates, holds the blood-loot
 * counter that SpawnBatch reads, and pushes pause and speed bias to every batch.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnPoint : MonoBehaviour {
	public delegate void DgtBatchStart(SpawnBatch sb);
	public DgtBatchStart OnBatchStart;
	public static DgtBatchStart OnStaticBatchStart;
	public delegate void DgtBatchOver(SpawnBatch sb);
	public DgtBatchOver OnBatchOver;
	public static DgtBatchOver OnStaticBatchOver;
	public delegate void DgtAllOver();
	public DgtAllOver OnAllOver;
	public static DgtAllOver OnStaticAllOver;
	public delegate void DgtCreatureSpawn(Creature crt);
	public DgtCreatureSpawn OnCreatureSpawn;
	public static DgtCreatureSpawn OnStaticCreatureSpawn;
	public static SpawnPoint Instance = null;

	private List<SpawnBatch> m_batches = new List<SpawnBatch>();
	/// <summary>
	/// Number of batches started so far; CurBatch is the batch at index m_index_batch - 1 and is
	/// null before the first start.
	/// </summary>
	private int m_index_batch;
	private float m_counter_batch;
	private float m_wait_time_batch;//in seconds
	//AdvanceSpeed
	private float m_adv_speed_bias = 1.0f;
	//BloodLoot
	private float m_blool_loot_bias = 100.0f;
	private float m_blood_loot_counter;
	//data print
	public int CreatureCount;
	public int CreatureAvgCount;
	public int CrtAngrierCount;
	private List<AreaProxy> m_area_proxy = new List<AreaProxy>();
    private List<BlockerProxy> m_blocker_proxy = new List<BlockerProxy>();
	private List<SpawnDoorProxy> m_spawn_door_proxy = new List<SpawnDoorProxy>();
	private List<MotionCrtProxy> m_motion_crt_proxy = new List<MotionCrtProxy>();
	public int IndexBatch { get { return m_index_batch; } }
	public List<SpawnBatch> Batches {
		get { return m_batches; }
	}
	public SpawnBatch CurBatch {
		get {
			if(m_index_batch == 0 || m_index_batch > m_batches.Count)
				return null;
			return m_batches[m_index_batch - 1];
		}
	}
	private float m_counter_sparator;
	private int m_index_batch_loot;
	//GoldBox 
	private int m_index_box = -1;
	private float m_counter_box;
	public float AdvanceSpeedBias {
		get { return m_adv_speed_bias; }
		// Applies the bias to every batch's advance-speed modifier under the SpawnPoint key.
		set {
			m_adv_speed_bias = value;
			foreach(SpawnBatch sb in Batches) {
				sb.AttribModAdvanceSpeed.SetAdd("SpawnPoint", value);
			}
		}
	}
	public float BloodLootCounter { get { return m_blood_loot_counter; }
		set { m_blood_loot_counter = value; }}
	public float BloodLootBias {
		get { return m_blool_loot_bias; }
	}

	void Awake() {
		Instance = this;
	}
	void OnDestroy() {
		Instance = null;
	}

	void Start () {
		//blood loot gap init
		m_blool_loot_bias = 80.0f;
		switch(PlayerInfo.Instance.CurLevel.Mode) {
		case WorldDB.LevelMode.Normal:{m_blool_loot_bias = 120.0f;}break;
		case WorldDB.LevelMode.Insist:{m_blool_loot_bias = 75.0f;}break;
		case WorldDB.LevelMode.Smash:{m_blool_loot_bias = 90.0f;}break;
		case WorldDB.LevelMode.Rush:{m_blool_loot_bias = 40.0f;}break;
		case WorldDB.LevelMode.Boss:{m_blool_loot_bias = 60.0f;}break;
		}
		m_blood_loot_counter = Random.Range(0.0f, BloodLootBias * 0.8f);
	}
	public void Create () {
		foreach(BlockerProxy bp in GetComponentsInChildren(typeof(BlockerProxy))) {
			bp.Create();
			// Each proxy builds its real object and is then deactivated.
			bp.gameObject.SetActive(false);
            m_blocker_proxy.Add(bp);
		}
		foreach(AreaProxy ap in GetComponentsInChildren(typeof(AreaProxy))) {
			ap.Create();
			ap.gameObject.SetActive(false);
			m_area_proxy.Add(ap);
		}
		foreach(SpawnDoorProxy ap in GetComponentsInChildren(typeof(SpawnDoorProxy))) {
			ap.Create();
			ap.gameObject.SetActive(false);
			m_spawn_door_proxy.Add(ap);
		}
		foreach(MotionCrtProxy mcp in GetComponentsInChildren(typeof(MotionCrtProxy))) {
			mcp.Create();
			mcp.gameObject.SetActive(false);
			m_motion_crt_proxy.Add(mcp);
		}
		//Nest stuff
		foreach(SpawnBatch sb in GetComponentsInChildren(typeof(SpawnBatch))) {
			int insert_index = 0;
			// Insertion by local y: a batch goes before the first batch at the same or greater
			// height, so the lowest batch plays first and, among equal heights, the batch found
			// later comes first.
			for(insert_index = 0; insert_index < m_batches.Count; insert_index++) {
				if(sb.transform.localPosition.y <= m_batches[insert_index].transform.localPosition.y) {
					break;
				}
			}
			m_batches.Insert(insert_index, sb);
		}
		foreach(SpawnBatch sb in m_batches) {
			sb.Create();
			sb.OnCreatureSpawn += OnBatchCreatureSpawn;
			sb.gameObject.SetActive(false);
		}
	}
	
	void Update () {
		if(Pause)
			return;
		//sparator
		m_counter_sparator += Time.deltaTime;
		//Gold box
		if(m_index_box != -1) {
			m_counter_box -= Time.deltaTime;
			if(m_counter_box <= 0.0f && !IsAllOver()) {
				m_batches[m_index_batch_loot].CreateGoldMan(m_index_box);
				m_index_box = -1;
			}
		}
		//当前波次结束
		if(!IsAllOver()) {
			m_counter_batch += Time.deltaTime;
            // The next batch starts when the wait expires, or early once the current batch is over
            // and the field reports all enemies dead.
            if(m_counter_batch >= m_wait_time_batch || 
                (null != CurBatch && CurBatch.IsBatchOver && Field.Instance.IsAllEnemyDead())) {
				//多余时间转存
				float last_time = 0.0f;
				NextBatch(out last_time);
			}
		}
		//inc blood
		if(null != Vehicle.Instance) {
			// The blood-loot counter grows only while the vehicle's current HP is above its
			// RemainHP.
			if(Vehicle.Instance.Crt.CurHP > Vehicle.Instance.Crt.RemainHP ) {
				BloodLootCounter += Time.deltaTime;
			}
		}
	}
	public bool IsAllOver() {
		// True once every batch has been started and the last one is over.
		return m_index_batch >= m_batches.Count && m_batches[m_batches.Count - 1].IsBatchOver;
	}
	public bool NextBatch(out float saved_time) {
        saved_time = 0.0f;
		if(m_index_batch >= m_batches.Count) {
			return false;
		}
		//time
		m_counter_batch = 0.0f;
		if(m_index_batch != 0) {
			// The leftover wait of the previous batch: a wait of 30 with 22 seconds elapsed gives
			// 8, and the result never goes below 0.
			saved_time = Mathf.Max(0.0f, m_batches[m_index_batch - 1].NextBatchWaitTime - m_counter_sparator);
		}
		foreach(int idx in m_batches[m_index_batch].DisableRepeatTable) {
			m_batches[idx].CurRepeat = m_batches[idx].RepeatCount;
		}
		m_counter_sparator = 0.0f;
		m_batches[m_index_batch].gameObject.SetActive(true);
		// Batch-over listeners are attached only when the batch starts.
		m_batches[m_index_batch].OnBatchOver += OnBatchOverCB;
		if(OnBatchStart != null) {
			OnBatchStart(m_batches[m_index_batch]);
		}
		if(OnStaticBatchStart != null) {
			OnStaticBatchStart(m_batches[m_index_batch]);
		}
		m_wait_time_batch = m_batches[m_index_batch].NextBatchWaitTime;
		//energy
		m_index_batch ++;
		m_index_batch_loot = m_index_batch;
		return true;
	}

	private bool m_pause;
	public bool Pause {
		get { return m_pause; }
		set {
			m_pause = value;
			// Pausing reaches every batch and stops their timers as well.
			foreach(SpawnBatch sb in m_batches) {
				sb.Pause = value;
			}
		}
	}
	void OnBatchOverCB(SpawnBatch sb) {
		if(OnBatchOver != null) {
			OnBatchOver(sb);
		}
	}
	void OnBatchCreatureSpawn(Creature crt) {
		if(OnCreatureSpawn != null) {
			OnCreatureSpawn(crt);
		}
		if(OnStaticCreatureSpawn != null) {
			OnStaticCreatureSpawn(crt);
		}
	}
}
