/*
 * Tracks owning vehicle Param0, with one point at Create if it is already owned and one more on
 * each activation event for that key.
 */
using UnityEngine;

/// <summary>
/// 收集：车库集合啦
/// </summary>
public class MissionFetchVehicle : MissionBase {
	
	public override void Create(string k)
	{
		base.Create(k);

		if(PlayerInfo.Instance.VehicleInfos.ContainsKey(m_ms.Param0))
		{
			Progress ++;
		}

		PlayerInfo.OnVehicleActive += OnVehicleActive;
	}
	
	void OnDestroy()
	{
		PlayerInfo.OnVehicleActive -= OnVehicleActive;
	}
	
	void Update()
	{
		
	}

	private void OnVehicleActive(string k)
	{
		if(k == m_ms.Param0)
		{
			Progress ++;
		}
	}

	public override string GetDescText()
	{
		return StringHelper.ParseKeyString(Localization.instance.Get("Msn_Desc_" + m_ms.Key), Localization.instance.Get("Vehicle_" + m_ms.Param0));
	}
}
