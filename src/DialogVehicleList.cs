/*
 * Shows one page per vehicle side by side, each a screen width apart, browsed by a snapping drag
 * or prev/next buttons. Create builds the pages, sizes the collider to cover them and chooses the
 * starting page. Update keeps only the current page and its neighbours active and refreshes the
 * hints when the page changes. The hints show whether any vehicle on either side can be upgraded.
 */
using UnityEngine;
using System.Collections.Generic;


public class DialogVehicleList : DialogBase
{	
	public GameObject		PrefabVehicleNode;
	public UIDragObjectSnap		DragSnap;
	public GameObject		NodeRoot;

	public UIButtonMessage	UIBtnMsgPrev;
	public UIButtonMessage	UIBtnMsgNext;

	public GameObject		RootHintPrev;
	public GameObject		RootHintNext;


	private List<VehicleNode>		m_nodes					= new List<VehicleNode>();
	private int				m_prev_idx						= int.MaxValue;

	public void Create()
	{
		DragSnap.SnapGridMaxX		= 0;
		// Snap positions run from 0 down to 1 - count, so page i is at grid x = -i; with 5
		// vehicles the range is -4 to 0.
		DragSnap.SnapGridMinX		= -VehicleDB.Instance.Vehicles.Count + 1;

		// Centering at half the total width minus half a page puts the collider's left edge on the
		// left edge of page 0.
		NodeRoot.GetComponent<BoxCollider>().center	= new Vector3(((VehicleDB.Instance.Vehicles.Count*Common.Instance.ScreenMaxSize.x)*0.5f)-Common.Instance.ScreenMaxSize.x*0.5f,0,0);
		NodeRoot.GetComponent<BoxCollider>().size	= new Vector3(VehicleDB.Instance.Vehicles.Count*Common.Instance.ScreenMaxSize.x,Common.Instance.ScreenMaxSize.y,0);

		int				_flag_vehicle	= 0;

		for(int i = 0; i < VehicleDB.Instance.Vehicles.Count; i++)
		{
			VehicleDB.Vehicle _vehicle			= VehicleDB.Instance.Vehicles[i];
			GameObject _go						= Common.CreateObject(PrefabVehicleNode,NodeRoot);

			_go.transform.localPosition			= new Vector3(i*Common.Instance.ScreenMaxSize.x,0.0f,0.0f);
			_go.GetComponent<VehicleNode>().Create(_vehicle);
			m_nodes.Add(_go.GetComponent<VehicleNode>());

			// Later vehicles win: the last one meeting any of the three conditions becomes the
			// starting page, otherwise page 0.
			if(VehicleDB.Instance.GetActivitySec(_vehicle.Key) > 0) {
				_flag_vehicle	= i;
			}
			else if(PlayerPrefs.GetString("Vehicle_FlagNew") == _vehicle.Key) {
				_flag_vehicle	= i;
			}
			else if(PlayerInfo.Instance.CurVehicle == _vehicle.Key) {
				_flag_vehicle	= i;
			}


		}

		DragSnap.SnapGridCurX		= -_flag_vehicle;

		UIBtnMsgPrev.target			= gameObject;
		UIBtnMsgPrev.functionName	= "OnPrev";

		UIBtnMsgNext.target			= gameObject;
		UIBtnMsgNext.functionName	= "OnNext";

		// Null Key means that we don't want chime this vehicle anymore
		PlayerPrefs.SetString("Vehicle_FlagNew", string.Empty);		
		PlayerInfo.OnStuffUpdate		 += OnStuffUpdate;
	}

	void OnDestroy()
	{
		PlayerInfo.OnStuffUpdate		 -= OnStuffUpdate;
	}

	public override void Update()
	{
		base.Update();

		for(int i = 0; i < m_nodes.Count; i++)
		{
			// The page index is the negated grid x; pages more than one step away are deactivated.
			m_nodes[i].gameObject.SetActive(Mathf.Abs((-DragSnap.SnapGridCurX)-i) < 2 ? true: false);
		}

		UIBtnMsgPrev.gameObject.SetActive(DragSnap.SnapGridCurX < DragSnap.SnapGridMaxX ? true : false);
		UIBtnMsgNext.gameObject.SetActive(DragSnap.SnapGridCurX > DragSnap.SnapGridMinX ? true : false);

		// m_prev_idx starts at int.MaxValue, so the first Update always refreshes the hints.
		if(m_prev_idx != DragSnap.SnapGridCurX)
		{
			m_prev_idx		= DragSnap.SnapGridCurX;
			RefreshHint();
		}
	}	

	void RefreshHint() {
		RootHintPrev.gameObject.SetActive(false);
		RootHintNext.gameObject.SetActive(false);

		// Scans the pages before the current one for any vehicle where CanUpgrade holds for index
		// 0, 1 or 2.
		for(int i = 0; i < -DragSnap.SnapGridCurX; i++) {
			if(VehicleDB.Instance.CanUpgrade(m_nodes[i].ProtoVehicle.Key,0) == true ||
			   VehicleDB.Instance.CanUpgrade(m_nodes[i].ProtoVehicle.Key,1) == true ||
			   VehicleDB.Instance.CanUpgrade(m_nodes[i].ProtoVehicle.Key,2) == true)
			{
				RootHintPrev.gameObject.SetActive(true);
				break;
			}
		}

		for(int i = (-DragSnap.SnapGridCurX)+1; i < m_nodes.Count; i++) {
			if(VehicleDB.Instance.CanUpgrade(m_nodes[i].ProtoVehicle.Key,0) == true ||
			   VehicleDB.Instance.CanUpgrade(m_nodes[i].ProtoVehicle.Key,1) == true ||
			   VehicleDB.Instance.CanUpgrade(m_nodes[i].ProtoVehicle.Key,2) == true)
			{
				RootHintNext.gameObject.SetActive(true);
				break;
			}
		}
	}

	void OnPrev()
	{
		DragSnap.MoveTo(DragSnap.SnapGridCurX + 1,DragSnap.SnapGridCurY);
	}
	
	void OnNext()
	{
		DragSnap.MoveTo(DragSnap.SnapGridCurX - 1,DragSnap.SnapGridCurY);
	}

	void OnStuffUpdate(string k) {
		RefreshHint();
	}

}
