/*
 * Shows one ball slot from either the item or the effect ball family, chosen by a mode and an
 * index. Create stores the slot, subscribes to player stuff updates and draws it through Refresh.
 * An unlocked ball gets a rank-coloured background, its own icon, running idle tweens and the grow
 * sprite. A locked ball gets a black background, a lock icon and stopped tweens. Clicking an
 * unlocked node opens a grow confirmation dialog, and both that dialog's grow event and every
 * stuff update redraw the node.
 */
using UnityEngine;

public class BallGrowNode : MonoBehaviour 
{
	//=========================================================================
	public	GameObject	PrefabDlgBallGrow;
	
	public	UISprite	UISpriteBG;
	public	UISprite	UISpriteIcon;
	public	UISprite	UISpriteGrow;
	public	GameObject	RootHint;

	//=========================================================================
	private	Ball.BallMode	m_ball_mode;

	/// <summary>
	/// Used both as the integer value of the ball type enum and as an index into the player's
	/// per-type rank array, so the two orderings must match.
	/// </summary>
	private	int	m_ball_type_index;

	//=========================================================================
	public	UITweener[]	TweenIdle;

	//=========================================================================
	private	bool	m_is_unlock = false;

	//=========================================================================
	public void Create( Ball.BallMode bm, int idx )
	{
		// The static event is joined here and left in OnDestroy, so a destroyed node stops
		// receiving updates.
		PlayerInfo.OnStuffUpdate += OnStuffUpdate;

		//
		m_ball_mode = bm;
		m_ball_type_index = idx;
							
		Refresh();
	}
    	
    void OnDestroy()
    {
        PlayerInfo.OnStuffUpdate -= OnStuffUpdate;
    }		
    
    void Update()
    {

    }

    private	void Refresh()
    {
		// Cleared first so that any other mode, or a type missing from the unlock table, falls
		// through to the locked look below.
		m_is_unlock = false;
		
		if( m_ball_mode == Ball.BallMode.Item )
		{
			// The unlock table and the upgrade check are both keyed by the enum's name.
			string k = ((Ball.ItemBallType)m_ball_type_index).ToString();
			if( PlayerInfo.Instance.UnlockHeroInfos.ContainsKey( k ) )
			{
				int rank = PlayerInfo.Instance.ItemBallRanks[m_ball_type_index];
				// For example, rank 3 gives the sprite name ball_red_rank3.
				UISpriteBG.spriteName = "ball_red_rank" + rank.ToString();
				UISpriteBG.MakePixelPerfect();

                Ball.ItemBallType bt = (Ball.ItemBallType)m_ball_type_index;
				UISpriteIcon.spriteName = bt.ToString();
				UISpriteIcon.MakePixelPerfect();

				m_is_unlock = true;

				RootHint.SetActive( PartnerDB.Instance.CanUpgrade( k ) );
			}
			else
			{
				RootHint.SetActive( false );
			}
		}
		else if( m_ball_mode == Ball.BallMode.Effect )
		{
			string k = ((Ball.EffectBallType)m_ball_type_index).ToString();
			if( PlayerInfo.Instance.UnlockHeroInfos.ContainsKey( k ) )
			{
				int rank = PlayerInfo.Instance.EffectBallRanks[m_ball_type_index];
				UISpriteBG.spriteName = "ball_blue_rank" + rank.ToString();
				UISpriteBG.MakePixelPerfect();

                Ball.EffectBallType bt = (Ball.EffectBallType)m_ball_type_index;
				UISpriteIcon.spriteName = bt.ToString();
				UISpriteIcon.MakePixelPerfect();

				m_is_unlock = true;

				RootHint.SetActive( PartnerDB.Instance.CanUpgrade( k ) );
			}
			else
			{
				RootHint.SetActive( false );
			}
		}

		if( !m_is_unlock )
		{
			UISpriteBG.spriteName = "ball_black_rank1";
			UISpriteBG.MakePixelPerfect();

			UISpriteIcon.spriteName = "Lock";
			UISpriteIcon.MakePixelPerfect();

			for( int i = 0; i < TweenIdle.Length; ++i )
			{
				TweenIdle[i].enabled = false;
			}
			UISpriteGrow.gameObject.SetActive( false );
		}
		else
		{
			for( int i = 0; i < TweenIdle.Length; ++i )
			{
				TweenIdle[i].enabled = true;
				TweenIdle[i].Play( true );
			}
			UISpriteGrow.gameObject.SetActive( true );
		}
    }

	private	void OnClick()
	{
		if( !m_is_unlock ) return;

		GameObject dlg = Common.CreateObject( PrefabDlgBallGrow, SceneWorld.Instance.CurContent );

		if( m_ball_mode == Ball.BallMode.Item )
		{
			dlg.GetComponent<BallGrowConfirm>().Create( PartnerDB.Instance.FindPartnerByItemBall( (Ball.ItemBallType)m_ball_type_index ) );	
		}
		else if( m_ball_mode == Ball.BallMode.Effect )
		{
			dlg.GetComponent<BallGrowConfirm>().Create( PartnerDB.Instance.FindPartnerByEffectBall( (Ball.EffectBallType)m_ball_type_index ) );
		}
		
		// The dialog is created under the scene's current content, and its grow event feeds back
		// into Refresh so the node shows the new rank.
		dlg.GetComponent<BallGrowConfirm>().OnGrowUp += OnBallGrow;
	}

    //=========================================================================
    private	void OnBallGrow()
    {
    	Refresh();
    }

    //=========================================================================
    private	void OnStuffUpdate( string k )
    {
    	Refresh();
    }
}
