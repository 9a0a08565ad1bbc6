/*
 * A world-map city entry: Create fills its icon, name and click target from a WorldDB.CityInfo and
 * picks its state from PlayerInfo's footstep and clear-progress cities. When the footstep is still
 * on this city but progress has moved to another, it holds a mask and plays a clear animation once
 * the world dialog enters. When that animation ends, the item sets itself to Pass and moves the
 * footstep to the progress city. The reward and rank badges are redrawn every 60 counted seconds,
 * after a reward is taken and after the server time arrives.
 */
using UnityEngine;

public class ItemCity : MonoBehaviour
{
	/// <summary>
	/// Raised by OnClearFinish with the item that just finished its clear animation, after the next
	/// city has been made Active.
	/// </summary>
	public delegate void DgtClearFinish( ItemCity ic );
	public static  DgtClearFinish OnStaticClearFinish;

	public GameObject	PrefabDialogCity;
	public GameObject	PrefabClearFX;

	public UILabel		 	UILabelName;
	public UIButtonMessage 	UIBtnMsgCity;

	public GameObject		ObjActive;
	public GameObject 		ObjHeader;

	public GameObject		RootReward;
	public UISprite			UISpriteCityIcon;

	public GameObject		RootRank;
	public UISprite 		UISpriteRankNum;
	public UISprite 		UISpriteRankIcon;
	
	public UITweener[] 		TweenClear;
	public UISpriteAnimation AnimClear;	
	public ParticleSystem[]  PartSysSmoke;
	public AudioClip		AudioClipClear;

	public enum State
	{
		Active,
		Pass,
		Lock,
	}
	
	private State m_cur_state = State.Lock;
	
	public WorldDB.CityInfo Info;
	
	private DialogWorld m_dlg_world;
	
	/// <summary>
	/// Must run before the first Update, because RefreshRewardState reads Info.
	/// </summary>
	public void Create( WorldDB.CityInfo info, DialogWorld dlg )
	{
		Info = info;
		m_dlg_world = dlg;
		
		UISpriteCityIcon.spriteName = "City_" + info.Key;
		UISpriteCityIcon.MakePixelPerfect();
		UILabelName.text = Localization.instance.Get( "City_" + Info.Key );
		
		UIBtnMsgCity.target = gameObject;
		UIBtnMsgCity.functionName = "OnCityClick";

		// Footstep on this city while a different, non-null city holds progress means this city
		// was just cleared. CurState is not set here, so the state stays Lock until OnClearFinish
		// sets Pass.
		if( PlayerInfo.Instance.FootStepCity == Info && PlayerInfo.Instance.ClearProgCity != PlayerInfo.Instance.FootStepCity && PlayerInfo.Instance.ClearProgCity != null )
		{
			UISpriteCityIcon.color = Color.white;
			ObjActive.SetActive(false);
			Common.Instance.EnableMask();
			SceneWorld.Instance.CurContent.GetComponent<DialogWorld>().OnEnter += OnParentEnter;
		}
		else if( PlayerInfo.Instance.ClearProgCity == Info )
		{
			CurState = State.Active;
		}
		else if( PlayerInfo.Instance.HasCityClear( Info.Key ) )
		{
			CurState = State.Pass;
		}
		else
		{
			CurState = State.Lock;
		}
		RefreshRewardState();
		
		// Both static subscriptions are removed in OnDestroy.
		PlayerInfo.OnTakeRewardCSG += this.OnTakeRewardCSG;
		
		HTTPServer.OnGetCurtDateTimeFinish += OnCurTimeGetFinish;
	}

	private void OnDestroy()
	{
		PlayerInfo.OnTakeRewardCSG -= this.OnTakeRewardCSG;
		
		HTTPServer.OnGetCurtDateTimeFinish -= OnCurTimeGetFinish;
	}

	
	public State CurState 
	{
		set { 
				m_cur_state = value; 
				// The lock tint also applies to Pass or Active cities that PlayerInfo reports as
				// locked.
				UISpriteCityIcon.color = PlayerInfo.Instance.IsCityLock( Info.Key ) || m_cur_state == State.Lock ? new Color(0.77f,0.58f,0.4f) : Color.white;
				if( m_cur_state == State.Active )
				{
					ObjActive.SetActive(true);
					ObjHeader.SetActive(true);
				}
				else 
				{
					ObjActive.SetActive(false);
					if( m_cur_state == State.Pass )
					{
						ObjHeader.SetActive(true);
					}
					else if( m_cur_state == State.Lock )
					{
						ObjHeader.SetActive(false);
					}
				} 
			} 
		get { return m_cur_state; }
	}

	void Update()
	{
		// This adds the fixed step per frame, not the frame time. With a 0.02 step, 60 is reached
		// after 3000 frames.
		m_ref_conter += Time.fixedDeltaTime;
		if( m_ref_conter >= 60 )
		{
			m_ref_conter = 0;
			RefreshRewardState();
		}
		
		if( m_wait_clear )
		{
			// Waits just over one second of frame time after OnParentEnter before starting the
			// clear effects.
			m_wait_clear_counter += Time.deltaTime;
			if( m_wait_clear_counter > 1 ) 
			{
				m_wait_clear = false;
				m_wait_clear_counter = 0;
				Clear();	
			}
		}
	}

	void RefreshRewardState()
	{	
		RootReward.SetActive( PlayerInfo.Instance.GetRewardCSG(Info.Key) != 0 );

		int no = PlayerInfo.Instance.GetRankCSG(Info.Key);
		// The rank is zero-based, so rank 1 shows "NO2" and "HeadNO2". Ranks 3 and above hide the
		// badge.
		RootRank.SetActive( no < 3 );
		if( RootRank.gameObject.activeSelf )
		{
			UISpriteRankNum.spriteName  = "NO" + (no+1);
			UISpriteRankIcon.spriteName = "HeadNO" + (no+1);
		}
	}
	
	private float m_wait_clear_counter;
	private bool m_wait_clear;
	private float m_ref_conter;
	
	public void Clear()
	{
		foreach( UITweener tw in TweenClear )
		{
			tw.enabled = true;			
			tw.Reset();
			tw.Play(true);			
		}
		
		// Only the first tweener reports completion, so TweenClear must hold at least one entry.
		TweenClear[0].onFinished = OnClearFinish;
		
		foreach( ParticleSystem ps in PartSysSmoke )
		{
			ps.gameObject.SetActive(false);	
		}
		
		AudioManager.Instance.Play( AudioClipClear, false, false, 1.0f );
		
		if( PrefabClearFX != null )
		{
			Common.CreateObject(PrefabClearFX, this.gameObject);	
		}
	}
	
	private void OnParentEnter(DialogBase dlg)
	{
		// Unsubscribes first, so the clear runs for one dialog entry only.
		dlg.OnEnter -= OnParentEnter;	
		m_wait_clear = true;
	}
	
	private void OnClearFinish( UITweener tw )
	{	
		CurState = State.Pass;	
		Common.Instance.DisableMask();
		
		// Expects m_dlg_world to hold an item for the progress city, since the result is used
		// without a check.
		if( PlayerInfo.Instance.ClearProgCity != null )
		{
			PlayerInfo.Instance.UpdateFootStep( PlayerInfo.Instance.ClearProgCity.Key, string.Empty );
			
			ItemCity ic = m_dlg_world.FindItemCity(PlayerInfo.Instance.ClearProgCity.Key);
			ic.CurState = State.Active;
		}
		
		if( OnStaticClearFinish != null )
		{
			OnStaticClearFinish(this);
		}
	}

	void OnCityClick()
	{
		SceneWorld.Instance.ShowCity(Info);
	}
	
	public GameObject	RootTipGP;
	public UITweener[] 	TweenTipGP;
	public UILabel		UILabelTipGP;
	
	public GameObject PrefabTakeRewardFX;

	void OnTakeRewardCSG(string city, int gp)
	{
		// Every city item receives this static event, so each one acts only on its own key.
		if( city == Info.Key )
		{
			RootTipGP.SetActive(true);
			UILabelTipGP.text = gp.ToString();
			
			foreach( UITweener tw in TweenTipGP )
			{
				tw.enabled = true;			
				tw.Reset();
				tw.Play(true);			
			}
			
			// The tip hides when the first tip tweener finishes.
			TweenTipGP[0].onFinished = OnFinishTipGP;
			
			// RefreshState
			RefreshRewardState();
			
			if( PrefabTakeRewardFX != null )
			{
				GameObject obj = Common.CreateObject(PrefabTakeRewardFX, this.gameObject);	
				obj.GetComponent<UISpriteEmiter>().Init();
				obj.GetComponent<UISpriteEmiter>().Active();
			}
		}
	}
	
	void OnFinishTipGP( UITweener tw )
	{
		RootTipGP.SetActive( false );	
	}
	
	void OnCurTimeGetFinish (string param)
	{
		RefreshRewardState();
	}
}
