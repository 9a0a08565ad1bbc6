/*
 * Lists every aide whose database rank is non-zero as a clickable node in a three-column grid, and
 * lets the player assign one to the vehicle passed to Create. Each node calls back into Select.
 * Select, OnInit and OnCancel all end with Leave, which closes the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogAideList : DialogBase 
{
	public GameObject PrefabNode;
	public GameObject RootNode;
	
	public UIButtonMessage UIBtnMsgInit;
	public UIButtonMessage UIBtnMsgCancel;
	
	private List<DialogAideListNode> m_nodes = new List<DialogAideListNode>();
	private string m_cur_vehicle;
	
	public string CurVehicle { get { return m_cur_vehicle; } }
	
	public void Create(string k)
	{
		Enter(0);
		
		// Set before the nodes are built, because each node's Create reads CurVehicle to decide
		// whether to show its marker.
		m_cur_vehicle = k;
		
		int idx = 0;
		for(int i = 0; i < AideDB.Instance.Aides.Count; i++)
		{
			AideDB.Aide aide = AideDB.Instance.Aides[i];
			if(aide.Rank == 0)
				continue;
			
			GameObject go = Common.CreateObject(PrefabNode, RootNode);
			// For idx 4, x is 4 % 3 * 150 = 150 and y is -4 / 3 * 150 = -150, the second row.
			go.transform.localPosition = new Vector3(idx % 3 * 150, -idx / 3 * 150, -1);
			DialogAideListNode node = go.GetComponent<DialogAideListNode>();
			node.Create(aide, this);
			
			m_nodes.Add(node);
			
			idx++;
		}
		
		UIBtnMsgInit.target = this.gameObject;
		UIBtnMsgInit.functionName = "OnInit";
		
		UIBtnMsgCancel.target = this.gameObject;
		UIBtnMsgCancel.functionName = "OnCancel";
	}
	
	void OnDestroy()
	{
	}
	
	public void Select(AideDB.Aide aide)
	{
		PlayerInfo.Instance.SetVehicleWorkingAide(m_cur_vehicle, 
			aide.Key);
		
		foreach(PlayerInfo.VehicleInfo vi in PlayerInfo.Instance.VehicleInfos.Values)
		{
        	// Any other vehicle holding the chosen aide is reset to its own key plus "_0", so
        	// afterwards no other vehicle keeps this aide.
        	if(vi.WorkingAide == aide.Key
        		&& vi.Key != m_cur_vehicle)
        	{
        		PlayerInfo.Instance.SetVehicleWorkingAide(vi.Key, vi.Key + "_0");
        	}
		}
		
		Leave();
	}
	
	void OnInit()
	{
		PlayerInfo.Instance.SetVehicleWorkingAide(m_cur_vehicle, 
			m_cur_vehicle + "_0");
		
		Leave();
	}
	
	void OnCancel()
	{
		Leave();
	}
}
