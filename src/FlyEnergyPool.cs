using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses inactive pickups, keyed by a running id that never repeats.
/// </summary>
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

	/// <summary>
	/// An idle member is reused only if it has the same FlyType, because Blood and other kinds use
	/// different prefabs.
	/// </summary>
	public FlyEnergy Alloc(Vector3 pos, FlyEnergy.FlyType ft, float param, int param_int = -1)
	{
		foreach (FlyEnergy current in this.m_members.Values)
		{
			if (!current.gameObject.activeSelf && current.Fly == ft)
			{
				current.gameObject.SetActive(true);
				current.transform.localPosition = pos;
				current.Fly = ft;
				current.Param = param;
				current.ParamInt = param_int;
				// Keeps the existing id so its dictionary key stays valid.
				current.Create(current.ID);
				return current;
			}
		}
		GameObject gameObject = null;
		if (ft == FlyEnergy.FlyType.Blood)
		{
			gameObject = Common.CreateObject(this.PrefabFlyBlood, base.gameObject);
		}
		else
		{
			gameObject = Common.CreateObject(this.PrefabFlyEnergy, base.gameObject);
		}
		FlyEnergy component = gameObject.GetComponent<FlyEnergy>();
		component.transform.localPosition = pos;
		component.Fly = ft;
		component.Param = param;
		component.ParamInt = param_int;
		// Pre-increment makes ids start at 1, and the same value becomes the key on the next line.
		component.Create(++this.m_counter);
		this.m_members.Add(this.m_counter, component);
		return component;
	}

	/// <summary>
	/// Deactivation alone returns the pickup; it stays in the dictionary for the next Alloc.
	/// </summary>
	public void Free(FlyEnergy fe)
	{
		fe.gameObject.SetActive(false);
	}
}
