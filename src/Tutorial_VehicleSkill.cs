/*
 * Teaches the vehicle power skill once, on the first batch of level "07" under "THD". That batch's
 * nodes get a spawn offset of 300, and the batch is kept. Update waits until the batch is over and
 * the skill can be activated, then shows a message, takes a pause count and highlights the skill
 * button. The next skill cast removes the message and releases the pause count.
 */
using UnityEngine;

public class Tutorial_VehicleSkill : TutorialBase
{
	private bool m_is_trigger;
	private bool m_is_trigger_skill;
	private UI_MsgBox m_obj_msg_box;
	private SpawnBatch m_sb;
	
	// Use this for initialization
	void Start ()
	{
		if(PlayerPrefs.GetInt("Tutorial_VehicleSkill", 0) == 0)
		{
			SpawnPoint.OnStaticBatchStart += OnBatchStart;
			VehiclePowerSkill.OnStaticCast += OnSkillCast;
		}
	}
	
	void OnDestroy()
	{
		SpawnPoint.OnStaticBatchStart -= OnBatchStart;
		VehiclePowerSkill.OnStaticCast -= OnSkillCast;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(m_is_trigger && Vehicle.Instance.PowerSkill.CanSkilActive() && m_sb.IsBatchOver)
		{
			m_is_trigger = false;
			m_is_trigger_skill = true;
			m_obj_msg_box = Common.Instance.MsgBox(Localization.instance.Get("Tutorial_VehicelSkill"), float.MaxValue);
			Common.Instance.PauseCounter++;
			Common.Instance.EnableMask(Vehicle.Instance.PowerSkill.GetComponentInChildren<UIButton>(), Color.black, 0.5f);
		}
	}
	
	void OnBatchStart(SpawnBatch sb)
	{
		if(PlayerInfo.Instance.CurLevel.Parent.Key == "THD" && PlayerInfo.Instance.CurLevel.Key == "07" && SpawnPoint.Instance.Batches.IndexOf(sb) == 0 && PlayerPrefs.GetInt("Tutorial_VehicleSkill", 0) == 0)
		{
			foreach(SpawnBatch.Node node in sb.Nodes)
			{
				node.PPT.SpawnOffset = 300.0f;
			}
			
			m_sb = sb;
			m_is_trigger = true;
			
			// The flag is saved as soon as the batch arms the hint, before the hint is actually
			// shown.
			PlayerPrefs.SetInt("Tutorial_VehicleSkill", 1);
		}
	}
	
	void OnSkillCast(VehiclePowerSkill sk)
	{
		if(m_is_trigger_skill)
		{
			m_is_trigger_skill = false;
			if(m_obj_msg_box != null)
			{
				m_obj_msg_box.GetComponent<UI_MsgBox>().Leave();
			}
			Common.Instance.PauseCounter--;
		}
	}
}
