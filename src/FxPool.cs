/*
 * Pools effect instances in lists keyed by prefab name. Alloc reuses an inactive instance,
 * reparenting it and restarting it through FxBase.Create, or else instantiates the prefab. Free
 * deactivates the instance and parks it back under the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class FxPool : MonoBehaviour
{
	public static FxPool Instance;
	private Dictionary<string, List<FxBase>> m_members = new Dictionary<string, List<FxBase>>();

	private void Awake()
	{
		FxPool.Instance = this;
	}

	private void OnDestroy()
	{
		FxPool.Instance = null;
	}

	public FxBase Alloc(GameObject prefab_fx, GameObject parent)
	{
		// A null parent means the pool object itself.
		if (parent == null)
		{
			parent = base.gameObject;
		}
		if (!this.m_members.ContainsKey(prefab_fx.name))
		{
			this.m_members.Add(prefab_fx.name, new List<FxBase>());
		}
		FxBase fx = null;
		for (int i = 0; i < this.m_members[prefab_fx.name].Count; i++)
		{
			FxBase pooled = this.m_members[prefab_fx.name][i];
			if (pooled == null)
			{
				// Entries whose objects were destroyed compare equal to null in Unity and are
				// dropped here.
				this.m_members[prefab_fx.name].RemoveAt(i);
			}
			else if (!pooled.gameObject.activeSelf)
			{
				pooled.gameObject.SetActive(true);
				pooled.transform.parent = parent.transform;
				pooled.transform.localScale = Vector3.one;
				// A reused instance takes the prefab's local position, just as a fresh copy would.
				pooled.transform.localPosition = prefab_fx.transform.localPosition;
				pooled.Create();
				fx = pooled;
				break;
			}
		}
		if (fx == null)
		{
			GameObject obj = Common.CreateObject(prefab_fx, parent);
			fx = obj.GetComponent<FxBase>();
			fx.Create();
			this.m_members[prefab_fx.name].Add(fx);
		}
		return fx;
	}

	public void Free(FxBase fb)
	{
		fb.gameObject.SetActive(false);
		fb.transform.parent = base.gameObject.transform;
	}
}
