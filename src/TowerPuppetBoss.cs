using UnityEngine;

/// <summary>
/// Swaps the puppet's creature for the boss of the current tower level; runs in Start, so it must
/// come before the puppet spawns.
/// </summary>
public class TowerPuppetBoss : MonoBehaviour {
	// Use this for initialization
	void Start () {
		Puppet ppt = GetComponent<Puppet>();
		ppt.PrefabCreature = (GameObject)Resources.Load("Creature/" + WorldDB.Instance.Cities[PlayerInfo.Instance.TowerInfos.TowerLevel].Boss);
    }
	// Update is called once per frame
	void Update () {
	}
}
