/*
 * Runs two one-shot tutorials, each finished for good by its own PlayerPrefs flag. When a morale
 * loot item is created, Update waits at least one second for it to come within the vertical range,
 * then highlights it and holds a pause count until the item flies. On the second spawn batch of
 * level "03" under "THD", Update waits 2.5 seconds; if morale is at least 50, it fills morale,
 * highlights the crit skill button and holds a pause count until the skill fires.
 */
using UnityEngine;

public class Tutorial_PickMorale : TutorialBase
{
	private bool m_is_trigger;
	private float m_counter;
	private LootItem m_loot_morale;
	private float m_counter_trigger;
	
	// Use this for initialization
	void Start ()
	{
		// The handlers are subscribed while either flag is unset; the object is switched off only
		// when both flags are set.
		if(PlayerPrefs.GetInt("Tutorial_PickMorale", 0) == 0 || PlayerPrefs.GetInt("Tutorial_RushCrit", 0) == 0)
		{
			Vehicle.OnStaticActCritSkill += OnActCritSkill;
			SpawnPoint.OnStaticBatchStart += OnBatchStart;
			LootItem.OnStaticCreate += OnLootCreate;			
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}
	
	void OnDestroy()
	{
		LootItem.OnStaticCreate -= OnLootCreate;
		SpawnPoint.OnStaticBatchStart -= OnBatchStart;
		Vehicle.OnStaticActCritSkill -= OnActCritSkill;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(m_loot_morale != null)
		{
			m_counter += Time.deltaTime;
			Vector3 pos = m_loot_morale.transform.localPosition + CameraAnchor.Instance.transform.localPosition;
			// The item's local position plus the camera anchor's offset must give a y between 0
			// and 300 before the hint appears.
			if(m_counter >= 1.0f && pos.y > 0.0f && pos.y < 300.0f && !m_loot_morale.IsFly)
			{
				m_loot_morale.OnFly += OnFly;
				Common.Instance.PauseCounter++;
				Common.Instance.EnableMask(pos, new Vector2(120, 120), Color.black, 0.5f, true, Localization.instance.Get("Loot_Desc_" + m_loot_morale.Loot.ToString()));
				m_loot_morale = null;
			}
		}
		
		if(m_is_trigger)
		{
			m_counter_trigger += Time.deltaTime;
		}
		
		if(m_is_trigger && m_counter_trigger > 2.5f)
		{
			// Setting the counter to float.MinValue means added frame times can never bring it
			// back above 2.5, so this branch runs once.
			m_counter_trigger = float.MinValue;
			if(Vehicle.Instance.Morale >= 50.0f)
			{	
				Vehicle.Instance.Morale = 100.0f;
				Common.Instance.PauseCounter++;
				Common.Instance.EnableMask(Vehicle.Instance.UIBtnMsgActCritSkill.gameObject.GetComponent<UIButton>(), Color.black, 0.5f, Localization.instance.Get ("Tutorial_RushCrit"));
				Vehicle.Instance.DisableCritSkill = false;
				SpawnPoint.OnStaticBatchStart -= OnBatchStart;
				
				PlayerPrefs.SetInt("Tutorial_RushCrit", 1);
			}
		}
	}
	
	void OnFly(LootItem li)
	{
		li.OnFly -= OnFly;
		Common.Instance.PauseCounter--;
		Common.Instance.DisableMask();
		PlayerPrefs.SetInt("Tutorial_PickMorale", 1);
	}
	
	void OnLootCreate(LootItem li)
	{
		if(li.Loot == LooterSign.LootType.Morale && PlayerPrefs.GetInt("Tutorial_PickMorale", 0) == 0)
		{
			m_loot_morale = li;
			m_counter = 0.0f;
		}
	}
	
	void OnBatchStart(SpawnBatch sb)
	{
		if(PlayerPrefs.GetInt("Tutorial_RushCrit", 0) == 0 && PlayerInfo.Instance.CurLevel.Parent.Key == "THD" && PlayerInfo.Instance.CurLevel.Key == "03" && sb == SpawnPoint.Instance.Batches[1])
		{
			m_is_trigger = true;
		}
	}
	
	void OnActCritSkill(Vehicle vehicle)
	{
		if(m_is_trigger && Common.Instance.PauseCounter > 0)
		{
			Common.Instance.PauseCounter--;
			m_is_trigger = false;
			// The object is switched off here only if the morale tutorial is also done; otherwise
			// it stays on to handle morale loot.
			if(PlayerPrefs.GetInt("Tutorial_PickMorale", 0) != 0)
				this.gameObject.SetActive(false);
			Vehicle.OnStaticActCritSkill -= OnActCritSkill;
		}
	}
}
