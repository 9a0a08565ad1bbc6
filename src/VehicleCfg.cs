/*
 * Holds upgrade cost and timing tables as inspector-editable arrays, with a static Inst that Awake
 * sets and OnDestroy clears. Each getter indexes a table by rank, multiplies by the vehicle's
 * scale factor and rounds to int, returning 0 when the rank is past the table's end.
 */
using UnityEngine;

public class VehicleCfg : MonoBehaviour {
	public static VehicleCfg Inst;
	public int	VehicleBoostSpendExGP;
	public int[] VehiclePowerSkillSpend = new int[3]{10,10,10};
	public int	VehicleBoostSpendExStuff = 100;
	public int[] BoostSpend = new int[5]{3,6,9,12,16};
	public int[] BoostSpendGP = new int[5]{2000,4000,8000,12000,15000};
	public int[] BoostToPower = new int[5]{5,10,15,20,25};
	public int[] PowerSpendXP = new int[25];
	public int[] PowerStuffXP = new int[5]{1000,2000,4000,8000,16000};
	public int[] PowerStuffGP = new int[5]{500,1000,2000,3000,5000};
	public int[] SaleStuffQA = new int[11]{1,1,1,1,1,2,2,2,3,3,4};
	public int ActivitySec = 600;
	public int ActivityPowerSec = 600;
	
	/// <summary>
	/// Looks the vehicle up by key through VehicleDB.Instance, then scales as the overload below
	/// does; e.g. rank 2 with BoostSpendScale 1.2 gives 9 × 1.2 = 10.8, which rounds to 11.
	/// </summary>
	public int GetBoostSpend( string k, int r )
	{
		if( r < BoostSpend.Length ){
			VehicleDB.Vehicle v = VehicleDB.Instance.FindVehicle(k);
			return Mathf.RoundToInt( BoostSpend[r] * v.BoostSpendScale );
		}
		return 0;
	}
	public int GetBoostSpend( VehicleDB.Vehicle v, int r )
	{
		if( r < BoostSpend.Length )
		{
			return Mathf.RoundToInt( BoostSpend[r] * v.BoostSpendScale );
		}
		return 0;
	}
	public int GetBoostSpendGP( VehicleDB.Vehicle v, int r )
	{
		if( r < BoostSpendGP.Length )
		{
			return Mathf.RoundToInt( BoostSpendGP[r] * v.BoostSpendScale );
		}
		return 0;
	}
	public int GetPowerSpendXP( VehicleDB.Vehicle v, int r )
	{
		if( r < PowerSpendXP.Length )
		{
			return Mathf.RoundToInt( PowerSpendXP[r] * v.PowerSpendScale );
		}
		return 0;
	}
	public int GetPowerSpendGP( VehicleDB.Vehicle v, int r0, int r1, int r2 )
	{
		return 0;
	}
	#region For unity.Awake/Destroy
	public void Awake()
	{
		Inst = this;
	}
	void OnDestroy()
	{
		Inst = null;
	}
	#endregion
}
