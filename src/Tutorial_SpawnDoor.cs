/*
 * Walks the player through attacking spawn doors the first time a Smash-mode level enters the
 * Fighting state. The flag is set at once, a pause count is taken, and a full mask appears with
 * the first message. Clicking the mask swaps it for a cutout that frames every object tagged
 * SpawnDoor, along with the second message. Selecting a spawn door with the main gun then removes
 * the mask and message and releases the pause count.
 */
using UnityEngine;

public class Tutorial_SpawnDoor : TutorialBase
{
	private UI_MsgBox m_obj_msg_box_1;
	private UI_MsgBox m_obj_msg_box_2;
	
	// Use this for initialization
	void Start ()
	{
		if(PlayerPrefs.GetInt("Tutorial_SpawnDoor", 0) == 0)
		{
			FightGenerator.OnStaticStateChange += OnStateChange;
		}
		else
		{
			this.gameObject.SetActive(false);
		}
	}
	
	void OnDestroy()
	{
		FightGenerator.OnStaticStateChange -= OnStateChange;
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
	
	void OnStateChange(FightGenerator.State state)
	{
		if(PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Smash && state == FightGenerator.State.Fighting)
		{
			FightGenerator.OnStaticStateChange -= OnStateChange;
			PlayerPrefs.SetInt("Tutorial_SpawnDoor", 1);
			
			Common.Instance.PauseCounter++;
			Common.Instance.EnableMask();
			m_obj_msg_box_1 = Common.Instance.MsgBox(Localization.instance.Get("Tutorial_SpawnDoor_1"), float.MaxValue);
			MaskUI.OnStaticClick += OnClickMask;
		}
	}
	
	void OnClickMask()
	{
		if(m_obj_msg_box_1)
		{
			m_obj_msg_box_1.GetComponent<UI_MsgBox>().Leave();
			m_obj_msg_box_1 = null;
			MaskUI.OnStaticClick -= OnClickMask;
			GameObject[] list = GameObject.FindGameObjectsWithTag("SpawnDoor");
			Vector2 v_min = new Vector2(float.MaxValue, float.MaxValue);
			Vector2 v_max = new Vector2(float.MinValue, float.MinValue);
			foreach(GameObject obj in list)
			{
				v_min = Vector2.Min(obj.transform.localPosition, v_min);
				v_max = Vector2.Max(obj.transform.localPosition, v_max);
			}
			// The box bounds all door positions and is padded by 100 on each side; doors at (0,0)
			// and (400,200) give a 600 by 400 box centred at (200,100).
			v_min -= new Vector2(100, 100);
			v_max += new Vector2(100, 100);
			Vector2 v_center = v_min + (v_max - v_min) * 0.5f;
			Common.Instance.DisableMask();
			Common.Instance.EnableMask(new Vector3(v_center.x, v_center.y, 0), v_max - v_min, Color.black, 0, true);
			m_obj_msg_box_2 = Common.Instance.MsgBox(Localization.instance.Get("Tutorial_SpawnDoor_2"), float.MaxValue);
			Vehicle.Instance.GunMain.OnTargetSelected += OnMainGunSelected;
		}
	}
	
	void OnMainGunSelected(Gun.SightMode mode, Creature crt)
	{
		if(m_obj_msg_box_2 != null && crt != null && crt.tag == "SpawnDoor")
		{
			Common.Instance.DisableMask();
			Vehicle.Instance.GunMain.OnTargetSelected -= OnMainGunSelected;
			m_obj_msg_box_2.GetComponent<UI_MsgBox>().Leave();
			m_obj_msg_box_2 = null;
			
			Common.Instance.PauseCounter--;
		}
	}
}
