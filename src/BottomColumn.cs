/*
 * Runs the bottom menu bar. It wires each button to a handler by name and shows hint dots on
 * buttons whose screens have something to act on. It also expands and collapses a More panel that
 * holds further buttons. Start subscribes to a set of PlayerInfo events and OnDestroy removes the
 * same set; each event reruns the Refresh…Hint methods that depend on it. The hero, vehicle and
 * aide buttons ignore clicks and show a lock sprite until their feature unlocks, at which point an
 * unlock tween plays.
 */
using UnityEngine;

public class BottomColumn : MonoBehaviour 
{
    //===============================================
    public static BottomColumn	Instance = null;

    //===============================================
    public delegate void DgtUnlock( string k );
    public static DgtUnlock   OnStaticUnlock = null;
    
	//===============================================	
	public	UIButtonMessage		UIBtnMsgWorld;
	public	UIButtonMessage		UIBtnMsgHero;
	public	UIButtonMessage		UIBtnMsgVehicle;
	public	UIButtonMessage		UIBtnMsgAide;
	public	UIButtonMessage		UIBtnMsgMore;
		
	public	UIButtonMessage		UIBtnMsgReward;
	public	UIButtonMessage		UIBtnMsgAchieve;
	public	UIButtonMessage		UIBtnMsgStore;
	public	UIButtonMessage		UIBtnMsgOption;

	public	UIButtonMessage		UIBtnMsgMask;

	//===============================================	
	public	UITweener[]			TweenMore;
	/// <summary>
	/// True while the More panel is expanded or expanding; every change of this flag goes through
	/// SwitchMore.
	/// </summary>
	private bool				m_is_more_esp;
	
	public UITweener[]			TweenHeroUnlock;
	public UITweener[]			TweenVehicleUnlock;
	public UITweener[]			TweenAideUnlock;


	//===============================================	
	public	GameObject		RootHintWorld;
	public	GameObject		RootHintVehicle;
	public	GameObject		RootHintAide;
	public	GameObject		RootHintHero;
	public	GameObject		RootHintMore;
		
	public	GameObject		RootHintReward;
	public	GameObject		RootHintAchieve;

	public	GameObject		RootHintVehicleAct;

	public	GameObject		RootMask;
	/// <summary>
	/// The bar's own z from Start, restored when the More panel finishes collapsing after
	/// OnClickMore moved the bar to -100.
	/// </summary>
	private	float			m_prev_z;

    //===============================================
    private	void Awake()
    {
        // Each new instance replaces the previous one, and OnDestroy sets the reference back to
        // null.
        Instance = this;
    }

    //===============================================
    void OnDestroy()
    {
        PlayerInfo.OnInfoUpdate -= OnPlayerInfoUpdate;
        PlayerInfo.OnHeroBoostUnlock -= OnHeroBoostUnlock;
		PlayerInfo.OnVehicleBoostUnlock -= OnVehicleBoostUnlock;
		PlayerInfo.OnAideBoostUnlock -= OnAideBoostUnlock;

        PlayerInfo.OnAchieveTake -= OnAchieveUpdate;
        PlayerInfo.OnAchieveUpdate -= OnAchieveUpdate;
        PlayerInfo.OnMissionUpdate -= OnMissionUpdate;
		PlayerInfo.OnStuffUpdate -= OnStuffUpdate;
		PlayerInfo.OnBallBoost -= OnBallBoost;
        PlayerInfo.OnBallPower -= OnBallPower;
        PlayerInfo.OnVehicleBoost -= OnVehicleBoost;
        PlayerInfo.OnVehiclePowerup -= OnVehiclePower;
        PlayerInfo.OnAideSoleUpdate -= OnAideUpdate;
		PlayerInfo.OnDayRecordReset -= OnDayRecordReset;

        Instance = null;
    }

    //===============================================
    void Start()
    {
		RootMask.SetActive( false );
		m_prev_z = transform.localPosition.z;

		//
		UIBtnMsgMask.target = gameObject;
		// UIButtonMessage calls the handler by its string name, so renaming a method below breaks
		// its button without a compile error.
		UIBtnMsgMask.functionName = "OnClickMask";

		UIBtnMsgWorld.target = gameObject;
		UIBtnMsgWorld.functionName = "OnClickWorld";

		UIBtnMsgHero.target = gameObject;
		UIBtnMsgHero.functionName = "OnClickHero";
		// The handler is attached before Localize is called, so the very first localization
		// already reaches OnLocalizeFinish and can swap in the lock sprite.
		UIBtnMsgHero.GetComponentInChildren<UILocalize>().OnLocalizeFinish += OnLocalizeFinish;
		UIBtnMsgHero.GetComponentInChildren<UILocalize>().Localize();
		
		UIBtnMsgVehicle.target = gameObject;
		UIBtnMsgVehicle.functionName = "OnClickVehicle";
		UIBtnMsgVehicle.GetComponentInChildren<UILocalize>().OnLocalizeFinish += OnLocalizeFinish;
		UIBtnMsgVehicle.GetComponentInChildren<UILocalize>().Localize();
		
		UIBtnMsgAide.target = gameObject;
		UIBtnMsgAide.functionName = "OnClickAide";
		UIBtnMsgAide.GetComponentInChildren<UILocalize>().OnLocalizeFinish += OnLocalizeFinish;
		UIBtnMsgAide.GetComponentInChildren<UILocalize>().Localize();
		
		UIBtnMsgMore.target = gameObject;
		UIBtnMsgMore.functionName = "OnClickMore";
		
		UIBtnMsgStore.target = gameObject;
		UIBtnMsgStore.functionName = "OnClickStore";
		// The Store, Option, Reward and Achieve buttons belong to the More panel and stay hidden
		// until SwitchMore expands it.
		UIBtnMsgStore.gameObject.SetActive( false );
		
		UIBtnMsgOption.target = gameObject;
		UIBtnMsgOption.functionName = "OnClickOption";
		UIBtnMsgOption.gameObject.SetActive( false );
		
		UIBtnMsgReward.target = gameObject;
		UIBtnMsgReward.functionName = "OnClickReward";
		UIBtnMsgReward.gameObject.SetActive( false );
		
		UIBtnMsgAchieve.target = gameObject;
		UIBtnMsgAchieve.functionName = "OnClickAchieve";
		UIBtnMsgAchieve.gameObject.SetActive( false );
		
		//
        PlayerInfo.OnHeroBoostUnlock += OnHeroBoostUnlock;
		PlayerInfo.OnVehicleBoostUnlock += OnVehicleBoostUnlock;
		PlayerInfo.OnAideBoostUnlock += OnAideBoostUnlock;
        PlayerInfo.OnInfoUpdate += OnPlayerInfoUpdate;


        PlayerInfo.OnAchieveTake += OnAchieveUpdate;
        PlayerInfo.OnAchieveUpdate += OnAchieveUpdate;
        PlayerInfo.OnMissionUpdate += OnMissionUpdate;
		PlayerInfo.OnStuffUpdate += OnStuffUpdate;
		PlayerInfo.OnBallBoost += OnBallBoost;
        PlayerInfo.OnBallPower += OnBallPower;
        PlayerInfo.OnVehicleBoost += OnVehicleBoost;
        PlayerInfo.OnVehiclePowerup += OnVehiclePower;
        PlayerInfo.OnAideSoleUpdate += OnAideUpdate;
		PlayerInfo.OnDayRecordReset += OnDayRecordReset;
	

        
        //
        RefreshWorldHint();
		RefreshAideHint();
		RefreshVehicleHint();
		RefreshHeroHint();
		RefreshMissionHint();
		RefreshAchieveHint();
		RefreshMoreHint();
	}
	
	//===============================================
	void Update () 
	{
	
	}
	
	//===============================================  
    private	void OnLocalizeFinish( UILocalize loc )
    {
    	// Runs after a label is localized. If the localized object is this button's tween target
    	// and the feature is still locked, the button sprite becomes BtnLock. Each localizer
    	// reports separately, so the three checks are independent.
    	if( loc.gameObject == UIBtnMsgHero.gameObject.GetComponent<UIButton>().tweenTarget.gameObject && !PlayerInfo.Instance.IsBoostHeroUnlock )
    	{
    		UIBtnMsgHero.gameObject.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName = "BtnLock";
    	}

		if( loc.gameObject == UIBtnMsgVehicle.gameObject.GetComponent<UIButton>().tweenTarget.gameObject && !PlayerInfo.Instance.IsBoostVehicleUnlock )
    	{
    		UIBtnMsgVehicle.gameObject.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName = "BtnLock";
    	}

		if( loc.gameObject == UIBtnMsgAide.gameObject.GetComponent<UIButton>().tweenTarget.gameObject && !PlayerInfo.Instance.IsBoostAideUnlock )
    	{
    		UIBtnMsgAide.gameObject.GetComponent<UIButton>().tweenTarget.GetComponent<UISprite>().spriteName = "BtnLock";
    	}
    }

    //===============================================  
    private	void RefreshWorldHint()
    {
		// The world hint is always hidden.
		RootHintWorld.SetActive( false );
    }
    
    //===============================================
    private void RefreshHeroHint()
    {
		bool b = false;
		// The dot needs at least one partner whose ball is both upgradable and unlocked, and the
		// hero feature itself must be unlocked.
		foreach( PartnerDB.Partner alv in PartnerDB.Instance.Partners )
		{
			if( PartnerDB.Instance.CanUpgrade( alv.BallKey ) && PlayerInfo.Instance.UnlockHeroInfos.ContainsKey( alv.BallKey ) )
			{
				b = true;
				break;
			}
		}

		RootHintHero.SetActive( b && PlayerInfo.Instance.IsBoostHeroUnlock );
    }

    //===============================================
    private void RefreshAideHint()
    {
		// Shown only when aides are unlocked and at least one condition holds: some aide can be
		// boosted or unlocked, today's fetch count is below the daily free count (say 1 fetched of
		// 3 free), or a free reset remains.
		RootHintAide.SetActive( PlayerInfo.Instance.IsBoostAideUnlock && ( PlayerInfo.Instance.HasAideCanBoostOrUnlock() != null || PlayerInfo.Instance.AidGainInfo.DayFetchCount < AideCfg.Inst.AideDayFreeCount || PlayerInfo.Instance.AidGainInfo.DayResetFreeCount > 0 ) );
    }


	//===============================================
    private void RefreshAchieveHint()
    {
		RootHintAchieve.SetActive( PlayerInfo.Instance.CanAchieveTake() );
	}

    //===============================================
    private void RefreshVehicleHint()
    {
		// PlayerPrefs returns an empty string for a missing key, so only a stored non-empty value
		// marks a new vehicle.
		bool b = PlayerPrefs.GetString( "Vehicle_FlagNew" ) != string.Empty;

        b |= VehicleDB.Instance.CanUpgradeAnyVehicle();
		RootHintVehicle.SetActive( b && PlayerInfo.Instance.IsBoostVehicleUnlock );
		// Unlike the vehicle dot, this marker ignores the unlock state and shows whenever an
		// activity vehicle exists.
		RootHintVehicleAct.SetActive( VehicleDB.Instance.GetActivityVehicle() != null );
    }
    
    //===============================================  
    private	void RefreshMoreHint()
    {
		// Both sub-hints are refreshed first, because the More dot is read back from their
		// activeSelf states.
		RefreshMissionHint();
		RefreshAchieveHint();

		RootHintMore.SetActive( RootHintReward.activeSelf || RootHintAchieve.activeSelf );
    }

    //===============================================
    private	void RefreshMissionHint()
    {
		RootHintReward.SetActive( MissionManager.Instance.HasMissionForTake( string.Empty ) );
    }
    
    //===============================================
    private void OnPlayerInfoUpdate()
    {
        RefreshHeroHint();
		RefreshVehicleHint();
    }

    //===============================================
    private void OnHeroBoostUnlock()
    {
		// Reset before Play restarts each unlock tween from its beginning, even if it has run
		// before.
		for( int i = 0; i < TweenHeroUnlock.Length; ++i )
		{
			TweenHeroUnlock[i].enabled = true;
			TweenHeroUnlock[i].Reset();
			TweenHeroUnlock[i].Play( true );
		}

    	// Localizing again reaches OnLocalizeFinish, which no longer sets the lock sprite because
    	// the feature is now unlocked.
    	UIBtnMsgHero.GetComponentInChildren<UILocalize>().Localize();
    }


    //===============================================
    private void OnVehicleBoostUnlock()
    {
		for( int i = 0; i < TweenVehicleUnlock.Length; ++i )
		{
			TweenVehicleUnlock[i].enabled = true;
			TweenVehicleUnlock[i].Reset();
			TweenVehicleUnlock[i].Play( true );
		}

		UIBtnMsgVehicle.GetComponentInChildren<UILocalize>().enabled = false;
    	UIBtnMsgVehicle.GetComponentInChildren<UILocalize>().Localize();
    }
    
    //===============================================
    private void OnAideBoostUnlock()
    {
		for( int i = 0; i < TweenAideUnlock.Length; ++i )
		{
			TweenAideUnlock[i].enabled = true;
			TweenAideUnlock[i].Reset();
			TweenAideUnlock[i].Play( true );
		}

		UIBtnMsgAide.GetComponentInChildren<UILocalize>().enabled = false;
    	UIBtnMsgAide.GetComponentInChildren<UILocalize>().Localize();
    }
    
    //===============================================  
	private void OnClickMask()
	{
		// The mask is only active while the panel is open, so a tap on it always collapses the
		// panel.
		SwitchMore();
	}

	//===============================================
	
	public WorldDB.CityInfo BackCity
	{ 
		set
		{ 
			m_back_city = value;
		} 
		
		get
		{ 
			return m_back_city;
		} 
	}
	private WorldDB.CityInfo m_back_city = null;

	private void OnClickWorld( GameObject obj )
	{
		// When a city is remembered and the current content is not already a city dialog, the
		// button returns to that city; otherwise it shows the world map.
		if( SceneWorld.Instance.CurContent.GetComponent<DialogCity>() == null && BackCity != null )
		{
			SceneWorld.Instance.ShowCity( BackCity );
		}
		else
		{
        	SceneWorld.Instance.ShowWorld( false );
		}

		// Opening a screen from the bar closes the More panel only if it is open.
		if( m_is_more_esp ) SwitchMore();
	}

	//===============================================
	private void OnClickHero( GameObject obj )
	{
    	// Locked features ignore the click; the hint is refreshed after the screen opens.
    	if( !PlayerInfo.Instance.IsBoostHeroUnlock ) return;
		
		SceneWorld.Instance.ShowHero();
		RefreshHeroHint();

		if( m_is_more_esp ) SwitchMore();
	}

	//===============================================
	private void OnClickAide( GameObject obj )
	{
    	if( !PlayerInfo.Instance.IsBoostAideUnlock ) return;
	
		SceneWorld.Instance.ShowAideGain();
		RefreshAideHint();

		if( m_is_more_esp ) SwitchMore();
	}
	
	//===============================================
	private void OnClickVehicle( GameObject obj )
	{
    	if( !PlayerInfo.Instance.IsBoostVehicleUnlock ) return;

		SceneWorld.Instance.ShowVehicle();
		RefreshVehicleHint();
		
		if( m_is_more_esp ) SwitchMore();
	}

	//===============================================
	private void SwitchMore()
	{
		// Expanding activates the four buttons at once and plays the tweens forward. Collapsing
		// plays them in reverse and leaves the buttons active until the first tweener finishes, so
		// they stay visible while the panel animates closed.
		if( !m_is_more_esp )
		{
			UIBtnMsgStore.gameObject.SetActive( true );
			UIBtnMsgReward.gameObject.SetActive( true );
			UIBtnMsgOption.gameObject.SetActive( true );
			UIBtnMsgAchieve.gameObject.SetActive( true );
			
			for( int i = 0; i < TweenMore.Length; ++i )
			{
				// Reset after Play rewinds each tween to the start of the direction just chosen.
				TweenMore[i].Play( true );
				TweenMore[i].Reset();
			}
		}
		else
		{
			for( int i = 0; i < TweenMore.Length; ++i )
			{
				TweenMore[i].Play( false );
				TweenMore[i].Reset();
			}
			
			// The collapse ends only when element 0 finishes, and it reads element 0, so TweenMore
			// needs at least one entry.
			TweenMore[0].onFinished = OnMoreTweenFinish;
		}

		m_is_more_esp = !m_is_more_esp;
	}

	//===============================================
	private	void OnMoreTweenFinish( UITweener tw )
	{
		// Cleared so that later forward plays of this tweener do not hide the buttons again.
		tw.onFinished = null;

		// Undoes OnClickMore: the bar returns to its saved z and the mask is hidden.
		transform.localPosition = new Vector3( transform.localPosition.x, transform.localPosition.y, m_prev_z );

		RootMask.SetActive( false );
		
		UIBtnMsgStore.gameObject.SetActive( false );
		UIBtnMsgReward.gameObject.SetActive( false );
		UIBtnMsgAchieve.gameObject.SetActive( false );
		UIBtnMsgOption.gameObject.SetActive( false );
	}

	//===============================================
	private void OnClickMore( GameObject obj )
	{
		RefreshMoreHint();

		RootMask.SetActive( true );
		// The bar stays at z -100 and the mask stays active until OnMoreTweenFinish restores both.
		transform.localPosition = new Vector3( transform.localPosition.x, transform.localPosition.y, -100 );

		// This toggles rather than opens, so pressing More while the panel is expanded collapses
		// it.
		SwitchMore();
	}
	//===============================================
	private void OnClickOption( GameObject obj )
	{
		RefreshMoreHint();

		SceneWorld.Instance.ShowAdditive();
		
		// This button is shown only by expanding the panel, so the toggle here collapses the panel
		// after the screen opens.
		SwitchMore();
	}

	//===============================================
	private void OnClickStore()
	{
		RefreshMoreHint();

		SceneWorld.Instance.ShowStore( "BAG" );
		
		SwitchMore();
	}

	//===============================================
	private void OnClickReward()
	{
		RefreshMoreHint();

		SceneWorld.Instance.ShowMission();
		
		SwitchMore();
	}

	//===============================================
	private void OnClickAchieve()
	{
		RefreshMoreHint();

		SceneWorld.Instance.ShowAchieve();

		SwitchMore();
	}
    
    //===============================================
    private void OnAchieveUpdate( string k )
    {
    	RefreshAchieveHint();
    	RefreshMoreHint();
    }

    //===============================================
    private void OnMissionUpdate( string k )
    {
    	RefreshMoreHint();
    }

    //===============================================  
    private void OnStuffUpdate( string k )
    {
    	RefreshHeroHint();
    	RefreshVehicleHint();
    }

    //===============================================  
    private void OnBallBoost( Ball.BallMode bm, int idx, int prev, int curt )
    {
    	// The ball mode, index and values are ignored; any ball change recomputes the whole hero
    	// dot.
    	RefreshHeroHint();
    }

    //===============================================  
    private void OnBallPower( Ball.BallMode bm, int idx, float prev, float curt )
    {
    	RefreshHeroHint();
    }

    //===============================================  
    private void OnVehicleBoost( string k, int idx, int prev, int curt )
    {
    	RefreshVehicleHint();
    }

    //===============================================  
    private void OnVehiclePower( string k, int idx, float prev, float curt )
    {
    	RefreshVehicleHint();
    }

    //===============================================  
    private void OnAideUpdate( string k )
    {
    	RefreshAideHint();
    }
    
    //===============================================
    private	void OnDayRecordReset()
    {
		// Recomputes the aide dot, whose conditions include the day fetch count and the free reset
		// count.
		RefreshAideHint();
    }
}
