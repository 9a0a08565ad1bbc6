/*
 * Shows a monster info clue whenever a monster creature is selected, and selects each newly
 * spawned monster that is not yet unlocked before unlocking it. m_new_monsters holds keys whose
 * clue is marked new. It is emptied when a field is entered or left, and a key is removed once its
 * monster clue info is shown.
 */
using UnityEngine;

public class Tutorial_MonsterUnlock : TutorialBase
{
	public GameObject PrefabDialog;

	UI_Clue m_last_sel_clue = null;
	System.Collections.Generic.HashSet<string> m_new_monsters = new System.Collections.Generic.HashSet<string>();


	// Use this for initialization
	void Start () {
		SpawnPoint.OnStaticCreatureSpawn+=new SpawnPoint.DgtCreatureSpawn(OnCreatureSpawn);
		Creature.OnStaticBeSelect+=new Creature.DgtBeSelect(OnCreatureBeSel);
		Field.OnStaticEnterField+=new Field.DgtEnterField(OnFieldEnter);
		Field.OnStaticLeaveField+=new Field.DgtLeaveField(OnFieldLeave);
		UI_Clue.OnStaticInfoShow+=new UI_Clue.DgtInfoShow(OnClueShow);
	}
	
	void OnDestroy() {
		SpawnPoint.OnStaticCreatureSpawn-=new SpawnPoint.DgtCreatureSpawn(OnCreatureSpawn);
		Creature.OnStaticBeSelect-=new Creature.DgtBeSelect(OnCreatureBeSel);
		Field.OnStaticEnterField-=new Field.DgtEnterField(OnFieldEnter);
		Field.OnStaticLeaveField-=new Field.DgtLeaveField(OnFieldLeave);
		UI_Clue.OnStaticInfoShow-=new UI_Clue.DgtInfoShow(OnClueShow);
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnFieldEnter() {
		m_new_monsters.Clear();
	}

	void OnFieldLeave() {
		m_new_monsters.Clear();
	}

	void OnClueShow(UI_Clue clue) {
		if(clue.Info==UI_Clue.InfoType.Monster && m_new_monsters.Contains(clue.Param)) {
			m_new_monsters.Remove(clue.Param);
		}
	}

	void OnCreatureSpawn(Creature crt) {
		Monster monster=crt.gameObject.GetComponent<Monster>();
		if(monster!=null && !PlayerInfo.Instance.UnlockMonsterInfos.ContainsKey(monster.Proto.Key)) {
			// Selection must come before UnlockMonster, since the key enters m_new_monsters only
			// while the monster is still locked; in the other order the clue would lack its new
			// mark.
			OnCreatureBeSel(crt);
			PlayerInfo.Instance.UnlockMonster(monster.Proto.Key);
		}
	}

	void OnCreatureBeSel(Creature crt) {
		Monster monster=crt.gameObject.GetComponent<Monster>();
		if(monster!=null) {
			// Only one clue stays open, because the previous clue leaves before a new one is
			// created.
			if(m_last_sel_clue!=null) m_last_sel_clue.Leave();

			if(!PlayerInfo.Instance.UnlockMonsterInfos.ContainsKey(monster.Proto.Key) && !m_new_monsters.Contains(monster.Proto.Key)) {
				m_new_monsters.Add(monster.Proto.Key);
			}

			GameObject go=Common.CreateObject(PrefabDialog,GUILayerAnchor.Instance.gameObject);
			m_last_sel_clue=go.GetComponent<UI_Clue>();
			m_last_sel_clue.Create(UI_Clue.InfoType.Monster,monster.Proto.Key,m_new_monsters.Contains(monster.Proto.Key));
		}
	}
}
