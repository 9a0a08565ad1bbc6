/*
 * Drives the pre-fight ready dialog: it lays six ReadyBall slots around a dial, lets the player
 * pick a slot to open a ring of spare "waiter" balls, and starts a fight with the chosen balls.
 * Create wires the buttons and builds tower floors and loot signs, then RefreshBalls builds the
 * dial and the mode-specific layout and RefreshState fills scores, crit bonus and loot. Selecting
 * a ball plays the hide tweens, and their end callback spawns the waiters. Swaps, boosts, tower
 * moves and clear-info events re-run the refreshes. Most data is read from and written to the
 * PlayerInfo singleton, and the chosen lineup is cached in PlayerPrefs per level.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogReadyConfirm : DialogBase 
{
	/// <summary>
	/// Static hook raised with this dialog after the waiter balls have been spawned.
	/// </summary>
	public delegate void DgtShowBallWaiter( DialogReadyConfirm dlg );
	static public DgtShowBallWaiter OnStaticShowBallWaiter;
	/// <summary>
	/// Static hook raised with both balls after two ReadyBall objects report a swap.
	/// </summary>
	public delegate void DgtSwitchBall( ReadyBall b0, ReadyBall b1 );
	static public DgtSwitchBall OnStaticSwitchBall;
	
	public GameObject PrefabReadyBall;
	public GameObject PrefabDlgBoostConfirm;
	public GameObject PrefabDlgHeroFirstShow;
	public GameObject PrefabDlgLowConfirm;
	public GameObject PrefabDlgMsgBoxClear;
	public GameObject PrefabDlgTitleupConfirm;
	
	public GameObject PrefabTowerFloor;
	public GameObject RootTowerFloor;
	/// <summary>
	/// Vertical distance between neighbouring tower floors, also the step each floor tweens on go
	/// up or go down.
	/// </summary>
	public int FloorHeight = 120;
	/// <summary>
	/// Height of the visible tower window; floors above it are hidden and floors near its top are
	/// clipped in Update.
	/// </summary>
	public int TowerViewHight = 300;
	/// <summary>
	/// Overwritten in Create with the floor texture's pixel height; Update uses it as the clip band
	/// at both edges of the window.
	/// </summary>
	private int m_floor_tex_height = 100;
	/// <summary>
	/// Holds the UITexture child of each floor, not the floor itself; the parent carries the
	/// position and the TweenPosition.
	/// </summary>
	private List<GameObject> m_floors = new List<GameObject>();
	
	public GameObject AnchorDialCenter;
	
	public UIButtonMessage UIBtnMsgClose;
	public UIButtonMessage UIBtnMsgStart;
	public UIButtonMessage UIBtnMsgTowerRanking;
	public UIButtonMessage UIBtnMsgFightForClear;
	public UIButtonMessage UIBtnMsgClearForClear;
	public UIButtonMessage UIBtnMsgForceFightForClear;
	public UIButtonMessage UIBtnMsgForceClearForClear;
	
	public UILabel UILabelCritAdd0;
	public UILabel UILabelCritAdd1;
	
	public GameObject PrefabLootSign;
	public GameObject RootLoot;
	public UILabel UILabelLootMsg;
	
	public GameObject RootDialogLevel;
	public UILabel UILabelScoreRef;
	public UILabel UILabelScoreCurt;
	public UILabel UILabelRemainTimes;
	
	public GameObject RootDialogTower;
	public UILabel UILabelFreeCount;
	public UILabel UILabelForceCount;
	public UILabel UILabelNextReward;
	
	public GameObject RootTipLock;
	public UILabel UILabelTipLock;
	
	public GameObject RootVehicle;
	public GameObject RootExts;
	
	public GameObject PrefabLifeSign;
	public GameObject RootLifes;
	
	public GameObject RootTowerInfo;
	public UILabel UILabelTowerLevel;
	public UILabel UILabelTowerSpend;
	public GameObject RootNextInfo;
	public GameObject RootGoUp;
	public GameObject RootGoDown;
	
	public GameObject RootTowerForceCount;
	public UISprite[] UISpriteTitle;
	public UITweener[] TweenTitleUp;
	public UILabel UILabelTowerForceCount;
	public UILabel[] UILabelTowerForceSpend;
	public UIButtonMessage UIBtnMsgGoUp;
	public UIButtonMessage UIBtnMsgGoDown;
	public UIButtonMessage UIBtnMsgForceTower;
	
	public UILabel UILabelName;
	public UILabel UILabelMode;
	
	public UISprite UISpriteExt0;
	public UISprite UISpriteExt1;
	public UISprite UISpriteExt2;
	public UILabel UILableExt0;
	public UILabel UILableExt1;
	public UILabel UILableExt2;
	
	public UIButtonMessage UIBtnMsgBoost;
	public UIButtonMessage UIBtnMsgDefault;
	
	public UITexture UITextureHero;
	
	public UITweener[] TweenHidens;
	
	public AudioClip AudioClipShow;
	public AudioClip AudioClipHiden;
	
	/// <summary>
	/// Dial ball whose waiter ring is open; null when nothing is selected.
	/// </summary>
	private ReadyBall m_select_ball = null;
	
	/// <summary>
	/// Slot count used by GetBallAngle; RefreshBalls separately creates six balls with a literal
	/// count.
	/// </summary>
	private int m_ball_count = 6;
	private float m_ball_radius = 120f;
	private List<ReadyBall> m_balls = new List<ReadyBall>();

	public List<ReadyBall> Balls { get { return m_balls; } }
	
	private List<ReadyBall> m_waiter_balls = new List<ReadyBall>();

	public List<ReadyBall> WaiterBalls { get { return m_waiter_balls; } }
	
	/// <summary>
	/// One sign per loot entry of the level; the tower branch of RefreshState rewrites the first
	/// three.
	/// </summary>
	private List<UI_StuffUnit> m_loot_stuff = new List<UI_StuffUnit>();
	
	/// <summary>
	/// Builds the dialog once after instantiation. Each functionName string must match a method
	/// name in this class, because UIButtonMessage dispatches by name, so renaming a handler
	/// silently disconnects its button. Each call adds another set of floors and loot signs and
	/// another event subscription, while OnDestroy removes one subscription.
	/// </summary>
	public void Create()
	{
		UIBtnMsgStart.target = gameObject;
		UIBtnMsgStart.functionName = "OnClickStart";
		UIBtnMsgFightForClear.target = gameObject;
		UIBtnMsgFightForClear.functionName = "OnClickStart";
		UIBtnMsgClearForClear.target = gameObject;
		UIBtnMsgClearForClear.functionName = "OnClickClear";
		UIBtnMsgForceFightForClear.target = gameObject;
		UIBtnMsgForceFightForClear.functionName = "OnClickStart";
		UIBtnMsgForceClearForClear.target = gameObject;
		UIBtnMsgForceClearForClear.functionName = "OnClickClear";
		UIBtnMsgClose.target = gameObject;
		UIBtnMsgClose.functionName = "OnClickClose";
		UIBtnMsgBoost.target = gameObject;
		// Boost and Default stay hidden until the waiter ring opens, in OnHidensFinish.
		UIBtnMsgBoost.functionName = "OnClickBoost";		UIBtnMsgBoost.gameObject.SetActive( false );
		UIBtnMsgDefault.target = gameObject;
		UIBtnMsgDefault.functionName = "OnClickDefault";		UIBtnMsgDefault.gameObject.SetActive( false );
		UIBtnMsgGoUp.target = gameObject;
		UIBtnMsgGoUp.functionName = "OnClickGoUp";
		UIBtnMsgGoDown.target = gameObject;
		UIBtnMsgGoDown.functionName = "OnClickGoDown";
		UIBtnMsgForceTower.target = gameObject;
		UIBtnMsgForceTower.functionName = "OnClickForceTower";
		UIBtnMsgTowerRanking.target = gameObject;
		UIBtnMsgTowerRanking.functionName = "OnClickTowerRanking";
		
		// tower floor
		if( PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Tower )
		{
			// Creates one floor per TowerStarRequire entry.
			for( int i=0; i<WorldDB.TowerStarRequire.Length; i++ )
			{
				var floor = Common.CreateObject( PrefabTowerFloor, RootTowerFloor );
				// Floor i sits i floors up, with a depth between 0 and 1 that differs per floor.
				floor.transform.localPosition = new Vector3( 0f, i * FloorHeight, (float)i/(float)WorldDB.TowerStarRequire.Length );
				// Shifts the whole stack down by the current tower level, so the current floor
				// lands at y 0. With level 2 and FloorHeight 120, floor 0 sits at -240 and floor 2
				// at 0.
				floor.transform.localPosition -= new Vector3( 0f, (PlayerInfo.Instance.TowerInfos.TowerLevel) * (float)FloorHeight, 0f );
				var tex = floor.GetComponentInChildren<UITexture>();
				m_floor_tex_height = tex.mainTexture.height;
				// Starts hidden; Update turns on the floors that lie inside the view.
				tex.gameObject.SetActive( false );
				m_floors.Add( tex.gameObject );
			}
		}
		
		var level = PlayerInfo.Instance.CurLevel;
		// The rank key comes from the fractional part of LootBallStuffQA split into steps of 0.2.
		// For QA 2.5, the fraction is 0.5 and 0.5/0.2 truncates to 2, giving "UI_LootRank_2". The
		// integer part is the quality passed to each sign.
		UILabelLootMsg.text = Localization.instance.Get( "UI_LootRank_" + (int)( ( level.LootBallStuffQA - (int)level.LootBallStuffQA ) / 0.2f ) );
		
		// stuff unit
		for( int i=0; i<PlayerInfo.Instance.CurLevel.LootBallStuff.Length; i++ )
		{
			var lootObj = Common.CreateObject( PrefabLootSign, RootLoot );
			// Signs are laid out left to right, 80 units apart.
			lootObj.transform.localPosition = new Vector3( i * 80, 0, 0 );
			var stuffUnit = lootObj.GetComponent<UI_StuffUnit>();
			stuffUnit.Create( PlayerInfo.Instance.CurLevel.LootBallStuff[ i ], (int)level.LootBallStuffQA, 0 );
			m_loot_stuff.Add( stuffUnit );
		}
		
		// RefreshState reads m_balls, so the balls must be built first.
		RefreshBalls();
		RefreshState();
		
		// EVENT
		PlayerInfo.OnLevelClearInfoUpdate += OnLevelClearInfoUpdate;
	}	
	
	void OnDestroy()
	{
		// EVENT
		PlayerInfo.OnLevelClearInfoUpdate -= OnLevelClearInfoUpdate;
	}
	
	/// <summary>
	/// Each frame, clips every tower floor texture to the window from y 0 to TowerViewHight, so
	/// floors can scroll while their tweens run.
	/// </summary>
	public override void Update ()
	{
		base.Update ();
		
		// tower clip
		for( int i=0; i<m_floors.Count; i++ )
		{
			var parent = m_floors[i].transform.parent.gameObject;
			// A floor is off-screen once it has dropped a full texture height below 0 or has risen
			// past the window top.
			if( parent.transform.localPosition.y < -m_floor_tex_height || parent.transform.localPosition.y > TowerViewHight )
			{
				m_floors[i].SetActive( false );
				continue;
			}
			m_floors[i].SetActive( true );
			var tex = parent.GetComponentInChildren<UITexture>();
			var tex_rect = tex.uvRect;
			tex_rect.height = 1f;
			// Floor partly below the window bottom: the visible share is the part above 0. With y
			// -40 and a texture height of 100, height becomes 0.6 and the quad is scaled to 60.
			if( parent.transform.localPosition.y < 0 )
			{
				tex_rect.height = Mathf.Max( 0.01f, 1f - ( -parent.transform.localPosition.y ) / m_floor_tex_height );
				tex_rect.y = 1f - tex.uvRect.height;
				tex.transform.localScale = new Vector3( tex.transform.localScale.x, m_floor_tex_height * tex_rect.height, tex.transform.localScale.z );
				tex.transform.localPosition = new Vector3( 0f, m_floor_tex_height * tex_rect.y, 0f );
			}
			else if( parent.transform.localPosition.y > TowerViewHight - m_floor_tex_height )
			{
				// The 0.01 floor keeps the UV height and scale above zero at the edge.
				tex_rect.height = Mathf.Max( 0.01f, 1f - ( parent.transform.localPosition.y - ( TowerViewHight - m_floor_tex_height ) ) / m_floor_tex_height );
				tex_rect.y = 0f;
				tex.transform.localScale = new Vector3( tex.transform.localScale.x, m_floor_tex_height * tex_rect.height, tex.transform.localScale.z ); 
				tex.transform.localPosition = new Vector3( 0f, 0f, 0f );
			}
			else
			{
				tex_rect.height = 1f;
				tex_rect.y = 0f;
				tex.transform.localScale = new Vector3( tex.transform.localScale.x, m_floor_tex_height, tex.transform.localScale.z ); 
				tex.transform.localPosition = Vector3.zero;
			}
			
			// The rect is a struct copy, so it has to be written back for the changes to apply.
			tex.uvRect = tex_rect;
		}
	}
	
	/// <summary>
	/// Spreads m_ball_count slots evenly around the circle, measured clockwise from straight up.
	/// For an even count, the slots are shifted by half a step, so none sits exactly at the top.
	/// With 6, each step is π/3, and slot 0 is at -π/6.
	/// </summary>
	public float GetBallAngle( int idx )
	{
		float rad_each = ( 2.0f * Mathf.PI ) / m_ball_count;
		return rad_each * (float)( idx - ( 1 - m_ball_count % 2 ) * 0.5f );
	}
	
	public Vector3 GetBallPos( int idx )
	{
		float angle = GetBallAngle( idx );
		// Sin for x and cos for y put angle 0 at the top, with radius 120. Slot 0 of 6 lands near
		// (-60, 104).
		return new Vector3( Mathf.Sin( angle ) * m_ball_radius, Mathf.Cos( angle ) * m_ball_radius ,0 );
	}
	
	/// <summary>
	/// Fans the waiters over 0.8π starting at π/4, in sixths of that span. Index 0 is at 45°, and
	/// index 6 would be at 189°.
	/// </summary>
	public float GetWaiterBallAngle( int idx )
	{
		return Mathf.PI * 0.25f + Mathf.PI * 0.8f * ( idx / 6.0f );
	}
	
	public Vector3 GetWaiterBallPos( int idx )
	{
		// The outer ring radius of 240 is twice the dial radius, so waiters sit outside the dial
		// balls.
		float radius = 240f;
		float angle = GetWaiterBallAngle( idx );
		return new Vector3( Mathf.Sin( angle ) * radius, Mathf.Cos( angle ) * radius, 0 );
	}
	
	/// <summary>
	/// Derives the crit bonus from the lowest rank among Item and Effect balls on the dial; Lock
	/// balls are skipped. A lowest rank of 3 gives (3-1)*0.1 = 0.2, and rank 1 gives 0.
	/// </summary>
	public float GetCritAdd()
	{
		int min = int.MaxValue;
		foreach( var ball in m_balls )
		{
			if( ball.BMode == Ball.BallMode.Item )
				min = Mathf.Min( min, PlayerInfo.Instance.ItemBallRanks[ball.BallSubType] ); 
			if( ball.BMode == Ball.BallMode.Effect )
				min = Mathf.Min( min, PlayerInfo.Instance.EffectBallRanks[ball.BallSubType] ); 
		}
		return ( min - 1 ) * 0.1f;
	}
	
	/// <summary>
	/// Converts the dial's Item and Effect balls back to their enum types, and scales the fight
	/// score for the current vehicle by FightScoreBias.
	/// </summary>
	public int GetScoreCurt()
	{
		var itList = new List<Ball.ItemBallType>();
		var efList = new List<Ball.EffectBallType>();
		foreach( var ball in m_balls )
		{
			if( ball.BMode == Ball.BallMode.Item )
				itList.Add( (Ball.ItemBallType)ball.BallSubType ); 
			if( ball.BMode == Ball.BallMode.Effect )
				efList.Add( (Ball.EffectBallType)ball.BallSubType ); 
		}
		return (int)( PlayerInfo.Instance.GetFightScore( itList, efList, PlayerInfo.Instance.CurVehicle ) * WorldDB.FightScoreBias );
	}
	
	/// <summary>
	/// Refreshes the labels that depend on the current lineup or level: crit bonus, reference and
	/// current score, strength cost and boss attempts, and loot signs.
	/// </summary>
	private void RefreshState()
	{
		float critAdd = GetCritAdd();
		// Turns the bonus back into a rank count for the first label. 0.2 gives 0.2/0.1+1 = 3, and
		// the second label shows it as a percent, 20.
		UILabelCritAdd0.text = StringHelper.ParseKeyString( Localization.instance.Get("CritAdd_0"), ( (int)( critAdd  / 0.1f + 1 ) ).ToString() );
		UILabelCritAdd1.text = StringHelper.ParseKeyString( Localization.instance.Get("CritAdd_1"), ( (int)( critAdd * 100 ) ).ToString() );
		// Both labels hide when the bonus is 0, that is, when the lowest rank is 1.
		UILabelCritAdd0.gameObject.SetActive( critAdd > 0 );
		UILabelCritAdd1.gameObject.SetActive( critAdd > 0 );
		
		if( PlayerInfo.Instance.CurLevel.Mode != WorldDB.LevelMode.Tower )
		{
			var refScore = PlayerInfo.Instance.CurLevel.RefScore;
			var curtScore = GetScoreCurt();
			UILabelScoreRef.text = StringHelper.ParseKeyString( Localization.instance.Get("UI_RefScore"), refScore.ToString() );
			UILabelScoreRef.color = Color.black;
			// Red when the lineup scores below the reference, green when it beats the reference by
			// more than 200, otherwise black. With a reference of 1000, 1250 is green and 1150 is
			// black.
			UILabelScoreCurt.color = refScore > curtScore ? new Color( 0.7f, 0, 0) : ( ( curtScore - refScore ) > 200 ? new Color( 0, 0.7f, 0) : Color.black );
			UILabelScoreCurt.text = StringHelper.ParseKeyString( Localization.instance.Get("UI_CurtScore"), curtScore.ToString() );
			
			var count = PlayerInfo.Instance.GetLevelClearCount( PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key );
			UILabelRemainTimes.text = StringHelper.ParseKeyString( Localization.instance.Get("UI_VehicleStrSpend"), PlayerInfo.Instance.CurLevel.StrSpend.ToString() );
			if( PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Boss )
				UILabelRemainTimes.text += " " + StringHelper.ParseKeyString( Localization.instance.Get("UI_LevelRemainTimes"), Mathf.Max( 0, WorldDB.BossDayClears - count ).ToString() + "/" + WorldDB.BossDayClears.ToString() );
			UILabelRemainTimes.gameObject.SetActive( true );
		}
		
		var level = PlayerInfo.Instance.CurLevel;
		if( PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Tower )
		{
			UILabelLootMsg.gameObject.SetActive( false );
			
			// Loot quality per tower level; the integer part is the sign's quality, and TowerLevel
			// indexes this table directly.
			float[] stuff_qa = new float[]{ 1.5f, 1.5f, 1.5f, 1.5f, 2.5f, 2.5f, 2.5f, 2.5f, 3.5f, 3.5f, 3.5f, 3.5f, 4.5f, 4.5f, 4.5f, 4.5f, };
			// The boost item rotates through the vehicle list by tower level. With 5 vehicles,
			// level 7 uses vehicle index 2.
			string boostItemKey = VehicleDB.BoostKey + "" + VehicleDB.Instance.Vehicles[ PlayerInfo.Instance.TowerInfos.TowerLevel % VehicleDB.Instance.Vehicles.Count ].Key;
			// Rewrites the level's own loot data as well as the signs; this needs at least three
			// loot entries and three signs created in Create.
			level.LootBallStuff[0] = boostItemKey;
			level.LootBallStuff[1] = VehicleDB.StuffKey;
			level.LootBallStuff[2] = VehicleDB.StuffKey;
			level.LootBallStuffQA = stuff_qa[ PlayerInfo.Instance.TowerInfos.TowerLevel ];
			m_loot_stuff[0].Create( boostItemKey, 0, 0 );
			m_loot_stuff[1].Create( VehicleDB.StuffKey, (int)stuff_qa[ PlayerInfo.Instance.TowerInfos.TowerLevel ], 0 );
			m_loot_stuff[2].Create( VehicleDB.StuffKey, (int)stuff_qa[ PlayerInfo.Instance.TowerInfos.TowerLevel ], 0 );
		}
		else
		{
			// Same rank key as in Create, recomputed because LootBallStuffQA may have changed.
			UILabelLootMsg.text = Localization.instance.Get( "UI_LootRank_" + (int)( ( level.LootBallStuffQA - (int)level.LootBallStuffQA ) / 0.2f ) );
			for( int i=0; i<m_loot_stuff.Count; i++ )
			{
				var stuffUnit = m_loot_stuff[ i ];
				stuffUnit.Create( PlayerInfo.Instance.CurLevel.LootBallStuff[ i ], (int)level.LootBallStuffQA, 0 );
			}
		}
	}
	
	/// <summary>
	/// PlayerPrefs key for the cached lineup of the current level. StartFight builds the same
	/// string inline, so both must stay in step.
	/// </summary>
	private string GetCacheKey()
	{
		string key = "CacheBalls_";
		key += PlayerInfo.Instance.CurLevel.Parent.Key + "_";
		key += PlayerInfo.Instance.CurLevel.Key;
		return key;
	}
	
	/// <summary>
	/// Rebuilds the six dial balls and switches the dialog between level and tower layout,
	/// including which start, clear and force buttons are visible.
	/// </summary>
	private void RefreshBalls()
	{
		// exts
		var levelMake = PlayerInfo.Instance.GetLevelClearMask( PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key );
		// Any set bit in the clear mask lights the first star.
		UISpriteExt0.spriteName = ( levelMake == 0 ) ? "StarDark" : "Star3";
		UILableExt0.color = ( levelMake == 0 ) ? new Color( 0.75f, 0.75f, 0.75f ) : new Color( 1.0f, 0.8f, 0f );
		
		for( int i=0; i<PlayerInfo.Instance.CurLevel.Exts.Length; i++ )
		{
			var ext = PlayerInfo.Instance.CurLevel.Exts[i];
			// Extra objective i uses mask bit i+1; bit 0 is not tested here.
			var localMask = ( ( levelMake & ( 1 << (i+1) ) ) == 0 ) ? false : true;
			// Only two labels exist: index 0 uses the first, and every later index writes to the
			// second.
			var label = ( i == 0 ) ? UILableExt1 : UILableExt2;
			label.text = WorldDB.GetExtTextDescrib( ext );
			label.color = localMask ? new Color( 1.0f, 0.8f, 0f ) : new Color( 0.75f, 0.75f, 0.75f );
			var stare = ( i == 0 ) ? UISpriteExt1 : UISpriteExt2;
			stare.spriteName = localMask ? "Star3" : "StarDark";
		}
		
		// destroys
		foreach( var ball in m_balls )
		{
			// Old balls are destroyed before the rebuild, so repeated refreshes do not stack balls
			// on the dial.
			DestroyObject( ball.gameObject );
		}
		m_balls.Clear();
		
		var itList = new List<Ball.ItemBallType>();
		var efList = new List<Ball.EffectBallType>();
		
		var cache_ball_key = GetCacheKey();
		// A cached lineup always holds three item and three effect types, matching what StartFight
		// writes.
		if( PlayerPrefs.HasKey( cache_ball_key ) )
		{
			for( int i=0; i<3; i++ )
			{
				var itType = (Ball.ItemBallType)PlayerPrefs.GetInt( cache_ball_key + "_I" + i.ToString() );
				var efType = (Ball.EffectBallType)PlayerPrefs.GetInt( cache_ball_key + "_E" + i.ToString() );
				itList.Add( itType );
				efList.Add( efType );
			}
		}
		else
		{
			// load itemballs
			foreach( var ball in PlayerInfo.Instance.CurLevel.ItemBalls )
			{
				// Sentinel entries are dropped, so the lists hold only real balls.
				if( ball != Ball.NoItemBall )
				{
					itList.Add( ball );
				}
			}
			
			// load efballs
			foreach( var ball in PlayerInfo.Instance.CurLevel.EffectBalls )
			{
				if( ball != Ball.NoEffectBall )
				{
					efList.Add( ball );
				}
			}
		}
		
		// The dial alternates item and effect slots, starting with whichever list is at least as
		// long. With 3 items and 2 effects, slots 0, 2 and 4 are items, slots 1 and 3 are effects,
		// and slot 5 becomes a Lock ball.
		var itFirst = itList.Count >= efList.Count;
		
		var itIdx = 0;
		var efIdx = 0;
		for( int i=0; i<6; i++ )
		{
			// create ball
			var objBall = (GameObject)GameObject.Instantiate( PrefabReadyBall );
			objBall.transform.parent = AnchorDialCenter.transform;
			objBall.transform.localScale = Vector3.one;
			objBall.transform.localPosition = GetBallPos( i );
			var ball = objBall.GetComponent<ReadyBall>();
			// The ball's swap and select events drive the waiter ring and the refreshes.
			ball.OnSwap += OnBallSwap;
			ball.OnSelect += OnBallSelect;
			m_balls.Add( ball );
			
			// create item ball or effect ball
			if( itFirst )
			{
				if( itIdx < itList.Count )
				{
					// The rank is the player's rank for that type, capped by the level's
					// MaxBallRank.
					objBall.GetComponent<ReadyBall>().Create( Ball.BallMode.Item, (int)itList[itIdx], Mathf.Min( PlayerInfo.Instance.ItemBallRanks[(int)itList[itIdx]], PlayerInfo.Instance.CurLevel.MaxBallRank ) );
				}
				else
				{
					objBall.GetComponent<ReadyBall>().Create( Ball.BallMode.Lock, 0, 1 );
				}
				itIdx ++;
			}
			else
			{
				if( efIdx < efList.Count )
				{
					objBall.GetComponent<ReadyBall>().Create( Ball.BallMode.Effect, (int)efList[efIdx], Mathf.Min( PlayerInfo.Instance.EffectBallRanks[(int)efList[efIdx]], PlayerInfo.Instance.CurLevel.MaxBallRank ) );
				}
				else
				{
					objBall.GetComponent<ReadyBall>().Create( Ball.BallMode.Lock, 0, 1 );
				}
				efIdx ++;
			}
			itFirst = !itFirst;
		}
		
		if( PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Tower )
		{
			RootDialogLevel.SetActive( false );
			RootDialogTower.SetActive( true );
			RootLoot.SetActive( true );
			RootVehicle.SetActive( false );
			RootTowerForceCount.SetActive( true );
			// Remaining paid attempts, clamped at 0.
			UILabelTowerForceCount.text = StringHelper.ParseKeyString( Localization.instance.Get("UI_Tower_ForceCount"), Mathf.Max( 0, PlayerInfo.Instance.TowerMaxForceCount - PlayerInfo.Instance.TowerInfos.ForceCount ).ToString() );
			// The next reward is the next force multiplier times 10, capped at TowerMaxForceCount.
			// With ForceCount 2 and a max of 5, it shows 30. This matches the TowerLootBias set in
			// OnClickForceTower.
			UILabelNextReward.text = StringHelper.ParseKeyString( Localization.instance.Get("UI_Tower_NextReward"), ( Mathf.Min( PlayerInfo.Instance.TowerMaxForceCount, PlayerInfo.Instance.TowerInfos.ForceCount + 1 ) * 10 ).ToString() );
			// Shown only after the free runs are used up.
			UILabelNextReward.gameObject.SetActive( PlayerInfo.Instance.TowerInfos.FreeCount == 0 );
		}
		else
		{
			RootDialogLevel.SetActive( true );
			RootLoot.SetActive( PlayerInfo.Instance.CurLevel.LootBallStuff.Length != 0 );
			RootTowerForceCount.SetActive( false );
			RootDialogTower.SetActive( false );
			RootVehicle.SetActive( true );
		}
		
		// The icon path is built from the current vehicle key in both the folder and the file
		// name.
		UnityEngine.Object textureHero = Resources.Load("Vehicle/" + PlayerInfo.Instance.CurVehicle + "/Icon_" + PlayerInfo.Instance.CurVehicle );
		UITextureHero.mainTexture = (Texture)textureHero;
		UITextureHero.MakePixelPerfect();
		
		UILabelMode.text = Localization.instance.Get("Fight_" + PlayerInfo.Instance.CurLevel.Mode.ToString() );
		
		RootExts.SetActive( PlayerInfo.Instance.CurLevel.Mode != WorldDB.LevelMode.Tower );
		RootTowerInfo.SetActive( PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Tower );
		
		if( PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Tower )
		{
			// Offers going up when the current level is a valid index and either enough stars are
			// collected for it or a higher level has already been reached.
			var trigger_title_up = PlayerInfo.Instance.TowerInfos.TowerLevel < WorldDB.TowerStarRequire.Length && ( PlayerInfo.Instance.TowerInfos.StarCount >= WorldDB.TowerStarRequire[ PlayerInfo.Instance.TowerInfos.TowerLevel ] || PlayerInfo.Instance.TowerInfos.TowerLevel < PlayerInfo.Instance.TowerInfos.TowerLevelMax );
		
			UILabelTowerLevel.text = StringHelper.ParseKeyString( Localization.instance.Get("UI_TowerLevel"), ( PlayerInfo.Instance.TowerInfos.TowerLevel + 1 ).ToString() );
			UILabelFreeCount.text = StringHelper.ParseKeyString( Localization.instance.Get("UI_Tower_Free"), PlayerInfo.Instance.TowerInfos.FreeCount.ToString() );
			
			foreach( var spSprite in UISpriteTitle )
			{
				spSprite.spriteName = "Title_" + PlayerInfo.Instance.TowerInfos.TowerLevelMax.ToString();
				spSprite.MakePixelPerfect();
			}
			foreach( var lbForceSpend in UILabelTowerForceSpend )
			{
				lbForceSpend.text = WorldCfg.Inst.GetForceTowerSpend().ToString();
			}
			
			// With no free runs left, the force variants of the buttons replace the normal ones.
			// trigger_title_up chooses between the plain button and the clear/fight pair in both
			// cases.
			if( PlayerInfo.Instance.TowerInfos.FreeCount <= 0 )
			{
				if( trigger_title_up )
				{
					UIBtnMsgForceTower.gameObject.SetActive( false );
					UIBtnMsgForceClearForClear.gameObject.SetActive( true );
					UIBtnMsgForceFightForClear.gameObject.SetActive( true );
				}
				else
				{
					UIBtnMsgForceTower.gameObject.SetActive( true );
					UIBtnMsgForceClearForClear.gameObject.SetActive( false );
					UIBtnMsgForceFightForClear.gameObject.SetActive( false );
				}
				
				UIBtnMsgStart.gameObject.SetActive( false );
				UIBtnMsgClearForClear.gameObject.SetActive( false );
				UIBtnMsgFightForClear.gameObject.SetActive( false );
			}
			else
			{
				if( trigger_title_up )
				{
					UIBtnMsgStart.gameObject.SetActive( false );
					UIBtnMsgClearForClear.gameObject.SetActive( true );
					UIBtnMsgFightForClear.gameObject.SetActive( true );
				}
				else
				{
					UIBtnMsgStart.gameObject.SetActive( true );
					UIBtnMsgClearForClear.gameObject.SetActive( false );
					UIBtnMsgFightForClear.gameObject.SetActive( false );
				}
				
				UIBtnMsgForceTower.gameObject.SetActive( false );
				UIBtnMsgForceClearForClear.gameObject.SetActive( false );
				UIBtnMsgForceFightForClear.gameObject.SetActive( false );
			}
			
			// On the top floor, only going down is offered.
			if( PlayerInfo.Instance.TowerInfos.TowerLevel >= WorldDB.TowerStarRequire.Length - 1 )
			{
				RootNextInfo.SetActive( false );
				RootGoUp.SetActive( false );
				RootGoDown.SetActive( true );
			}
			else
			{
				// The next-floor hint shows only on the highest reached floor while stars are
				// still short.
				RootNextInfo.SetActive( ( PlayerInfo.Instance.TowerInfos.StarCount < WorldDB.TowerStarRequire[ PlayerInfo.Instance.TowerInfos.TowerLevel ] ) && PlayerInfo.Instance.TowerInfos.TowerLevel == PlayerInfo.Instance.TowerInfos.TowerLevelMax );
				RootGoUp.SetActive( trigger_title_up );
				RootGoDown.SetActive( PlayerInfo.Instance.TowerInfos.TowerLevel > 0 );
				// Stars still needed for this floor, clamped at 0.
				UILabelTowerSpend.text = Mathf.Max( 0, WorldDB.TowerStarRequire[ PlayerInfo.Instance.TowerInfos.TowerLevel ]  - PlayerInfo.Instance.TowerInfos.StarCount ).ToString();
			}
			
			UILabelName.text = string.Empty; 
		}
		else
		{
			// The name is the localized city plus the level's 1-based position in its city.
			UILabelName.text = Localization.instance.Get("City_" + PlayerInfo.Instance.CurCity.Key ) + " " + ( PlayerInfo.Instance.CurCity.Levels.IndexOf( PlayerInfo.Instance.CurLevel ) + 1 );
			// An uncleared level offers only Start; a cleared one offers Clear and Fight.
			if( PlayerInfo.Instance.GetLevelClearMask( PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key ) == 0 )
			{
				UIBtnMsgStart.gameObject.SetActive( true );
				UIBtnMsgClearForClear.gameObject.SetActive( false );
				UIBtnMsgFightForClear.gameObject.SetActive( false );
			}
			else
			{
				UIBtnMsgStart.gameObject.SetActive( false );
				UIBtnMsgClearForClear.gameObject.SetActive( true );
				UIBtnMsgFightForClear.gameObject.SetActive( true );
			}
			
			UIBtnMsgForceTower.gameObject.SetActive( false );
			UIBtnMsgForceClearForClear.gameObject.SetActive( false );
			UIBtnMsgForceFightForClear.gameObject.SetActive( false );
		}
	}
	
	/// <summary>
	/// Plays the hide tweens forward. The last tween whose object is active in the hierarchy gets
	/// OnHidensFinish, so the waiters appear only after the hide animation.
	/// </summary>
	private void ShowBallWaiter()
	{
		UITweener find = null;
		foreach( var spTween in TweenHidens )
		{
			spTween.enabled = true;
			spTween.Play( true );
			if( spTween.gameObject.activeInHierarchy ) find = spTween;
		}
		find.onFinished = OnHidensFinish;
		
		if( AudioClipShow != null )
		{
			AudioManager.Instance.Play( AudioClipShow, false, false, 1.0f );
		}
	}
	
	/// <summary>
	/// Closes the ring: reverses the hide tweens, sends each waiter off and drops them from the
	/// list, and hides Boost and Default again.
	/// </summary>
	private void HideBallWaiter()
	{
		RootTipLock.gameObject.SetActive( false );
		foreach( var spTween in TweenHidens )
		{
			spTween.enabled = true;
			spTween.Play( false );
		}
		foreach( var spWaiterBall in m_waiter_balls )
		{
			spWaiterBall.Leave();
		}
		m_waiter_balls.Clear();
		UIBtnMsgBoost.gameObject.SetActive( false );
		UIBtnMsgDefault.gameObject.SetActive( false );
		if( AudioClipHiden != null )
		{
			AudioManager.Instance.Play( AudioClipHiden, false, false, 1.0f );
		}
	}
	
	/// <summary>
	/// End callback of the hide tween. It clears onFinished in both paths, so one show produces one
	/// spawn. If the selection was cleared before the tween ended, nothing is spawned.
	/// </summary>
	private void OnHidensFinish( UITweener tween )
	{
		if( null == m_select_ball )
		{
			tween.onFinished = null;
			return;
		}
		
		// check lock
		RootTipLock.gameObject.SetActive( PlayerInfo.Instance.GetLevelClearMask( PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key ) == 0 );
		
		tween.onFinished = null;
		var lockHero = false;
		var lockMode = false;
		if( null != m_select_ball )
		{
			// Locked when this ball's hero unlock entry points at exactly this city and level.
			lockHero = LocalDataProvoider.HeroUnlockInfos.ContainsKey( m_select_ball.BallKey ) && LocalDataProvoider.HeroUnlockInfos[ m_select_ball.BallKey ].City == PlayerInfo.Instance.CurCity.Key && LocalDataProvoider.HeroUnlockInfos[ m_select_ball.BallKey ].Level == PlayerInfo.Instance.CurLevel.Key;
			// Normal levels lock swapping until the level has been cleared once.
			lockMode = PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Normal && PlayerInfo.Instance.GetLevelClearMask( PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key ) == 0;
		}
		
		if( lockHero )
		{
			UILabelTipLock.text = Localization.instance.Get("UI_BallLockHero");
		}
		else if( lockMode )
		{
			UILabelTipLock.text = Localization.instance.Get("UI_BallLockMode");
		}
		var isLock = lockHero || lockMode;
		
		RootTipLock.SetActive( isLock );
		
		// all ball
		var ball_idx = 0;
		var waiter_idx = 0;
		// Tries subtypes 0 to 8 of the selected ball's mode.
		for( ; ball_idx<9; ball_idx++ )
		{
			// check can show
			var canShow = true;
			foreach( var spBall in m_balls )
			{
				// If the selection is cleared before the tween ends, the method returns early
				// above, so m_select_ball is set here.
				if( spBall.BMode == m_select_ball.BMode && spBall.BallSubType == ball_idx )
				{
					canShow = false;
					break;
				}
			}
			
			// Types already on the dial are skipped, and waiter_idx advances only for shown balls,
			// so the ring stays packed.
			if( !canShow ) continue;
			
			var waiter_obj = (GameObject)GameObject.Instantiate( PrefabReadyBall );
			waiter_obj.transform.parent = AnchorDialCenter.transform;
			waiter_obj.transform.localScale = Vector3.one;
			waiter_obj.transform.localPosition = GetWaiterBallPos( waiter_idx );
			var spWaiterBall = waiter_obj.GetComponent<ReadyBall>();
			// A locked waiter gets the same lock state as the tip.
			spWaiterBall.Locked = isLock;
			m_waiter_balls.Add( spWaiterBall );
			
			// create item ball or effect ball
			if( m_select_ball.BMode == Ball.BallMode.Item )
			{
				// A type the player has not unlocked, checked by its enum name, shows as a Lock
				// ball.
				if( ball_idx < 9 &&
				   PlayerInfo.Instance.UnlockHeroInfos.ContainsKey( ( (Ball.ItemBallType)ball_idx ).ToString() ) )
				{
					waiter_obj.GetComponent<ReadyBall>().Create( Ball.BallMode.Item, ball_idx, Mathf.Min( PlayerInfo.Instance.ItemBallRanks[ ball_idx ], PlayerInfo.Instance.CurLevel.MaxBallRank ) );
				}
				else
				{
					waiter_obj.GetComponent<ReadyBall>().Create( Ball.BallMode.Lock, 0, 1 );
				}
			}
			else
			{
				if( ball_idx < 9 &&
				   PlayerInfo.Instance.UnlockHeroInfos.ContainsKey( ( (Ball.EffectBallType)ball_idx ).ToString() ) )
				{
					waiter_obj.GetComponent<ReadyBall>().Create( Ball.BallMode.Effect, ball_idx, Mathf.Min( PlayerInfo.Instance.EffectBallRanks[ ball_idx ], PlayerInfo.Instance.CurLevel.MaxBallRank ) );
				}
				else
				{
					waiter_obj.GetComponent<ReadyBall>().Create( Ball.BallMode.Lock, 0, 1 );
				}
			}
			waiter_idx ++;
		}
		
		// Boost only appears when boost heroes are unlocked; its tweens are reset before playing
		// so they restart from the start.
		UIBtnMsgBoost.gameObject.SetActive( PlayerInfo.Instance.IsBoostHeroUnlock );
		foreach( var spTween in UIBtnMsgBoost.gameObject.GetComponentsInChildren<UITweener>() )
		{
			spTween.enabled = true;
			spTween.Reset();
			spTween.Play( true );
		}
		
		UIBtnMsgDefault.gameObject.SetActive( true );
		foreach( var spTween in UIBtnMsgDefault.gameObject.GetComponentsInChildren<UITweener>() )
		{
			spTween.enabled = true;
			spTween.Reset();
			spTween.Play( true );
		}
		
		if( null != OnStaticShowBallWaiter )
		{
			OnStaticShowBallWaiter( this );
		}
	}
	
	/// <summary>
	/// Without boost heroes unlocked, selecting a ball opens the partner intro instead of the ring
	/// and deselects the ball at once. Otherwise, selecting opens the ring and deselecting closes
	/// it.
	/// </summary>
	void OnBallSelect( ReadyBall rb, bool v )
	{
		// 检测是否已经解锁协作
		if( !PlayerInfo.Instance.IsBoostHeroUnlock )
		{
			// 显示添加信息
			if( v )
			{
				var dlgHeroFrist = Common.CreateObject( PrefabDlgHeroFirstShow, gameObject );
				PartnerDB.Partner partner = null;
				if( rb.BMode == Ball.BallMode.Item ) partner = PartnerDB.Instance.FindPartnerByItemBall( (Ball.ItemBallType)rb.BallSubType );
				else partner = PartnerDB.Instance.FindPartnerByEffectBall( (Ball.EffectBallType)rb.BallSubType );
				dlgHeroFrist.GetComponent<UI_HeroFirstShow>().Create( partner );
				rb.Select( false );
			}
		}
		else
		{
			if( v )
			{
				m_select_ball = rb;
				ShowBallWaiter();
			}
			else
			{
				m_select_ball = null;
				HideBallWaiter();
			}
		}
	}
	
	/// <summary>
	/// After two balls swap, the ring closes, the labels are recalculated for the new lineup, and
	/// the static hook is notified.
	/// </summary>
	void OnBallSwap( ReadyBall self, ReadyBall other )
	{
		// restore
		HideBallWaiter();
		
		// RefreshState
		RefreshState();
		
		// callback
		if( null != OnStaticSwitchBall )
		{
			OnStaticSwitchBall( self, other );
		}
	}
	
	/// <summary>
	/// Opens the clear box; when it reports a clear, OnDoClear rebuilds the dial.
	/// </summary>
	void OnClickClear()
	{
		var dlg = Common.CreateObject( PrefabDlgMsgBoxClear, gameObject );
		dlg.GetComponent<UI_MsgBoxClear>().OnDoClear += OnDoClear;
		dlg.GetComponent<UI_MsgBoxClear>().Create( PlayerInfo.Instance.CurLevel );
	}
	
	/// <summary>
	/// Same flow as OnClickClear; no button in Create is wired to this name.
	/// </summary>
	void OnConfirmForceClear()
	{
		var dlg = Common.CreateObject( PrefabDlgMsgBoxClear, gameObject );
		dlg.GetComponent<UI_MsgBoxClear>().OnDoClear += OnDoClear;
		dlg.GetComponent<UI_MsgBoxClear>().Create( PlayerInfo.Instance.CurLevel );
	}
	
	void OnDoClear( UI_MsgBoxClear self )
	{
		RefreshBalls();
	}
	
	/// <summary>
	/// Runs in this order: strength check, boss attempt check, then the low-score prompt, then the
	/// fight. Each failing step stops here.
	/// </summary>
	void OnClickStart()
	{
		// check remain str
		var strSpend = PlayerInfo.Instance.CurLevel.StrSpend;
		var remainStr = PlayerInfo.Instance.RemainStr;
		// Equal strength is enough; only a negative remainder is refused.
		if( remainStr - strSpend < 0 )
		{
			SceneWorld.Instance.PupopStrLeak();
			return;
		}
		
		// check Count
		if( PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Boss )
		{
			var count = PlayerInfo.Instance.GetLevelClearCount( PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key );
			var resetCount = PlayerInfo.Instance.GetLevelClearResetCount( PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key );
			// Once the daily clears are used up, the player can pay to reset them. The cost grows
			// with resetCount through GetLevelResetSpend.
			if( count >= WorldDB.BossDayClears )
			{
				// spend confirm
				var confirm_spend = SceneWorld.Instance.PupopSpendConfirm( StringHelper.ParseKeyString( Localization.instance.Get("UI_LackClears"), resetCount.ToString() ), "CP", WorldDB.GetLevelResetSpend( resetCount ), gameObject );
				confirm_spend.OnConfirm = OnConfirmResetClearCount;
				return;
			}
		}
		
		// score confirm
		bool low_score = false;
		
		// tower mode forcechance to zero
		if( PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Tower )
		{
			// Tower runs started this way reset the force count and skip the score check.
			PlayerInfo.Instance.SetTowerForceCount( 0 );
		}
		else
		{
			var refScore = PlayerInfo.Instance.CurLevel.RefScore;
			var curtScore = GetScoreCurt();
			low_score = refScore > curtScore;
		}
		
		if( low_score )
		{
				// A low score asks for confirmation first; OK goes through OnForceFight.
				var dlg = Common.CreateObject( PrefabDlgLowConfirm, gameObject );
				dlg.GetComponent<DialogBallLowConfirm>().Create();
				dlg.GetComponent<DialogBallLowConfirm>().OnOK += OnForceFight;
			return;
		}
		
		StartFight();
	}
	
	/// <summary>
	/// Resets today's clears, counts one more reset, then runs OnClickStart again, which now passes
	/// the attempt check.
	/// </summary>
	void OnConfirmResetClearCount()
	{
		// clear and spend
		PlayerInfo.Instance.UpdateLevelClearCount( PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key, 0 );
		PlayerInfo.Instance.UpdateLevelResetCount( PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key, PlayerInfo.Instance.GetLevelClearResetCount( PlayerInfo.Instance.CurCity.Key, PlayerInfo.Instance.CurLevel.Key ) + 1 );
		
		// continue fight
		OnClickStart();
	}
	
	void OnForceFight()
	{
		// lowconfirm
		PlayerPrefs.SetInt( "BallLowConfirm_" + PlayerInfo.Instance.CurCity.Key, 1 );
		
		// fight
		StartFight();
	}
	
	/// <summary>
	/// Hands the dial lineup to PlayerInfo, caches it, and loads the fight scene.
	/// </summary>
	void StartFight()
	{
		// save fight info
		var itList = new List<Ball.ItemBallType>();
		var efList = new List<Ball.EffectBallType>();
		foreach( var spBall in m_balls )
		{
			if( spBall.BMode == Ball.BallMode.Item )
				itList.Add( (Ball.ItemBallType)spBall.BallSubType ); 
			if( spBall.BMode == Ball.BallMode.Effect )
				efList.Add( (Ball.EffectBallType)spBall.BallSubType ); 
		}
		PlayerInfo.Instance.CurItemBalls = itList;
		PlayerInfo.Instance.CurEffectBalls = efList;
		
		// cache this
		if( itList.Count == 3 && efList.Count == 3 )
		{
			string cache_ball_key = "CacheBalls_";
			cache_ball_key += PlayerInfo.Instance.CurLevel.Parent.Key + "_";
			cache_ball_key += PlayerInfo.Instance.CurLevel.Key;
			// The flag value marks that the key exists; RefreshBalls tests only HasKey.
			PlayerPrefs.SetInt( cache_ball_key, 1 );
			for( int i=0; i<3; i++ )
			{
				PlayerPrefs.SetInt( cache_ball_key + "_I" + i.ToString() , (int)itList[i] );
				PlayerPrefs.SetInt( cache_ball_key + "_E" + i.ToString() , (int)efList[i] );
			}
		}
		
		// start
		 Common.Instance.LoadSceneTranslate("fight");
	}
	
	/// <summary>
	/// Opens the grow dialog for the partner behind the selected ball; a grow-up re-reads the ranks
	/// through OnBallBoost.
	/// </summary>
	void OnClickBoost()
	{
		if( null != m_select_ball )
		{
			var dlg_boost_confirm = Common.CreateObject( PrefabDlgBoostConfirm, gameObject );
			PartnerDB.Partner partner = null;
			if( m_select_ball.BMode == Ball.BallMode.Item ) partner = PartnerDB.Instance.FindPartnerByItemBall( (Ball.ItemBallType)m_select_ball.BallSubType );
			else partner = PartnerDB.Instance.FindPartnerByEffectBall( (Ball.EffectBallType)m_select_ball.BallSubType );
			dlg_boost_confirm.GetComponent<BallGrowConfirm>().OnGrowUp += OnBallBoost;
			dlg_boost_confirm.GetComponent<BallGrowConfirm>().Create( partner );
			m_select_ball.Select( false );
		}
	}
	
	/// <summary>
	/// Deleting the cache key makes RefreshBalls fall back to the level's default balls. The level
	/// defaults are also prepended to PlayerInfo's current lists.
	/// </summary>
	void OnClickDefault()
	{
		// clear cache
		HideBallWaiter();
		if( null != m_select_ball ) m_select_ball.Select( false );
		PlayerPrefs.DeleteKey( GetCacheKey() );
		PlayerInfo.Instance.CurItemBalls.InsertRange( 0, PlayerInfo.Instance.CurLevel.ItemBalls );
		PlayerInfo.Instance.CurEffectBalls.InsertRange( 0, PlayerInfo.Instance.CurLevel.EffectBalls );
		RefreshBalls();
		RefreshState();
	}
	
	void OnClickClose()
	{
		SceneWorld.Instance.ShowCity( PlayerInfo.Instance.CurCity );
	}
	
	/// <summary>
	/// Re-reads every dial ball's rank after a boost, capped by MaxBallRank. Any ball not in Item
	/// mode reads from EffectBallRanks.
	/// </summary>
	void OnBallBoost()
	{
		foreach( var spBall in m_balls )
		{
			if( spBall.BMode == Ball.BallMode.Item )
				spBall.BallRank = Mathf.Min( PlayerInfo.Instance.ItemBallRanks[spBall.BallSubType], PlayerInfo.Instance.CurLevel.MaxBallRank ); 
			else spBall.BallRank = Mathf.Min( PlayerInfo.Instance.EffectBallRanks[spBall.BallSubType], PlayerInfo.Instance.CurLevel.MaxBallRank ); 
			spBall.UpdateState();
		}
		RefreshState();
	}
	
	/// <summary>
	/// Moves up one floor. Going past the highest reached floor first resets the stars, plays the
	/// title tweens and opens the title-up dialog for the next title. The button is only visible
	/// when RefreshBalls allows going up.
	/// </summary>
	void OnClickGoUp()
	{
		// check up titleup
		if( PlayerInfo.Instance.TowerInfos.TowerLevel + 1 > PlayerInfo.Instance.TowerInfos.TowerLevelMax )
		{
			PlayerInfo.Instance.SetTowerStar( 0 );
			
			foreach( var spTitle in TweenTitleUp )
			{
				spTitle.Play( true );
				spTitle.Reset();
			}
			
			var dlg_up = Common.CreateObject( PrefabDlgTitleupConfirm, gameObject );
			dlg_up.GetComponent<DialogConfirmTitleUp>().Create( PlayerInfo.Instance.TowerInfos.TowerLevelMax + 1 );
		}
		
		PlayerInfo.Instance.SetTowerLevel( PlayerInfo.Instance.TowerInfos.TowerLevel + 1 );
		foreach( var spFloor in m_floors )
		{
			var tpFloor = spFloor.transform.parent.GetComponent<TweenPosition>();
			tpFloor.from = spFloor.transform.parent.transform.localPosition;
			// Tweens from the current position, so a move made during a running tween continues
			// from where the floor is.
			tpFloor.to = tpFloor.from + Vector3.down * FloorHeight;
			tpFloor.Play(true);
			tpFloor.Reset();
		}
		RefreshBalls();
		RefreshState();
	}
	
	void OnClickGoDown()
	{
		// Floor 0 is the bottom; going lower is ignored.
		if( PlayerInfo.Instance.TowerInfos.TowerLevel == 0 ) return;
		PlayerInfo.Instance.SetTowerLevel( PlayerInfo.Instance.TowerInfos.TowerLevel - 1 );
		foreach( var spFloor in m_floors )
		{
			var tpFloor = spFloor.transform.parent.GetComponent<TweenPosition>();
			tpFloor.from = spFloor.transform.parent.transform.localPosition;
			tpFloor.to = tpFloor.from + Vector3.up * FloorHeight;
			tpFloor.Play(true);
			tpFloor.Reset();
		}
		RefreshBalls();
		RefreshState();
	}
	
	void OnClickTowerRanking()
	{
		SceneWorld.Instance.ShowTowerRanking();
	}
	
	/// <summary>
	/// Paid tower run: refuses when the CP balance is below the spend, otherwise sets the loot
	/// multiplier and starts the fight.
	/// </summary>
	void OnClickForceTower()
	{
		// 判断是否喵币足够
		if( WorldCfg.Inst.GetForceTowerSpend() > PlayerInfo.Instance.CP ) { SceneWorld.Instance.PupopSomeLeak( "CP", gameObject ); return; }
		
		if( PlayerInfo.Instance.TowerInfos.FreeCount <= 0 )
		{
			// With no free runs, the multiplier is the next force count capped at the max.
			// ForceCount 2 with a max of 5 gives 3, while a free run uses 1.
			PlayerInfo.Instance.TowerLootBias = Mathf.Min( PlayerInfo.Instance.TowerMaxForceCount, PlayerInfo.Instance.TowerInfos.ForceCount + 1 );
		}
		else
		{
			PlayerInfo.Instance.TowerLootBias = 1;
		}
		
		StartFight();
	}
	
	/// <summary>
	/// Any clear-info update refreshes the labels, whatever city and level it names.
	/// </summary>
	void OnLevelClearInfoUpdate( string ck, string lk )
	{
		RefreshState();
	}
}
