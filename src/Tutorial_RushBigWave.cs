/*
 * Shows a one-shot hint on level "07" under "THD". The first batch that starts in RandomOnce mode
 * arms a three-second timer. When the timer ends with morale above 50, morale is filled, the crit
 * skill button is highlighted and a pause count is held until the skill fires. With morale at 50
 * or less, the tutorial is switched off and marked done without showing anything.
 */
using UnityEngine;

public class Tutorial_RushBigWave : TutorialBase
{
	private bool m_is_trigger;
	private float m_counter_trigger;
	
	// Use this for initialization
	void Start ()
	{
		if(PlayerPrefs.GetInt("Tutorial_RushBigWave", 0) == 0)
		{
			SpawnPoint.OnStaticBatchStart += OnBatchStart;
			Vehicle.OnStaticActCritSkill += OnActCritSkill;
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}
	
	void OnDestroy()
	{
		SpawnPoint.OnStaticBatchStart -= OnBatchStart;
		Vehicle.OnStaticActCritSkill -= OnActCritSkill;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(m_is_trigger)
		{
			m_counter_trigger += Time.deltaTime;
			if(m_counter_trigger >= 3.0f)
			{
				// float.MinValue keeps the counter from ever reaching 3 again, so the morale check
				// runs once.
				m_counter_trigger = float.MinValue;
				if(Vehicle.Instance.Morale > 50.0f)
				{
					Vehicle.Instance.Morale = 100.0f;
					Common.Instance.PauseCounter++;
					Common.Instance.EnableMask(Vehicle.Instance.UIBtnMsgActCritSkill.gameObject.GetComponent<UIButton>(), Color.black, 0.5f, Localization.instance.Get ("Tutorial_RushBigWave"));
				}
				else
				{
					this.gameObject.SetActive(false);
					
					PlayerPrefs.SetInt("Tutorial_RushBigWave", 1);
				}
			}
		}
	}
	
	void OnBatchStart(SpawnBatch sb)
	{
		m_is_trigger = false;
		
		if(PlayerInfo.Instance.CurLevel.Parent.Key == "THD" && PlayerInfo.Instance.CurLevel.Key == "07" && sb.Spawn == SpawnBatch.SpawnMode.RandomOnce)
		{
			m_is_trigger = true;
			SpawnPoint.OnStaticBatchStart -= OnBatchStart;
		}
	}
	
	void OnActCritSkill(Vehicle vehicle)
	{
		if(m_is_trigger && Common.Instance.PauseCounter > 0)
		{
			Common.Instance.PauseCounter--;
			m_is_trigger = false;
			this.gameObject.SetActive(false);
			Vehicle.OnStaticActCritSkill -= OnActCritSkill;
			
			PlayerPrefs.SetInt("Tutorial_RushBigWave", 1);
		}
	}
}
