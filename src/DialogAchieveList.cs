/*
 * Builds a horizontally paged achievement dialog with one page per category, each page one screen
 * width apart under a root that snaps to whole pages. Create maps categories to page indices and
 * creates one page per category found. It then sizes the snap range and the drag collider to the
 * page count. Update keeps only nearby pages active and shows the previous and next buttons where
 * movement is possible. It refreshes the side hints when the page changes or player info updates.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogAchieveList : DialogBase 
{
	//=============================================================
	public	GameObject	PrefabAchievePage;
	
	//=============================================================
    public	UIDragObjectSnap	DragSnap;
    public 	GameObject			NodeRoot;

	public	UIButtonMessage		UIBtnMsgPrev;
	public	UIButtonMessage		UIBtnMsgNext;	

	public	GameObject			RootHintPrev;
	public	GameObject			RootHintNext;
		
	//=============================================================
	private	List<AchievePage>	m_pages = new List<AchievePage>();
	private	Dictionary<string,int>	m_idx_remap_page 	= new Dictionary<string,int>();
	
	//=============================================================
	public void Create()
	{
    	// Fixed category order: page 0 is Item, page 1 is Effect, then Vehicle and CityPass.
    	m_idx_remap_page[Ball.BallMode.Item.ToString()]	= 0;
    	m_idx_remap_page[Ball.BallMode.Effect.ToString()]	= 1;
    	m_idx_remap_page["Vehicle"]								= 2;
    	m_idx_remap_page["CityPass"]							= 3;
	
		// Filled with nulls first so pages can be stored by index in any order; a category with no
		// achievements keeps its null slot.
		for( int i = 0; i < m_idx_remap_page.Count; ++i )
		{
			m_pages.Add( null );
		}

		foreach( AchieveBase ab in Common.Instance.GetComponentsInChildren<AchieveBase>() )
		{
			// Every achievement's category must be one of the mapped keys, or this lookup throws.
			int idx = m_idx_remap_page[ab.Cate];
			
			AchievePage page = FindPage( ab.Cate );
			if( page == null )
			{
				GameObject go = Common.CreateObject( PrefabAchievePage, NodeRoot );
				go.transform.localPosition = new Vector3( idx * Common.Instance.ScreenMaxSize.x, 0, 0 );
				go.GetComponent<AchievePage>().Create( ab.gameObject, ab.Cate );
                m_pages[idx] = go.GetComponent<AchievePage>();
			}
		}

		DragSnap.SnapGridMaxX = 0;
		// Grid X runs from 0 down to minus the last page index; with four pages it spans 0 to -3,
		// and page i sits at grid -i.
		DragSnap.SnapGridMinX = -m_pages.Count + 1;
		
		// With four pages of width W, the collider is 4W wide and centred at 2W - 0.5W = 1.5W,
		// midway between page 0 at 0 and page 3 at 3W.
		NodeRoot.GetComponent<BoxCollider>().center = new Vector3( m_pages.Count * Common.Instance.ScreenMaxSize.x * 0.5f - Common.Instance.ScreenMaxSize.x * 0.5f, 0, 0 );
		NodeRoot.GetComponent<BoxCollider>().size = new Vector3( m_pages.Count * Common.Instance.ScreenMaxSize.x, Common.Instance.ScreenMaxSize.y, 0 );
        
        UIBtnMsgPrev.target = gameObject;
        UIBtnMsgPrev.functionName = "OnPrev";
		
        UIBtnMsgNext.target = gameObject;
        UIBtnMsgNext.functionName = "OnNext";
		
        PlayerInfo.OnInfoUpdate += OnStuffUpdate;
	}
	
	// ============================================================
	void OnDestroy()
	{
        PlayerInfo.OnInfoUpdate -= OnStuffUpdate;
	}
	
	// Update is called once per frame
	public override void Update () 
	{
		base.Update();
	
		for( int i = 0; i < m_pages.Count; ++i )
		{
			// At grid -2 the current page is 2, so pages 1, 2 and 3 stay active and page 0 is
			// hidden.
			if( m_pages[i] != null ) m_pages[i].gameObject.SetActive( Mathf.Abs( -DragSnap.SnapGridCurX - i ) < 2 );
		}

        UIBtnMsgPrev.gameObject.SetActive(   DragSnap.SnapGridCurX < DragSnap.SnapGridMaxX );
        UIBtnMsgNext.gameObject.SetActive(	 DragSnap.SnapGridCurX > DragSnap.SnapGridMinX );
		
		// m_prev_idx starts at int.MaxValue, so the first Update always sees a change and computes
		// the hints.
		if( m_prev_idx != DragSnap.SnapGridCurX )
		{
			m_prev_idx = DragSnap.SnapGridCurX;
			RefreshHint();
		}
	}

	//=============================================================
	private int				m_prev_idx = int.MaxValue;
	
	// ============================================================
	private	AchievePage FindPage( string cate )
	{
		foreach( AchievePage ap in m_pages )
		{
			if( ap != null )
			{
				if( ap.Cate == cate )
				{
					return ap;
				}
			}
		}
		
		return null;
	}

    //=============================================================
    private void RefreshHint()
    {
		RootHintPrev.gameObject.SetActive( false );
		RootHintNext.gameObject.SetActive( false );

		// Pages before the current one light the previous hint and pages after it light the next
		// hint; the current page is skipped.
		for( int i = 0; i < -DragSnap.SnapGridCurX; ++i )
		{
			if( m_pages[i] != null && m_pages[i].HasAnyTake() )
			{
				RootHintPrev.gameObject.SetActive( true );
				break;
			}
		}

		for( int i = -DragSnap.SnapGridCurX + 1; i < m_pages.Count; ++i )
		{
			if( m_pages[i] != null && m_pages[i].HasAnyTake() )
			{
				RootHintNext.gameObject.SetActive( true );
				break;
			}
		}
    }

	//=============================================================
	private void OnPrev() 
	{
		// Grid X rises toward 0 for earlier pages, so previous adds one and next subtracts one.
		DragSnap.MoveTo( DragSnap.SnapGridCurX + 1, DragSnap.SnapGridCurY );
	}
	
	//=============================================================
	private void OnNext() 
	{
		DragSnap.MoveTo( DragSnap.SnapGridCurX - 1, DragSnap.SnapGridCurY );
	}
	
    //=============================================================
    private void OnStuffUpdate()
    {
        RefreshHint();
    }
}
