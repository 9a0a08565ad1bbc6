/*
 * Base for popup dialogs. Enter plays the enter tweens and Leave the leave tweens. When the first
 * tween in each array finishes, or at once when the array is empty, the instance and static
 * callbacks fire. Leaving ends by destroying the dialog's GameObject. The enter sound is timed in
 * Update, so subclasses overriding Update must call base.Update or the sound never plays.
 */
using UnityEngine;

public class DialogBase : MonoBehaviour
{
	public delegate void DgtEnter (DialogBase self);
	public DgtEnter OnEnter;
	public static DgtEnter OnStaticEnter;
	
	public delegate void DgtLeave (DialogBase self);
	public DgtLeave OnLeave;
	public static DgtLeave OnStaticLeave;
	
	public UITweener[] UITweenEnter;
    public UITweener[] UITweenLeave;
	
	public AudioClip AudioClipEnter;
	public AudioClip AudioClipLeave;
	
	public bool EnableBackChain = true;

	private bool m_is_waiting_enter;
	private float m_delay_time;
	private float m_delay_counter;
	
	private bool m_is_doing_enter;
	private bool m_is_doing_leave;
	
	public bool IsDoingEnter
	{
		get
		{
			return m_is_doing_enter;
		}
	}
	
	public bool IsDoingLeave
	{
		get
		{
			return m_is_doing_leave;
		}
	}
	
	void Start()
	{
	}
	
	public virtual void Update()
	{
		if(m_is_waiting_enter)
		{
			m_delay_counter += Time.deltaTime;
			// With delay 0.5 the enter sound plays on the first frame whose summed deltaTime
			// reaches 0.5. With delay 0 it plays on the next Update.
			if(m_delay_counter >= m_delay_time)
			{
				if(AudioClipEnter != null)
				{
					AudioManager.Instance.Play(AudioClipEnter);
				}
				m_is_waiting_enter = false;
				m_delay_counter = 0;
				m_delay_time = 0;
			}
		}
	}
	
	public virtual void Enter(float delay = 0f)
	{
		m_is_doing_enter = true;
		
		foreach(UITweener tw in UITweenEnter)
		{
			tw.delay = delay;
			tw.enabled = true;
			tw.Reset ();
			tw.Play(true);
		}
		
		if(UITweenEnter.Length == 0)
		{
			OnEnterFinish(null);
		}
		else
		{
			UITweenEnter[0].onFinished += OnEnterFinish;
		}

		m_is_waiting_enter = true;
		m_delay_counter = 0;
		m_delay_time = delay;
	}
	
	/// <summary>
	/// Fires the enter callbacks at once, without tweens or sound and without touching
	/// IsDoingEnter.
	/// </summary>
	public virtual void EnterImm()
	{
		if(OnEnter != null)
			OnEnter(this);
		if(OnStaticEnter != null)
			OnStaticEnter(this);
	}
	
	public virtual float Leave()
	{
		m_is_doing_leave = true;
		float wait = 0;
		foreach(UITweener tw in UITweenLeave)
		{
			tw.enabled = true;
			tw.Reset ();
			tw.Play(true);
			
			// The returned wait is the longest leave tween duration. With no tweens it is 0, and
			// destruction is already requested before Leave returns.
			wait = Mathf.Max(wait, tw.duration);
		}
		
		if(UITweenLeave.Length == 0)
		{
			OnLeaveFinish(null);
		}
		else
		{
			UITweenLeave[0].onFinished += OnLeaveFinish;
		}

		if(AudioClipLeave != null)
		{
			AudioManager.Instance.Play(AudioClipLeave);
		}
		
		return wait;
	}
	
    public virtual void OnEnterFinish(UITweener tw)
    {
		m_is_doing_enter = false;
		
        if (OnEnter != null)
            OnEnter(this);
        if (OnStaticEnter != null)
            OnStaticEnter(this);
    }

    public virtual void OnLeaveFinish(UITweener tw)
    {
		m_is_doing_leave = false;

        if (OnLeave != null)
            OnLeave(this);
        if (OnStaticLeave != null)
            OnStaticLeave(this);
		
		DestroyObject(this.gameObject);
    }
}
