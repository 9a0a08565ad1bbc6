using UnityEngine;

/// <summary>
/// Shows a kill-streak counter driven by CtlQuickKill. From the second kill on, it shows the count
/// and plays the flash tweens, or the continue tweens if already showing. Each new kill restarts a
/// 5-second stay timer that drains the progress sprite. When the timer runs out, the over tweens
/// play.
/// </summary>
public class TipQuickKill : MonoBehaviour {

    public UISprite UISpriteProg;
    public UILabel UILabelMsg;
    public UITweener[] TweenFlash;
    public UITweener[] TweenContinue;
    public UITweener[] TweenOver;

    private int m_cur_killed;
    private bool m_is_flash;
    private float m_stay_counter;

	private void Start ()
    {
        // The tip starts almost invisible and relies on a tween to change its scale.
        transform.localScale = new Vector3(0.01f, 0.01f, 1.0f);
        CtlQuickKill.Instance.OnKilledUpdate += OnKilledUpdate;
	}

    private void Update ()
    {
        if (m_is_flash)
        {
            m_stay_counter += Time.deltaTime;
            // At 2.5 seconds into the stay, fillAmount is 0.5; it reaches 0 just as the over
            // tweens start.
            UISpriteProg.fillAmount = 1.0f - Mathf.Clamp01(m_stay_counter / 5.0f);
            if (m_stay_counter > 5.0f)
            {
                m_stay_counter = 0.0f;
                FlashOver();
            }
        }
	}

    private void OnKilledUpdate()
    {
        // A single kill is ignored, so the tip only appears for streaks of two or more.
        if (CtlQuickKill.Instance.CurKilled > 1)
        {
            m_stay_counter = 0.0f;
            m_cur_killed = CtlQuickKill.Instance.CurKilled;
            UILabelMsg.text = m_cur_killed.ToString();

            // The flash tweens play only once per streak; later kills in the same streak replay
            // the continue tweens instead.
            if (!m_is_flash)
            {
                Flash();
            }
            else
            {
                foreach (UITweener tween in TweenContinue)
                {
                    tween.enabled = true;
                    tween.Reset();
                    tween.Play(true);
                }
            }
        }
    }

    private void Flash()
    {
        m_is_flash = true;

        foreach (UITweener tween in TweenFlash)
        {
            tween.enabled = true;
            tween.Reset();
            tween.Play(true);
        }
    }

    private void FlashOver()
    {
        m_is_flash = false;

        foreach (UITweener tween in TweenOver)
        {
            tween.enabled = true;
            tween.Reset();
            tween.Play(true);
        }
    }
}
