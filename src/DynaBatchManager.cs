using System;
using UnityEngine;
using System.Collections.Generic;

public class DynaBatchManager : MonoBehaviour
{
	#region singleton

	public static DynaBatchManager Instance;
	
	// Awake is called when the script instance is being loaded.
	void Awake ()
	{
		Instance = this;
	}

	void OnDestroy ()
	{
		Instance = null;
	}
	#endregion
	
	/// <summary>
	/// Indexed by the trailing number of a resource name, so that suffix must stay below 9 or the
	/// scan throws. Slots with no matching resource stay null.
	/// </summary>
	List<string>[] m_batchs = new List<string>[9];
	/// <summary>
	/// Gets the batches. 外部調此function取得有哪些batch type可用。
	/// </summary>
	/// <value>The batchs.</value>
	public List<string>[] Batches
	{
		get
		{
			return m_batchs;
		}
	}

	/// <summary>
	/// 隨機取的batch
	/// </summary>
	/// <returns>The random batch.</returns>
	/// <param name="level">完整程度</param>
	public GameObject GetRandomBatch(int level)
	{
		// Throws if no batch was found for this level (null list) and returns null if the path no
		// longer loads.
		return Resources.Load(Batches[level][UnityEngine.Random.Range(0, Batches[level].Count)]) as GameObject;
	}
	
	// Use this for initialization
	void Start ()
	{
		// Scans Base_<letter><j>_<h>, for example Base_A1_0 then Base_A1_1. The inner loop stops
		// at the first gap in h, and a letter stops at the first j with no _0 entry.
		for (int i = 0; i < 26; ++i)
		{
			var found = false;
			var letter = char.ConvertFromUtf32(65 + i);
			for (int j = 1; j < 99; ++j)
			{
				for(int h = 0; h < 99; ++h)
				{
					var name = "Field/Batch/Base/Base_";
					name += letter;
					name += j.ToString();
					name +="_";
					name += h.ToString();
					if((Resources.Load(name)) != null)
					{
						if(m_batchs[h] == null)
						{
							m_batchs[h] = new List<string>();
						}
						found = true;
						m_batchs[h].Add(name);
					}
					else
					{
						break;
					}
				}
				if(!found)
				{
					break;
				}
				else
				{
					found = false;
				}
			}
		}


		// Frees the prefabs loaded only to test for existence; only the names are kept.
		Resources.UnloadUnusedAssets ();
	}
	
	// Update is called once per frame
	void Update ()
	{

	}
}
