/*
 * Holds per-rank cost and threshold tables for partner balls, reached through Inst.
 * PartnerDB.CanUpgrade indexes BallBoostToPower and BallBoostSpend by rank minus one.
 */
using UnityEngine;

public class PartnerCfg : MonoBehaviour
{
	public static PartnerCfg Inst;
	
	public int[] BallBoostSpend = new int[] { 2, 5, 9, 15, 30 };
	public int[] BallPowerSpend = new int[30];
	
	public int[] BallPowerStuffXP = new int[] { 1000, 2000, 4000, 8000, 16000 };
	public int[] BallPowerStuffLoot = new int[] { 0, 0, 2, 5, 8 };
	
	public int[] BallBoostToPower = new int[] { 10, 15, 20, 25, 30 };
	
	public int[] SaleStuffQA = new int[] { 1, 1, 1, 1, 1, 2, 2, 2, 3, 3, 4 };
	
	public void Awake()
	{
		Inst = this;
	}
	
	void OnDestroy()
	{
		Inst = null;
	}
}
