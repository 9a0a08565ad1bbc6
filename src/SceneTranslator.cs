/*
 * Transition overlay. Start fills the tip label, Enter plays the enter tweens, Leave plays them
 * backwards, and Update times each phase against its longest tween. When a phase ends, both the
 * instance and the static callbacks fire, so listeners without a reference to this object still
 * hear of it. The leave phase also destroys the overlay when its timer runs out.
 */
using UnityEngine;

public class SceneTranslator : MonoBehaviour
{
    public delegate void DgtEnterFinish();
    public DgtEnterFinish OnEnterFinish;
    public static DgtEnterFinish OnStaticEnterFinish;

    public delegate void DgtLeaveFinish();
    public DgtLeaveFinish OnLeaveFinish;
    public static DgtLeaveFinish OnStaticLeaveFinish;

    public UITweener[] TweenEnter;
    public UITweener[] TweenLeave;

    public GameObject RootMsg;
    public UILabel UILabelMsg;

    private bool m_is_enter = false;
    private float m_enter_time;
    private float m_enter_counter = 0.0f;

    private bool m_is_leave = false;
    private float m_leave_time;
    private float m_leave_counter = 0.0f;

    public AudioClip AudioClipEnter;
    public AudioClip AudioClipLeave;

	// Use this for initialization
	void Start () 
    {
        if (PlayerInfo.Instance.CurLevel != null)
        {
            RootMsg.SetActive(false);
            WorldDB.CityInfo ci = WorldDB.Instance.FindCityByKey(PlayerInfo.Instance.CurLevel.Parent.Key);
            int i_ci = WorldDB.Instance.Cities.IndexOf(ci) + 1;
            WorldDB.LevelInfo li = WorldDB.Instance.FindLevelByKey(ci, PlayerInfo.Instance.CurLevel.Key);
            // Tip keys use 1-based city and level positions; for example, the second level of the
            // first city gives Tip_1_2.
            int i_li = ci.Levels.IndexOf(li) + 1;

            string tip_key = "Tip_" + i_ci.ToString() + "_" + i_li.ToString();
            if (!Localization.instance.Has(tip_key))
            {
                // The fallback picks city 1 to 3 and level 1 to 8, since integer Random.Range
                // excludes its upper bound.
                tip_key = "Tip_" + Random.Range(1, 4).ToString() + "_" + Random.Range(1, 9);
            }

            if (!Localization.instance.Has(tip_key))
            {
                // If the random key is missing too, a random partner's description is shown
                // instead, so Partners must not be empty here.
                string pk = PartnerDB.Instance.Partners[Random.Range(0, PartnerDB.Instance.Partners.Count)].Key;
                UILabelMsg.text = Localization.instance.Get("Hero_Func_" + pk);
            }
            else
            {
                string tip = Localization.instance.Get(tip_key);
                // Only the second underscore-separated field of the tip text is shown.
                string[] tips = tip.Split('_');
                UILabelMsg.text = tips[1];
            }
        }
        else
        {
            RootMsg.SetActive(false);
            UILabelMsg.text = Localization.instance.Get("UI_Welcome");
        }
	}
	
	// Update is called once per frame
	void Update () 
    {
        if(m_is_enter)
        {
            // Each counter adds frame time, and its callbacks fire once, on the first frame the
            // counter reaches the phase length.
            m_enter_counter += Time.deltaTime;
            if (m_enter_counter >= m_enter_time)
            {
                m_is_enter = false;
                if (OnEnterFinish != null)
                {
                    OnEnterFinish();
                }

                if (OnStaticEnterFinish != null)
                {
                    OnStaticEnterFinish();
                }
            }
        }

        if (m_is_leave)
        {
            m_leave_counter += Time.deltaTime;
            if (m_leave_counter >= m_leave_time)
            {
                m_is_leave = false;
                // The callbacks below still run this frame, because Unity destroys the object only
                // at the end of the frame.
                DestroyObject(gameObject);
                
                if (OnLeaveFinish != null)
                {
                    OnLeaveFinish();
                }

                if (OnStaticLeaveFinish != null)
                {
                    OnStaticLeaveFinish();
                }
            }
        }
	}

    public void Enter()
    {
        foreach (UITweener tw in TweenEnter)
        {
            // The enter length is the longest tween duration; Reset plus a zero delay restart
            // every tween from its beginning.
            m_enter_time = Mathf.Max(m_enter_time, tw.duration);
            tw.enabled = true;
            tw.Reset();
            tw.delay = 0.0f;
            tw.Play(true);
        }
        m_is_enter = true;

        if (AudioClipEnter != null)
        {
            AudioManager.Instance.Play(AudioClipEnter, false, false, 1.0f);
        }
    }

    public void Leave()
    {
        foreach (UITweener tw in TweenEnter)
        {
            // Plays the enter tweens in reverse after a 0.5 second delay, and the timer adds that
            // 0.5 seconds so it ends when they finish.
            m_leave_time = Mathf.Max(m_enter_time, tw.duration) + 0.5f;
            tw.enabled = true;
            tw.delay = 0.5f;
            tw.Play(false);
        }
        m_is_leave = true;

        if (AudioClipLeave != null)
        {
            AudioManager.Instance.Play(AudioClipLeave, false, false, 1.0f);
        }
    }

    public void UpdateProgress(float rate)
    {
    }
}
