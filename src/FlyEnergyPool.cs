/*
 * Pools FlyEnergy particles in a dictionary keyed by an increasing id. Alloc reuses the first
 * inactive member whose type matches. Otherwise it instantiates a new one under the pool object:
 * Blood uses its own prefab, while Energy and Morale share PrefabFlyEnergy. Free only deactivates
 * a member, so members are never removed from the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlyEnergyPool : MonoBehaviour
{
	public static FlyEnergyPool Instance;
	public GameObject PrefabFlyEnergy;
	public GameObject PrefabFlyBlood;
	private Dictionary<int, FlyEnergy> m_members = new Dictionary<int, FlyEnergy>();
	private int m_counter;

	private void Awake()
	{
		FlyEnergyPool.Instance = this;
	}

	private void OnDestroy()
	{
		FlyEnergyPool.Instance = null;
	}

	public FlyEnergy Alloc(Vector3 pos, FlyEnergy.FlyType ft, float param, int param_int = -1)
	{
		foreach (FlyEnergy member in this.m_members.Values)
		{
			// Reuse is matched by type because Blood members come from a different prefab.
			if (!member.gameObject.activeSelf && member.Fly == ft)
			{
				member.gameObject.SetActive(true);
				member.transform.localPosition = pos;
				member.Fly = ft;
				member.Param = param;
				member.ParamInt = param_int;
				// A reused member keeps its original ID.
				member.Create(member.ID);
				return member;
			}
		}
		GameObject obj = null;
		if (ft == FlyEnergy.FlyType.Blood)
		{
			obj = Common.CreateObject(this.PrefabFlyBlood, base.gameObject);
		}
		else
		{
			obj = Common.CreateObject(this.PrefabFlyEnergy, base.gameObject);
		}
		FlyEnergy fly_energy = obj.GetComponent<FlyEnergy>();
		fly_energy.transform.localPosition = pos;
		fly_energy.Fly = ft;
		fly_energy.Param = param;
		fly_energy.ParamInt = param_int;
		// Pre-increment makes the first id 1.
		fly_energy.Create(++this.m_counter);
		this.m_members.Add(this.m_counter, fly_energy);
		return fly_energy;
	}

	public void Free(FlyEnergy fe)
	{
		fe.gameObject.SetActive(false);
	}
}
