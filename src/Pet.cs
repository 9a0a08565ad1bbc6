/*
 * Drives an idle pet on the world map with a state machine over sprite animations chosen by name
 * prefix. The state setters choose a transition clip first. Leaving an airborne state (Fly, Fire,
 * Run) for a ground state plays a one-shot down_ clip. Entering an airborne state from the ground
 * plays a one-shot pre_ clip. Update swaps in the state's own clip once the transition stops
 * playing, and idle states roll for a random change about once a second. Clicking an unlocked pet
 * sends it from city to city while PlayerInfo reports a positive GetRewardCSG; when none is left,
 * the pet returns home.
 */
using UnityEngine;


public class Pet : MonoBehaviour
{
	//==========================================================================
	public enum State
	{
		Sleep,
		Move,
		Stand,
		Fly,
		Run,
		Fire,		
	}
	//==========================================================================
	public GameObject	RootDirection;
	public GameObject	PrefabDlgFeed;
	//==========================================================================
	public GameObject	RootSay;
	public UILabel		UILabelSay;
	/// <summary>
	/// Seconds left for the speech bubble. Update counts this down and hides RootSay at zero.
	/// </summary>
	float				m_counter_say		= 0;	

	//-------------------------------------------------------------------------	
	public UISprite				UISpriteBody;
	public UISpriteAnimation	UISpriteAnimBody;
	public UIButtonMessage		UIBtnMsgClick;

	//--------------------------------------------------------------------------	
	State				m_state;
	float				m_state_counter	= 0;
	/// <summary>
	/// Limits random rolls to about one per second, because Update resets it once it passes 1.
	/// </summary>
	float				m_random_counter	= 0;	
	//--------------------------------------------------------------------------
	public AudioClip	AudioClipFire;
	public AudioClip	AudioClipClick;
	//--------------------------------------------------------------------------
	public int			MoveSpeed		= 250;
	/// <summary>
	/// Seconds spent in a state at which a random change becomes certain; it is the divisor of the
	/// roll chance in Update.
	/// </summary>
	public float		ActionBias		= 60;
	/// <summary>
	/// No random change is rolled before this many seconds in a state.
	/// </summary>
	public float		ActionDelay		= 30;
	/// <summary>
	/// Key of the city the pet is heading for. An empty key, or one that matches no city, means
	/// home.
	/// </summary>
	public string		m_target_city	= string.Empty;
	//--------------------------------------------------------------------------	
	Vector3				m_init_pos;
	DialogWorld			m_parent;
	//==========================================================================
	public State CurState
	{
		get { return m_state; }
	}
	//==========================================================================
	public Vector3 TargetPosition
	{
		get
		{	
			// When m_target_city names no city, this falls back to the position recorded in
			// Create. Both cases use a z of -9.
			WorldDB.CityInfo ci		= WorldDB.Instance.FindCityByKey(m_target_city);
			if(ci == null)
			{
				return new Vector3(m_init_pos.x, m_init_pos.y, -9);
			}
			else		
			{
				// The position comes from the parent dialog's city item, so Create must have set
				// m_parent first.
				Vector3 pos			= m_parent.FindItemCity(m_target_city).transform.localPosition;
				pos.z				= -9;
				return pos;
			}
		}
	}
	//==========================================================================
	public void NextTarget()
	{
		// With no current city, picks the first city in WorldDB order that has a positive
		// GetRewardCSG. Otherwise it takes the current city's reward if positive and follows the
		// Next chain to the first later city with a positive value. For A, B, C with the pet at A
		// and only C positive, B is skipped and C becomes the target. With no match, the target
		// clears and the pet heads home.
		WorldDB.CityInfo ci		= WorldDB.Instance.FindCityByKey(m_target_city);
		if(ci == null)
		{
			for(int i = 0; i < WorldDB.Instance.Cities.Count; i++)
			{
				WorldDB.CityInfo crt	= WorldDB.Instance.Cities[i];
                if (PlayerInfo.Instance.GetRewardCSG(crt.Key) > 0)
				{
					ci			= crt;
					break;
				}				
			}
			if(ci == null)
			{
				m_target_city = string.Empty;
			}
			else
			{
				m_target_city = ci.Key;
			}
		}
		else
		{
            int reward_countdown = PlayerInfo.Instance.GetRewardCSG(ci.Key);
            if (reward_countdown > 0)
            {
                PlayerInfo.Instance.TakeRewardCSG(ci.Key);
            }
			if(ci.Next == null)
			{
				m_target_city		= string.Empty;
			}
			else
			{
				// Cleared first, so reaching the end of the chain without a match leaves the
				// target empty.
				m_target_city		= string.Empty;
				while(ci.Next != null)
				{					
					if(PlayerInfo.Instance.GetRewardCSG(ci.Next.Key) > 0)
					{
						m_target_city	= ci.Next.Key;
						break;
					}
					ci					= ci.Next;
				}
			}
		}
	}
	//==========================================================================
	public void Create(DialogWorld parent)
	{
        // The pet stays hidden until GetLevelClearMask for these keys is non-zero, and OnPetClick
        // repeats the same check.
        if (PlayerInfo.Instance.GetLevelClearMask("XL", "Boss") == 0)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
		// UIButtonMessage calls the method named here on this object, so this string must match
		// OnPetClick.
		UIBtnMsgClick.target				= gameObject;
		UIBtnMsgClick.functionName			= "OnPetClick";
		m_parent							= parent;
		m_init_pos							= transform.localPosition;	
		RootSay.SetActive(false);
		// m_state still holds its default value, Sleep, so Stand plays the looping stand_ clip
		// directly.
		Stand();		
	}
	//==========================================================================
	void Update()
	{
		m_state_counter						+= Time.deltaTime;
		m_random_counter					+= Time.deltaTime;
		switch(m_state)
		{
			case State.Stand:
			// A stopped animation here means a one-shot down_ transition has ended, so the looping
			// stand_ clip takes over.
			if(!UISpriteAnimBody.isPlaying)
			{
				UISpriteAnimBody.namePrefix		= "stand_";
				UISpriteAnimBody.loop			= true;
				UISpriteAnimBody.enabled		= true;
				UISpriteAnimBody.Reset();
            }			
            // The chance rises with time spent in the state. With ActionDelay 30 and ActionBias
            // 60, rolls start after 30 seconds at a 0.5 chance and become certain at 60.
            if (m_state_counter > ActionDelay &&
				Mathf.Clamp01(m_state_counter / ActionBias) > Random.Range(0.0f, 1.0f)
				&& m_random_counter > 1)
            {
				// Integer Random.Range excludes its upper bound, so rd runs from 0 to 3 and each
				// action is equally likely. Run is never chosen here.
				int rd			= Random.Range(0, 4);
				switch(rd)
				{
					case 0:
						Fire();
						break;
					case 1:
						Move();
						break;
					case 2:
						Sleep();
						break;
					case 3:
						Fly();
						break;
				}				
            }
			break;
			
			case State.Sleep:
			if(!UISpriteAnimBody.isPlaying)
			{
				UISpriteAnimBody.namePrefix		= "sleep_";
				UISpriteAnimBody.loop			= true;
				UISpriteAnimBody.enabled		= true;
				UISpriteAnimBody.Reset();
            }			
			if (m_state_counter > ActionDelay &&
				Mathf.Clamp01(m_state_counter / ActionBias) > Random.Range(0.0f, 1.0f)
				&& m_random_counter > 1)
			{
				Stand();
			}
			break;
			
			case State.Move:
			if(!UISpriteAnimBody.isPlaying)
			{
				UISpriteAnimBody.namePrefix		= "move_";
				UISpriteAnimBody.loop			= true;
				UISpriteAnimBody.enabled		= true;
				UISpriteAnimBody.Reset();
            }			
			if (m_state_counter > ActionDelay &&
				Mathf.Clamp01(m_state_counter / ActionBias) > Random.Range(0.0f, 1.0f)
				&& m_random_counter > 1)
			{
				Stand();
			}
			break;
			
			case State.Fly:
			if(!UISpriteAnimBody.isPlaying)
			{
				UISpriteAnimBody.namePrefix		= "fly_";
				UISpriteAnimBody.loop			= true;
				UISpriteAnimBody.enabled		= true;
				UISpriteAnimBody.Reset();
            }			
			if (m_state_counter > ActionDelay &&
				Mathf.Clamp01(m_state_counter / ActionBias) > Random.Range(0.0f, 1.0f)
				&& m_random_counter > 1)
			{
				Stand();
			}
			break;
			
			case State.Fire:
			// After pre_ ends, a one-shot fire_ plays with the fire sound, and the pet returns to
			// Stand when fire_ ends.
			if(!UISpriteAnimBody.isPlaying 
				&& UISpriteAnimBody.namePrefix == "pre_")
			{
				UISpriteAnimBody.namePrefix		= "fire_";
				UISpriteAnimBody.loop			= false;
				UISpriteAnimBody.enabled		= true;
				UISpriteAnimBody.Reset();
				if (AudioClipFire != null)
				{
					AudioManager.Instance.Play(AudioClipFire, false, true, 1.0f);
				}
            }
			else if(!UISpriteAnimBody.isPlaying 
				&& UISpriteAnimBody.namePrefix == "fire_")
			{
        		Stand();
            }
			break;
			
			case State.Run:
			if(!UISpriteAnimBody.isPlaying)
			{
				UISpriteAnimBody.namePrefix		= "run_";
				UISpriteAnimBody.loop			= true;
				UISpriteAnimBody.enabled		= true;
				UISpriteAnimBody.Reset();
            }

			// Movement waits until the pre_ lead-in has given way to run_.
			if(UISpriteAnimBody.namePrefix == "run_")
			{
				Vector3 target					= TargetPosition;
				Vector3 diff					= target - transform.localPosition;
				// The facing flip is skipped within one unit of the target so the sprite does not
				// flicker on arrival.
				if(diff.magnitude > 1)
				{
					RootDirection.transform.localScale = new Vector3(-Mathf.Sign(diff.x), 1, 1);
				}
				transform.localPosition			= Vector3.MoveTowards(transform.localPosition, target, Time.deltaTime * 250);
				// MoveTowards lands exactly on the target, so equality marks arrival. An empty
				// target means the pet has walked home and stands. Otherwise NextTarget takes this
				// city's reward and chooses the next leg.
				if(target == transform.localPosition)
				{
					if(m_target_city == string.Empty)
						Stand();
					else
						NextTarget();
				}
			}
			break;
		}
		// Reset after the state checks, so every state sees the same gate value on this frame.
		if(m_random_counter > 1)
		{
			m_random_counter				= 0;
		}
		if(m_counter_say > 0)
		{
			m_counter_say					-= Time.deltaTime;
			if(m_counter_say <= 0)
			{
				m_counter_say				= 0;
				RootSay.SetActive(false);
			}
		}
	}
	//==========================================================================
	public void Stand()
	{		
		if(m_state == State.Fly
			|| m_state == State.Fire
			|| m_state == State.Run)
		{
			UISpriteAnimBody.namePrefix		= "down_";
			UISpriteAnimBody.loop			= false;
		}
		else
		{
			UISpriteAnimBody.namePrefix		= "stand_";
			UISpriteAnimBody.loop			= true;
		}
		UISpriteAnimBody.enabled			= true;
		UISpriteAnimBody.Reset();
		m_state								= State.Stand;
		// Resetting the state time restarts the ActionDelay wait, so each new state lasts at least
		// that long unless it is changed from outside.
		m_state_counter						= 0;
	}
	//==========================================================================	
	public void Move()
	{
		if(m_state == State.Fly
			|| m_state == State.Fire
			|| m_state == State.Run)
		{
			UISpriteAnimBody.namePrefix		= "down_";
			UISpriteAnimBody.loop			= false;
		}
		else
		{
			UISpriteAnimBody.namePrefix		= "move_";
			UISpriteAnimBody.loop			= true;
		}
		UISpriteAnimBody.enabled			= true;
		UISpriteAnimBody.Reset();
		m_state								= State.Move;		
		m_state_counter						= 0;
	}
	//==========================================================================	
	public void Sleep()
	{
		if(m_state == State.Fly
			|| m_state == State.Fire
			|| m_state == State.Run)
		{
			UISpriteAnimBody.namePrefix		= "down_";
			UISpriteAnimBody.loop			= false;
		}
		else
		{
			UISpriteAnimBody.namePrefix		= "sleep_";
			UISpriteAnimBody.loop			= true;
		}		
		UISpriteAnimBody.enabled			= true;
		UISpriteAnimBody.Reset();
		m_state								= State.Sleep;		
		m_state_counter						= 0;
	}
	//==========================================================================	
	public void Fly()
	{	
		if(m_state == State.Fly
			|| m_state == State.Fire
			|| m_state == State.Run)
		{
			UISpriteAnimBody.namePrefix		= "fly_";
			UISpriteAnimBody.loop			= true;
		}
		else
		{
			UISpriteAnimBody.namePrefix		= "pre_";
			UISpriteAnimBody.loop			= false;
		}
		UISpriteAnimBody.enabled			= true;
		UISpriteAnimBody.Reset();
		m_state								= State.Fly;		
		m_state_counter						= 0;
	}
	//==========================================================================
	public void Run()
	{	
		if(m_state == State.Fly
			|| m_state == State.Fire
			|| m_state == State.Run)
		{
			UISpriteAnimBody.namePrefix		= "run_";
			UISpriteAnimBody.loop			= true;
		}
		else
		{
			UISpriteAnimBody.namePrefix		= "pre_";
			UISpriteAnimBody.loop			= false;
		}
		UISpriteAnimBody.enabled			= true;
		UISpriteAnimBody.Reset();
		m_state								= State.Run;		
		m_state_counter						= 0;
	}
	//==========================================================================	
	public void Fire()
	{
		if(m_state == State.Fly
			|| m_state == State.Fire
			|| m_state == State.Run)
		{
			// When the pet is already airborne, fire_ starts at once and loops. From the ground,
			// the one-shot fire_ and its sound follow pre_ in Update.
			UISpriteAnimBody.namePrefix		= "fire_";
			UISpriteAnimBody.loop			= true;
			if (AudioClipFire != null)
			{
				AudioManager.Instance.Play(AudioClipFire, false, true, 1.0f);
			}
		}
		else
		{
			UISpriteAnimBody.namePrefix		= "pre_";
			UISpriteAnimBody.loop			= false;
		}	
		UISpriteAnimBody.enabled			= true;
		UISpriteAnimBody.Reset();
        m_state = State.Fire;
		m_state_counter						= 0;
	}
	//==========================================================================
	void OnPetClick()
	{
		// Until the level is cleared, a click only shows a message.
		if(PlayerInfo.Instance.GetLevelClearMask("XL", "Boss") == 0)
		{
			Common.Instance.MsgBox(Localization.instance.Get("UI_NoOpen_Dragon"), 3);
			return;
		}
		// A locked pet opens the unlock dialog under the current world content instead of moving.
		if(!PlayerInfo.Instance.PetUnlock)
		{
			GameObject parent               = SceneWorld.Instance.CurContent;
			GameObject unlock_dlg_obj		= Common.CreateObject(PrefabDlgFeed, parent);
			UI_UnlockPet unlock_dlg			= unlock_dlg_obj.GetComponent<UI_UnlockPet>();
			unlock_dlg.Create();
		}
		else
		{
			// Clicks are ignored while the pet is running to a city, so a trip is not restarted.
			if(m_state == State.Run && m_target_city != string.Empty)
			{
				return;
			}
			NextTarget();
			if(m_target_city != string.Empty)
			{
				Run();
			}
			else
			{
				// With no city to go to, the pet takes off and shows the UI_Pet_CantTake bubble
				// for 4 seconds.
				Fly();
				m_counter_say					= 4;
				RootSay.SetActive(true);
				UILabelSay.text					= Localization.instance.Get("UI_Pet_CantTake");
			}
			if (AudioClipClick != null)
			{
				AudioManager.Instance.Play(AudioClipClick, false, true, 1.0f);
			}
		}
	}
	//==========================================================================	
}
