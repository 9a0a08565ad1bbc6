using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// "Reward taken" popup: shows in one row what was just taken (points as UI_PointUnit, items as
/// UI_StuffUnit) and closes on its button. The rewards are already granted by the caller; this
/// only shows them.
/// </summary>
public class DialogMissionListTake : DialogBase
{
	public GameObject			PrefabRewardPoint;
	public GameObject			PrefabRewardStuff;
	public GameObject			RootReward;

	public UIButtonMessage		UIBtnMsgClose;

	public float				ItemInterval = 120f;

	private List<GameObject>	m_items = new List<GameObject>();

	/// <summary>
	/// A purchase or an achievement: the point amounts (those above 0 are shown) and the items
	/// by key and count (stuffs may be null).
	/// </summary>
	public void Create(int gp, int cp, int key, int str, Dictionary<string, int> stuffs)
	{
		List<string> cates = new List<string>();
		List<int> values = new List<int>();
		string[] point_cates = new string[] { "GP", "CP", "Key", "Str" };
		int[] point_values = new int[] { gp, cp, key, str };
		for (int i = 0; i < point_cates.Length; i++)
		{
			if (point_values[i] > 0)
			{
				cates.Add(point_cates[i]);
				values.Add(point_values[i]);
			}
		}
		if (stuffs != null)
		{
			foreach (KeyValuePair<string, int> s in stuffs)
			{
				cates.Add(s.Key);
				values.Add(s.Value);
			}
		}

		Create(cates.ToArray(), values.ToArray());
	}

	/// <summary>
	/// A mission's rewards: RewardCate[i] taken RewardValue[i] times.
	/// </summary>
	public void Create(string[] rewardCate, int[] rewardValue)
	{
		UIBtnMsgClose.target		= gameObject;
		UIBtnMsgClose.functionName	= "OnClickClose";

		for (int i = 0; i < rewardCate.Length; i++)
		{
			GameObject go = null;
			// The same split as DialogMissionListItem: currency-like rewards use the point widget,
			// anything else is an item.
			if (rewardCate[i] == "GP" || rewardCate[i] == "CP" || rewardCate[i] == "Key" || rewardCate[i] == "Str")
			{
				go = Common.CreateObject(PrefabRewardPoint, RootReward);
				go.GetComponent<UI_PointUnit>().Create(rewardCate[i], rewardValue[i]);
			}
			else
			{
				go = Common.CreateObject(PrefabRewardStuff, RootReward);
				go.GetComponent<UI_StuffUnit>().Create(rewardCate[i], rewardValue[i]);
			}
			// Centred in one row, ItemInterval apart.
			go.transform.localPosition = new Vector3((i - (rewardCate.Length - 1) * 0.5f) * ItemInterval, 0f, 0f);
			m_items.Add(go);
		}

		Enter(0.0f);
	}

	public override void Update()
	{
		base.Update();
	}

	void OnClickClose()
	{
		Leave();
	}
}
