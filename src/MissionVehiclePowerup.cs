/*
 * Keeps Progress equal to the summed powerup ranks of vehicle Param0, recomputed at Create and on
 * each powerup event for that vehicle.
 */
using UnityEngine;

/// <summary>
/// 载具技能强化
/// </summary>
public class MissionVehiclePowerup : MissionBase {
	
	public override void Create(string k)
	{
		base.Create(k);
		
		PlayerInfo.OnVehiclePowerup += OnVehiclePowerup;

		if(!PlayerInfo.Instance.VehicleInfos.ContainsKey(m_ms.Param0))
		{
			// An unowned vehicle counts as zero.
			Progress = 0;
		}
		else
		{
			// Each of the three ranks is cast to int before adding, so ranks 2.0, 1.0 and 0.0 give
			// 3.
			Progress = (int)PlayerInfo.Instance.VehicleInfos[m_ms.Param0].PowerupRanks[0] + 
				(int)PlayerInfo.Instance.VehicleInfos[m_ms.Param0].PowerupRanks[1] +
					(int)PlayerInfo.Instance.VehicleInfos[m_ms.Param0].PowerupRanks[2];
		}
	}
	
	void OnDestroy()
	{
		PlayerInfo.OnVehiclePowerup -= OnVehiclePowerup;

	}
	
	void Update()
	{
		
	}
	
	private void OnVehiclePowerup(string k, int idx, float prev, float curt)
	{
		if(k == m_ms.Param0)
		{
			Progress = (int)PlayerInfo.Instance.VehicleInfos[m_ms.Param0].PowerupRanks[0] + 
				(int)PlayerInfo.Instance.VehicleInfos[m_ms.Param0].PowerupRanks[1] +
					(int)PlayerInfo.Instance.VehicleInfos[m_ms.Param0].PowerupRanks[2];
		}
	}

	public override string GetDescText()
	{
		return StringHelper.ParseKeyString(Localization.instance.Get("Msn_Desc_VehiclePower_" + m_ms.Param0), Proto.Target.ToString());
	}
}
