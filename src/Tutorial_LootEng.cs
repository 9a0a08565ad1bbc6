/*
 * Explains loot during fights outside Rush mode. A landed Energy, Accel or Blood item whose
 * Tutorial_Loot_ flag is 0 gets a masked description and a pause that lasts until it flies off.
 * Landed items are also tracked so Update can warn about an Accel or Blood item that is about to
 * expire. It stays active until all three flags are set and THD Boss has a clear mask.
 */
using UnityEngine;

public class Tutorial_LootEng : TutorialBase
{
	LootItem m_cur_loot = null;

	// Use this for initialization
	void Start () {
		if(PlayerPrefs.GetInt("Tutorial_Loot_Energy",0)==0 || 
			PlayerPrefs.GetInt("Tutorial_Loot_Accel",0)==0 || 
			PlayerPrefs.GetInt("Tutorial_Loot_Blood",0)==0 ||
			PlayerInfo.Instance.GetLevelClearMask("THD","Boss")==0) {
			LootItem.OnStaticJumpOver+=new LootItem.DgtJumpOver(OnLootCreate);
		}else {
			this.gameObject.SetActive(false);
		}
	}
	
	void OnDestroy() {
		LootItem.OnStaticJumpOver-=new LootItem.DgtJumpOver(OnLootCreate);
	}
	
	// Update is called once per frame
	void Update () {
		// Warns once under a second of life is left; for example, LifeTime 8 with counter 7.2
		// leaves 0.8. m_cur_loot is cleared either way, so each tracked item is checked once.
		if(m_cur_loot!=null && !m_cur_loot.IsFly && m_cur_loot.LifeTime-m_cur_loot.LifeTimeCounter<1.0f && Common.Instance.PauseCounter==0 && FightGenerator.Instance.CurState==FightGenerator.State.Fighting) {
			if(m_cur_loot.Loot==LooterSign.LootType.Accel || m_cur_loot.Loot==LooterSign.LootType.Blood) {
				m_cur_loot.OnFly+=new LootItem.DgtFly(OnFly);
				Common.Instance.PauseCounter++;
				Common.Instance.EnableMask(m_cur_loot.transform.localPosition,new Vector2(120,120),Color.black,0.5f,true,Localization.instance.Get("Tutorial_Alarm_"+m_cur_loot.Loot.ToString()));
			}
			m_cur_loot=null;
		}
	}

	void OnFly(LootItem li) {
		m_cur_loot=null;

		li.OnFly-=new LootItem.DgtFly(OnFly);
		Common.Instance.PauseCounter--;
		Common.Instance.DisableMask();
	}

	void OnLootCreate(LootItem li) {
		if(PlayerInfo.Instance.CurLevel.Mode==WorldDB.LevelMode.Rush) return;

		if((li.Loot==LooterSign.LootType.Energy && PlayerPrefs.GetInt("Tutorial_Loot_Energy",0)==0) ||
			(li.Loot==LooterSign.LootType.Accel && PlayerPrefs.GetInt("Tutorial_Loot_Accel",0)==0) ||
			(li.Loot==LooterSign.LootType.Blood && PlayerPrefs.GetInt("Tutorial_Loot_Blood",0)==0)) {
			li.OnFly+=new LootItem.DgtFly(OnFly);
			Common.Instance.PauseCounter++;
			Common.Instance.EnableMask(li.transform.localPosition,new Vector2(120,120),Color.black,0.5f,true,Localization.instance.Get("Loot_Desc_"+li.Loot.ToString()));
			PlayerPrefs.SetInt("Tutorial_Loot_"+li.Loot.ToString(),1);
		}

		int alarm_count=PlayerPrefs.GetInt("TutorialAlarmCount",0);
		// Only Accel items raise TutorialAlarmCount, so tracking stops after five Accel items.
		if(alarm_count<5) {
			if(li.Loot==LooterSign.LootType.Accel) PlayerPrefs.SetInt("TutorialAlarmCount",alarm_count+1);

			m_cur_loot=li;
		}
	}
}
