/*
 * Counts kills of one monster type: each dead creature with a Monster whose Proto key equals
 * Param1 adds one.
 */
using UnityEngine;

public class MissionKillMonster : MissionBase {
	
	public override void Create(string k)
	{
		base.Create(k);
		
		Creature.OnStaticDead += OnMonsterDead;
	}
	
	void OnDestroy()
	{
		Creature.OnStaticDead -= OnMonsterDead;
	}
	
	void Update()
	{
		
	}
	
	private void OnMonsterDead(Creature crt)
	{
		Monster mst = crt.GetComponent<Monster>();
		
		if(mst != null && mst.Proto.Key == m_ms.Param1)
		{
			Progress++;
		}
	}
}
