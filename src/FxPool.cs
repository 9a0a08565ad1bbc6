using System.Collections.Generic;
using UnityEngine;

public class FxPool : MonoBehaviour
{
	public static FxPool Instance;
	/// <summary>
	/// Pools are keyed by prefab name, so different prefabs sharing a name would share one list.
	/// </summary>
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
		if (parent == null)
		{
			parent = base.gameObject;
		}
		if (!this.m_members.ContainsKey(prefab_fx.name))
		{
			this.m_members.Add(prefab_fx.name, new List<FxBase>());
		}
		FxBase fxBase = null;
		for (int i = 0; i < this.m_members[prefab_fx.name].Count; i++)
		{
			FxBase fxBase2 = this.m_members[prefab_fx.name][i];
			// Drops entries whose objects were destroyed along with a former parent.
			if (fxBase2 == null)
			{
				this.m_members[prefab_fx.name].RemoveAt(i);
			}
			else if (!fxBase2.gameObject.activeSelf)
			{
				fxBase2.gameObject.SetActive(true);
				// Reparents under the caller and resets scale and position, because Free moved it
				// under the pool.
				fxBase2.transform.parent = parent.transform;
				fxBase2.transform.localScale = Vector3.one;
				fxBase2.transform.localPosition = prefab_fx.transform.localPosition;
				fxBase2.Create();
				fxBase = fxBase2;
				break;
			}
		}
		if (fxBase == null)
		{
			GameObject gameObject = Common.CreateObject(prefab_fx, parent);
			FxBase component = gameObject.GetComponent<FxBase>();
			component.Create();
			fxBase = component;
			this.m_members[prefab_fx.name].Add(fxBase);
		}
		return fxBase;
	}

	public void Free(FxBase fb)
	{
		fb.gameObject.SetActive(false);
		// Moves it back under the pool so it survives when the former parent is destroyed.
		fb.transform.parent = base.gameObject.transform;
	}
}
