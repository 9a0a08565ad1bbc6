/*
 * Shows every aide with non-zero rank in a three-column grid. When a node reports a pick, it hands
 * four copies of that aide to the parent gain dialog, which rebuilds and refreshes, and then this
 * dialog leaves.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogAideSelForGain : DialogBase 
{
	public GameObject PrefabNode;
	public GameObject RootNode;
	
	public UIButtonMessage UIBtnMsgCancel;
	
	private List<DialogAideSelForGainNode> m_nodes = new List<DialogAideSelForGainNode>();
	
	DialogAideGain m_parent;
	
	public void Create(DialogAideGain parent)
	{
		Enter(0);
		
		m_parent = parent;
		
		int idx = 0;
		for(int i = 0; i < AideDB.Instance.Aides.Count; i++)
		{
			AideDB.Aide aide = AideDB.Instance.Aides[i];
			if(aide.Rank == 0)
				continue;
			
			GameObject go = Common.CreateObject(PrefabNode, RootNode);
			// Columns are 200 apart here and rows 150.
			go.transform.localPosition = new Vector3(idx % 3 * 200, -idx / 3 * 150, -1);
			DialogAideSelForGainNode node = go.GetComponent<DialogAideSelForGainNode>();
			node.Create(aide, this);
			
			m_nodes.Add(node);
			
			idx++;
		}
		
		UIBtnMsgCancel.target = this.gameObject;
		UIBtnMsgCancel.functionName = "OnCancel";
	}
	
	void OnDestroy()
	{
	}
	
	public void Select(AideDB.Aide aide)
	{
		// Spends one free reset, clamped so that a count of 0 stays 0 instead of going to -1.
		PlayerInfo.Instance.UpdateAideGainDayResetFreeCount(Mathf.Max(0, PlayerInfo.Instance.AidGainInfo.DayResetFreeCount - 1));
		
		AideDB.Aide[] result = new AideDB.Aide[] {aide, aide, aide, aide};
		m_parent.BuildAides(result);
		m_parent.Refresh();
		
		Leave();
	}
	
	void OnCancel()
	{
		Leave();
	}
}
