/*
 * Builds the ball upgrade panel: Item-mode ball nodes under the AnchorGEN anchors and Effect-mode
 * ones under the AnchorADV anchors, on a horizontally snapping drag page. Prev and Next step the
 * page one column and are hidden at its ends. Two hint markers show whether any unlocked partner
 * ball of each mode can be upgraded. They are recomputed from scratch whenever PlayerInfo raises a
 * stuff, boost or power event.
 */
using UnityEngine;

public class DialogBallGrow : DialogBase 
{
	public GameObject PrefabBallNode;
	
	public GameObject RootGEN;
	public GameObject[] AnchorGEN;
	public GameObject RootADV;
	public GameObject[] AnchorADV;
	
	public UIDragObjectSnap UIDrag;
	
	public UIButtonMessage UIBtnMsgPrev;
	public UIButtonMessage UIBtnMsgNext;
	
	public GameObject RootHintAdv;
	public GameObject RootHintGen;
	
	public void Create(bool is_general)
	{
		for(int i = 0; i < AnchorADV.Length; i++)
		{
			GameObject go = (GameObject)Object.Instantiate(PrefabBallNode);
			go.transform.parent = AnchorGEN[i].transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			BallGrowNode node = go.GetComponent<BallGrowNode>();
			node.Create(Ball.BallMode.Item, i);
		}

		for(int i = 0; i < AnchorGEN.Length; i++)
		{
			GameObject go = (GameObject)Object.Instantiate(PrefabBallNode);
			go.transform.parent = AnchorADV[i].transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			BallGrowNode node = go.GetComponent<BallGrowNode>();
			node.Create(Ball.BallMode.Effect, i);
		}
		
		// Column 0 is the general page and -1 the advanced page.
		UIDrag.SnapGridCurX = is_general ? 0 : -1;
		
		UIBtnMsgPrev.target = this.gameObject;
		UIBtnMsgPrev.functionName = "OnPrev";
		UIBtnMsgNext.target = this.gameObject;
		UIBtnMsgNext.functionName = "OnNext";
		
		// These are static events, so they keep a reference to this dialog until OnDestroy removes
		// the handlers.
		PlayerInfo.OnStuffUpdate += OnStuffUpdate;
		PlayerInfo.OnBallBoost += OnBallBoost;
		PlayerInfo.OnBallPower += OnBallPower;
		
		RefreshHint();
	}
	
	void OnDestroy()
	{
		PlayerInfo.OnStuffUpdate -= OnStuffUpdate;
		PlayerInfo.OnBallBoost -= OnBallBoost;
		PlayerInfo.OnBallPower -= OnBallPower;
	}
	
	public override void Update()
	{
	    // Prev is hidden at SnapGridMaxX and Next at SnapGridMinX, since each would otherwise move
	    // past that edge.
	    UIBtnMsgPrev.gameObject.SetActive(UIDrag.SnapGridCurX < UIDrag.SnapGridMaxX);
	    UIBtnMsgNext.gameObject.SetActive(UIDrag.SnapGridCurX > UIDrag.SnapGridMinX);
		
		base.Update();
	}
	
	void RefreshHint()
	{
		// Both hints are cleared first so that a hint disappears once no partner qualifies. Each
		// qualifying partner then turns on the hint for its mode.
		RootHintGen.SetActive(false);
		RootHintAdv.SetActive(false);
		
		foreach(PartnerDB.Partner p in PartnerDB.Instance.Partners)
		{
			if(PartnerDB.Instance.CanUpgrade(p.BallKey)
				 && PlayerInfo.Instance.UnlockHeroInfos.ContainsKey(p.BallKey))
			{
				if(p.BMode == Ball.BallMode.Item)
				{
					RootHintGen.SetActive(true);
				}
				else
				{
					RootHintAdv.SetActive(true);
				}
			}
		}
	}
	
	void OnPrev()
	{
		UIDrag.MoveTo(UIDrag.SnapGridCurX + 1, UIDrag.SnapGridCurY);
	}
	
	void OnNext()
	{
		UIDrag.MoveTo(UIDrag.SnapGridCurX - 1, UIDrag.SnapGridCurY);
	}
	
	private void OnStuffUpdate(string k)
	{
		RefreshHint();
	}
	
	private void OnBallBoost(Ball.BallMode bm, int idx, int prev, int curt)
	{
		RefreshHint();
	}
	
	private void OnBallPower(Ball.BallMode bm, int idx, float prev, float curt)
	{
		RefreshHint();
	}
}
