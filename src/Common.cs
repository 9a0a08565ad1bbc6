using UnityEngine;
using System.Collections.Generic;

public class Common : MonoBehaviour
{
  public enum SimType
  {
    NONE = 0,
    YDMM = 1,
    LT = 2,
    DX = 3,
  };

  public static Color[] ColorQA = {
    
    new Color(0.66f, 0.66f, 0.66f),   // gray
		new Color(1.00f, 1.00f, 1.00f),   // white
    new Color(0.00f, 0.73f, 0.00f),   // green
    new Color(0.00f, 0.40f, 1.00f),   // blue
    new Color(0.60f, 0.00f, 1.00f),   // purple
    new Color(1.00f, 0.40f, 0.00f),   // orange
  };

  public static string[] ColorStrQA = {
    "[aaaaaa]",
    "[ffffff]",
    "[00bb00]",
    "[0066ff]",
    "[9900ff]",
    "[ff6600]",
  };

  public static string[] LanguageKey = {
    "Cn",
    "Tw",
    "En",
    "Jp",
    "Kr",
  };

  public static string[] ShareCn = {
    "Weixin",
    "SinaWeibo",
  };

	public static Color ColorQA_Alpha( int idx, float alpha )
	{
		Color c = ColorQA[idx];
		c.a = alpha;
		return c;
	}

	public static Common Instance;

  // Prefabs
	public GameObject PrefabWorldDB = null;
	public GameObject PrefabVehicleDB = null;
	public GameObject PrefabPartnerDB = null;
	public GameObject PrefabMonsterDB = null;
	public GameObject PrefabAideDB = null;
  public GameObject PrefabMissionDB = null;
	public GameObject PrefabHTTPServer = null;
	public GameObject PrefabLocalDataProvoider = null;
	public GameObject PrefabDynaBatchManager = null;
	public GameObject PrefabAudioManager = null;
	public GameObject PrefabAchieveManager = null;
	private GameObject m_obj_achieve = null;
	public GameObject PrefabMissionManager = null;
	private GameObject m_obj_mission = null;
	public GameObject PrefabTutorialManager = null;
	private GameObject m_obj_tutorial = null;
	public GameObject PrefabTranslate = null;
	private GameObject m_obj_translate = null;

  public GameObject PrefabMsgBox = null;
  public GameObject PrefabDlgQuit = null;

  public GameObject HandleUI = null;
  public MaskUI Mask;

	public UITweener[] TweenScreenBD;
	private float m_counter_vehicle_rev = 0f;
	private bool m_is_formal = false;

	private float m_start_counter = 0f;
	private string m_start_time = "2000-01-01";

  private SimType m_sim_type = SimType.NONE;
  public SimType CurSimType
	{
		get{ return m_sim_type; }
		set{ m_sim_type = value; }
	}
	public void CallbackGetSimType( string st )
	{
		CurSimType = (SimType)int.Parse( st );
	}

  private string GetLanguage( SystemLanguage lan )
  {
    switch( lan )
    {
    case SystemLanguage.Chinese: return "Chinese";
    case SystemLanguage.Japanese: return "Japanese";
    default: return "Tradition";
    }
  }

  public string StartTime
  {
    get
    {
      return m_start_time;
    }
    set
    {
      m_start_time = value;
      m_start_counter = 0f;
    }
  }

  public string CurRealTime
  {
    get
    {
      return ( System.DateTime.Parse( m_start_time ) + System.TimeSpan.FromSeconds( m_start_counter ) ).ToString();
    }
  }


  // UI
  public UIFont UIFontActive;

  public void Awake()
  {									 
    Random.seed = System.DateTime.Now.Millisecond;			     

		for( int i = 0; i < 1000; i++ )
		{
			int target = Random.Range(0, 99999999);
			MagicInt gogo = new MagicInt(target);
			if( gogo.GetValue() != target )
			{
				Debug.LogError("Error" + target);
			}
		}
		
    if( Instance == null )
    {
      Instance = this;
      GameObject.DontDestroyOnLoad( gameObject );

			Debug.Log("Common Init...");
      GameObject wdb = (GameObject)GameObject.Instantiate( PrefabWorldDB );
      wdb.transform.parent = transform;
      GameObject.DontDestroyOnLoad( wdb );
      GameObject wdb_content = CreateObject( (GameObject)Resources.Load( "DB/WorldCfg" ), gameObject );
      GameObject.DontDestroyOnLoad( wdb_content );

			GameObject vdb = (GameObject)GameObject.Instantiate( PrefabVehicleDB );
			vdb.transform.parent = transform;
			GameObject.DontDestroyOnLoad( vdb );
			GameObject vdb_content = CreateObject( (GameObject)Resources.Load( "DB/VehicleCfg" ), gameObject );
			GameObject.DontDestroyOnLoad( vdb_content );
			
			GameObject pdb = (GameObject)GameObject.Instantiate( PrefabPartnerDB );
			pdb.transform.parent = transform;
			GameObject.DontDestroyOnLoad( pdb );
			GameObject pdb_content = CreateObject( (GameObject)Resources.Load( "DB/PartnerCfg" ), gameObject );
			GameObject.DontDestroyOnLoad( pdb_content );

      GameObject mdb = (GameObject)GameObject.Instantiate( PrefabMonsterDB );
      mdb.transform.parent = transform;
			GameObject.DontDestroyOnLoad( mdb );

			GameObject adb = (GameObject)GameObject.Instantiate( PrefabAideDB );
			adb.transform.parent = transform;
			GameObject.DontDestroyOnLoad( adb );
			GameObject adb_content = CreateObject( (GameObject)Resources.Load( "DB/AideCfg" ), gameObject );
			GameObject.DontDestroyOnLoad( adb_content );
			
			GameObject ddb = (GameObject)GameObject.Instantiate( PrefabMissionDB );
			ddb.transform.parent = transform;
			GameObject.DontDestroyOnLoad( ddb );

			// Http Server
			GameObject hsvr = (GameObject)GameObject.Instantiate( PrefabHTTPServer );
			hsvr.transform.parent = transform;
			GameObject.DontDestroyOnLoad( hsvr );

      // Local data provoider
      GameObject ldp = (GameObject)GameObject.Instantiate( PrefabLocalDataProvoider );
			ldp.transform.parent = transform;
      GameObject.DontDestroyOnLoad( ldp );
			
			// DynaBatch Manager
			GameObject dbm = (GameObject)GameObject.Instantiate( PrefabDynaBatchManager );
			dbm.transform.parent = transform;
			GameObject.DontDestroyOnLoad( dbm );
			
			// Audio Manager
			GameObject am = (GameObject)GameObject.Instantiate( PrefabAudioManager );
			am.transform.parent = transform;
			GameObject.DontDestroyOnLoad( am );

      // Product Manager
      GameObject managerProduct = new GameObject( "ProductManager" );
      managerProduct.transform.parent = transform;
      managerProduct.transform.localPosition = Vector3.zero;
      managerProduct.transform.localScale = Vector3.one;
      managerProduct.AddComponent<ProductManager>();
			
			// Share Manager
			GameObject managerShare = new GameObject( "ShareManager" );
			managerShare.transform.parent = transform;
			managerShare.transform.localPosition = Vector3.zero;
			managerShare.transform.localScale = Vector3.one;
			managerShare.AddComponent<ShareManager>();

      // Notify Manager
      GameObject managerNotify = new GameObject( "NotifyManager" );
      managerNotify.transform.parent = transform;
      managerNotify.transform.localPosition = Vector3.zero;
      managerNotify.transform.localScale = Vector3.one;
      managerNotify.AddComponent<NotifyManager>();

	  Debug.Log("Common Init Finish");

      DialogBase.OnStaticEnter += OnDialogBaseEnter;
    }
  }

	public Vector2 ScreenMaxSize = new Vector2( 768f, 1136f );
	public Vector2 ScreenFixedSize = new Vector2( 640f, 960f );
	public Vector2 ScreenFixedSizeHalf = new Vector2( 320f, 480f );
  void Start()
  {
    if( Instance != this )
    {
      GameObject.DestroyObject( gameObject );
      return;
    }

    Mask.Create();
    Mask.gameObject.SetActive( false );

    UIFontActive.CheckNativeFont();

		// 原生
		Debug.Log("LD GetDeviceID");
		#if UNITY_ANDROID
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
	
		jo.Call( "GetDeviceID" );
		#endif //UNITY_ANDROID
		CallbackSetUniqueID( SystemInfo.deviceUniqueIdentifier );

		// 原生
		Debug.Log("IAP Init");
		#if UNITY_ANDROID
		
		// UM
		string channel = "Android";
		
		AndroidJavaClass jcIap = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject joIap = jcIap.GetStatic<AndroidJavaObject>("currentActivity");
		
		joIap.Call("InitIAP");
		joIap.Call("GetSimType");
		#endif
		
		// UM
		Debug.Log("LD UMeng Init");
#if UNITY_ANDROID
		Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", channel);
		Umeng.Analytics.SetLogEnabled(true);				// true 打印, false 不打印
#endif
  }

  void OnApplicationPause( bool pause )
  {
    if( pause == false )
    {
    }
  }

  private int m_mask_counter = 0;
  private string m_cache_scene_name;
  private AsyncOperation m_cache_async_op;
  void Update()
  {
    m_start_counter += Time.unscaledDeltaTime;

    if( Input.GetKeyDown( KeyCode.Escape ) && m_mask_counter <= 0)
    {
      DialogBase db_top = BackChainTop;

      if( SceneWorld.Instance != null )
      {
        if( db_top == null )
        {
          if( DialogQuit.Instance == null )
          {
            CreateObject( PrefabDlgQuit, HandleUI.gameObject );
          }
          else
          {
            Application.Quit();
          }
        }
        else
        {
          if( BackChainCount == 1 )
          {
            if( SceneWorld.Instance.CurContent != null && SceneWorld.Instance.CurContent.GetComponent<DialogWorld>() == null )
            {
              SceneWorld.Instance.ShowWorld( false );
            }
            else
            {
              if( DialogQuit.Instance == null )
              {
                CreateObject( PrefabDlgQuit, HandleUI.gameObject );
              }
              else
              {
                Application.Quit();
              }
            }
          }
          else
          {
            db_top.Leave();
          }
        }
      }
      else if( SceneStart.Instance != null )
      {
        Application.Quit();
      }
      else if( FightGenerator.Instance != null )
      {
        if( FightGenerator.Instance.CurState == FightGenerator.State.Over )    // 战斗结束，退出战斗
        {
          Instance.LoadSceneTranslate("World");
        }
        else if( FightGenerator.Instance.MsgBoxPause != null )     // 弹出对话框，退出对话框
        {
          FightGenerator.Instance.HideDialogPause();
        }
        else     // 弹出暂停对话框
        {
          FightGenerator.Instance.ShowDialogPause();
        }
      }
    }

    if( m_obj_translate != null && m_cache_async_op != null )
    {
      m_obj_translate.GetComponent<SceneTranslator>().UpdateProgress( m_cache_async_op.progress );
    }

		// 读秒
		m_counter_vehicle_rev += Time.fixedDeltaTime;
		if( m_counter_vehicle_rev > 1f )
		{
			if( m_is_formal && PlayerInfo.Instance != null )
			{
				System.DateTime dtNow = System.DateTime.Parse( Common.Instance.CurRealTime );
				m_counter_vehicle_rev = 0f;
				
				bool bRet = false;
				bool autoSave = PlayerInfo.Instance.AutoSave;
				PlayerInfo.Instance.AutoSave = false;
        foreach( PlayerInfo.VehicleInfo vi in PlayerInfo.Instance.VehicleInfos.Values )
        {
          int lifetime = PlayerInfo.Instance.GetVehicleRetrieveLifeTime( vi.Key );
          if( vi.LifeRevCounter >= lifetime )
          {
            int nCnt = (int)Mathf.Floor( (float)vi.LifeRevCounter / (float)lifetime );
            int nTime = vi.LifeRevCounter % lifetime;
            if( (nCnt + vi.LifeCount) >= 5 )
            {
              nTime = 0;
            }

            PlayerInfo.Instance.SetVehicleLife( vi.Key, Mathf.Min( vi.LifeCount + nCnt, 5 ) );
						PlayerInfo.Instance.UpdateVehicleLifeRevTS( vi.Key, nTime );
						bRet = true;
          }
        }

				// 跨天（第二天的第一次0：00）
				if( dtNow.CompareTo( System.DateTime.Parse( PlayerInfo.Instance.NextRefreshTime ) ) > 0 )
				{
					bRet = true;
					PlayerInfo.Instance.ResetDayRecord();
				}
				PlayerInfo.Instance.CheckRefreshGoods();
				
				PlayerInfo.Instance.AutoSave = autoSave;
				if( bRet && FightGenerator.Instance == null )
				{
					PlayerInfo.Instance.CacheSave();
				}

				// 上一次战斗的buff清除
				List<string> BuffKeys = new List<string>();
				foreach( PlayerInfo.VehicleBuffInfo vbi in PlayerInfo.Instance.VehicleBuffInfos.Values )
				{
					if( vbi.RemainTime <= 0 )
						BuffKeys.Add(vbi.Key);
				}
				
				for(int i=0;i<BuffKeys.Count;i++)
				{
					PlayerInfo.Instance.DelVehicleBuffInfo(BuffKeys[i]);
				}

        // 体力恢复
        int nCount = Mathf.Max( 0, PlayerInfo.Instance.RevStrTimeLast / LocalDataProvoider.StrRevInterval );
        if( nCount > 0 )
        {
          int nMax = Mathf.Max( PlayerInfo.Instance.MaxStr, PlayerInfo.Instance.RemainStr );
					PlayerInfo.Instance.RemainStr = Mathf.Min( PlayerInfo.Instance.RemainStr + nCount, nMax );
          PlayerInfo.Instance.ResetRevStrTime();
        }
			}
		}
  }

  public void EnableMask()
  {
    m_mask_counter++;
    Mask.gameObject.SetActive( true );
    Mask.Build( Vector3.zero, Vector3.zero, Color.white, 0f, false, null );
  }

	public void EnableMask( Color clr, float alpha, string msg )
	{
		m_mask_counter++;
		Mask.gameObject.SetActive( true );
		Mask.Build( Vector3.zero, Vector3.zero, clr, alpha, false, msg );
	}

  public void EnableMask( Vector3 pos, Vector2 sz, Color clr, float alpha, bool show_dir = true, string msg = null )
  {
    m_mask_counter++;
    Mask.gameObject.SetActive( true );
    Mask.Build( pos, sz, clr, alpha, show_dir, msg );
  }

  public void EnableMask( UIButton btn, Color clr, float alpha, string msg = null )
  {
    m_mask_counter++;
    Mask.gameObject.SetActive( true );
    Mask.Build( btn, clr, alpha, msg );
  }

  public void DisableMask()
  {
    m_mask_counter--;
    if( m_mask_counter <= 0 )
    {
      Mask.gameObject.SetActive( false );
    }
  }

	public void FlashScreen()
	{
		foreach( UITweener ut in TweenScreenBD )
		{
			ut.enabled = true;
			ut.Reset();
			ut.Play( true );
		}
	}

  public UI_MsgBox MsgBox( string key, float time )
  {
    GameObject go = CreateObject( PrefabMsgBox, HandleUI.gameObject );
    go.GetComponent<UI_MsgBox>().Create( key, time );

    return go.GetComponent<UI_MsgBox>();
  }
	
	public void LoadAchieve()
	{
		if( m_obj_achieve != null )
			GameObject.DestroyObject( m_obj_achieve );
		
		if( PrefabAchieveManager != null )
		{
			m_obj_achieve = (GameObject)GameObject.Instantiate( PrefabAchieveManager );
			m_obj_achieve.transform.parent = transform;
			GameObject.DontDestroyOnLoad( m_obj_achieve );
		}
		
		if( m_obj_tutorial != null )
			GameObject.DestroyObject( m_obj_tutorial );
		
		if( PrefabTutorialManager != null )
		{
			m_obj_tutorial = (GameObject)GameObject.Instantiate( PrefabTutorialManager );
			m_obj_tutorial.transform.parent = transform;
			GameObject.DontDestroyOnLoad( m_obj_tutorial );
		}
		
		if( m_obj_mission != null )
			GameObject.DestroyObject( m_obj_mission );
		
		if( PrefabMissionManager != null )
		{
			m_obj_mission = (GameObject)GameObject.Instantiate( PrefabMissionManager );
			m_obj_mission.transform.parent = transform;
			GameObject.DontDestroyOnLoad( m_obj_mission );
		}

		m_is_formal = true;
  }
	
	public void UnLoadAchieve()
	{
		if( m_obj_achieve != null )
			GameObject.DestroyObject( m_obj_achieve );
		
		if( m_obj_tutorial != null )
			GameObject.DestroyObject( m_obj_tutorial );
		
		if( m_obj_mission != null )
			GameObject.DestroyObject( m_obj_mission );
		
		m_is_formal = false;
	}

  private void OnLevelWasLoaded( int level )
  {
    if( m_obj_translate != null )
    {
      m_obj_translate.GetComponent<SceneTranslator>().Leave();
    }
    m_cache_async_op = null;
  }

  public void LoadScene( string name )
  {
    if( m_obj_translate != null )
      return;

    PauseCounter = 0;
    Time.timeScale = 1f;
    Application.LoadLevel( name );
  }

  public void LoadSceneTranslate( string name )
  {
    if( m_obj_translate != null )
      return;

    PauseCounter = 0;
    Time.timeScale = 1f;
    m_cache_scene_name = name;
    m_obj_translate = CreateObject( PrefabTranslate, HandleUI );
    m_obj_translate.GetComponent<SceneTranslator>().OnEnterFinish = OnTranslatorEnterFinish;
    m_obj_translate.GetComponent<SceneTranslator>().Enter();
  }

  public void OnTranslatorEnterFinish()
  {
    m_cache_async_op = Application.LoadLevelAsync( m_cache_scene_name );
    m_cache_scene_name = string.Empty;
  }

  private int m_pause_counter = 0;
  public int PauseCounter
  {
    get
    {
      return m_pause_counter;
    }
    set
    {
      m_pause_counter = value;
      if( m_pause_counter > 0 )
      {
        Time.timeScale = 0f;
      }
      else
      {
        Time.timeScale = BasicTimeScale;
      }
    }
  }

  private float m_basic_time_scale = 1f;
  public float BasicTimeScale
  {
    get
    {
      return m_basic_time_scale;
    }
    set
    {
      m_basic_time_scale = value;
      if( m_pause_counter > 0 )
      {
        Time.timeScale = 0f;
      }
      else
      {
        Time.timeScale = BasicTimeScale;
      }
    }
  }

  private string m_dev_id = string.Empty;
  public string DeviceID
  {
    get
    {
      return m_dev_id;
    }
  }
  public void CallbackSetDeviceID( string id )
  {
    Debug.Log( "CallbackSetDeviceID : " + id );
     if( id == null )
    {
      m_dev_id = string.Empty;
    }
    else
    {
      m_dev_id = id;
    }
  }

  private string m_unique_id = string.Empty;
  public string UniqueID
  {
    get
    {
      return m_unique_id;
    }
  }
  public void CallbackSetUniqueID( string id )
  {
    Debug.Log( "CallbackSetUniqueID : " + id );
    m_unique_id = id;
  }
  public void CallbackSetUniqueIDForIOS( string id )
  {
    //iPhone OS 5.1.1
    Debug.Log("IOSVersion: " + SystemInfo.operatingSystem + " Num:" + iOSVersion.ToString());
    Debug.Log("SystemInfo.deviceUniqueIdentifier: " + SystemInfo.deviceUniqueIdentifier);
    Debug.Log("EnterID: " + id);

    if( iOSVersion < 7f )
    {
      m_unique_id = SystemInfo.deviceUniqueIdentifier;
    }
    else
    {
      m_unique_id = id;
    }
  }

  public void CallbackInitIAP( string msg )
  {
    Debug.Log( "CallbackInitIAP : " + msg );
  }

  private List<DialogBase> m_back_chain = new List<DialogBase>();
  private void OnDialogBaseEnter( DialogBase self )
  {
    TrimChain();
    if( self.EnableBackChain )
    {
      m_back_chain.Add( self );
    }
  }
  private void TrimChain()
  {
    for( int i = 0 ; i < m_back_chain.Count ; i++ )
    {
      if( m_back_chain[i] == null )
      {
        m_back_chain.RemoveAt(i);
        i--;
      }
    }
  }
  public DialogBase BackChainTop
  {
    get
    {
      TrimChain();
      return m_back_chain.Count <= 0 ? null : m_back_chain[m_back_chain.Count - 1];
    }
  }
  public int BackChainCount
  {
    get
    {
      TrimChain();
      return m_back_chain.Count;
    }
  }

  // Utility
  public static System.DateTime GetTimeSnap( System.DateTime dt, int[] snap )
  {
    int h = snap[snap.Length-1];
    for( int i = 1 ; i < snap.Length ; i++ )
    {
      if( snap[i] > dt.Hour )
      {
        h = snap[i-1];
        break;
      }
    }

    if( h >= 0 )
    {
      return new System.DateTime( dt.Year, dt.Month, dt.Day, h, 0, 0 );
    }
    else
    {
      return new System.DateTime( dt.Year, dt.Month, dt.Day, 24 + h, 0, 0 ) - new System.TimeSpan( 1, 0, 0, 0 );
    }
  }

  public static GameObject CreateObject( GameObject prefab, GameObject parent )
  {
    GameObject go = (GameObject)GameObject.Instantiate( prefab );
    go.transform.parent = parent.transform;
    go.transform.localScale = prefab.transform.localScale;
    go.transform.localPosition = prefab.transform.localPosition;

    return go;
  }

  public static GameObject CreateObject( GameObject prefab, GameObject parent, Vector2 pos )
  {
    GameObject go = (GameObject)GameObject.Instantiate( prefab );
    go.transform.parent = parent.transform;
    go.transform.localScale = prefab.transform.localScale;
    go.transform.localPosition = new Vector3( pos.x, pos.y, prefab.transform.localPosition.z );

    return go;
  }

  public static int GetBitCount( int v )
  {
    int i = 0;
    for( int nMask = 0 ; nMask < 32 ; nMask++ )
    {
      if( ( v & ( 1 << nMask ) ) != 0 ) i++;
    }
    return i;
  }

  public static float iOSVersion
  {
    get
    {
      float ver = float.MaxValue;
      string os_version = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty );
      int dot = os_version.IndexOf( '.' );
      float.TryParse( dot > 0 ? os_version.Substring( 0, dot ) : os_version, out ver );
      return ver;
    }
  }

  public static string Md5Sum(string input)
  {
    byte[] textBytes = System.Text.Encoding.UTF8.GetBytes(input);
    System.Security.Cryptography.MD5CryptoServiceProvider cryptHandler;
    cryptHandler = new System.Security.Cryptography.MD5CryptoServiceProvider();
    byte[] hash = cryptHandler.ComputeHash(textBytes);
    string ret = "";
    foreach (byte a in hash)
    {
      ret += a.ToString("X2");
    }
    return ret;
  }
}
