using UnityEngine;

/// <summary>
/// Warns the player near the end of a level. In Insist mode it counts the seconds left of
/// ModeParam0 after FightTime and shows once 10 or fewer remain. In Rush mode it counts the
/// distance left of ModeParam0 after the scroll offset and shows once 300 or less remains. On first
/// showing it plays the trigger tweens, then updates the label every frame. At zero it clears the
/// text and hides the icon. Other modes show nothing.
/// </summary>
public class TipReachTarget : MonoBehaviour {

    public UILabel UILableText;
    public UISprite UISpriteIcon;
    public UITweener[] TweenTrigger;

    private bool m_is_trigger;

    private void Start()
    {
        UILableText.gameObject.SetActive(false);
        UISpriteIcon.gameObject.SetActive(false);
        // The icon sprite name is "Logo" followed by the mode's enum name.
        UISpriteIcon.spriteName = "Logo" + PlayerInfo.Instance.CurLevel.Mode.ToString();
        UISpriteIcon.MakePixelPerfect();
    }

    private void Update()
    {
        if (PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Insist)
        {
            float remain_time = Mathf.Max(0.0f, PlayerInfo.Instance.CurLevel.ModeParam0 - Field.Instance.FightTime);
            if (remain_time <= 10.0f)
            {
                // m_is_trigger is never cleared, so the tweens play at most once per component.
                if (!m_is_trigger)
                {
                    UILableText.gameObject.SetActive(true);
                    UISpriteIcon.gameObject.SetActive(true);
                    foreach (UITweener tween in TweenTrigger)
                    {
                        tween.enabled = true;
                        tween.Reset();
                        tween.Play(true);
                    }
                    m_is_trigger = true;
                }

                // At zero the label is emptied but left active while the icon is hidden.
                if (remain_time <= 0.0f)
                {
                    UILableText.text = string.Empty;
                    UISpriteIcon.gameObject.SetActive(false);
                }
                else
                {
                    UILableText.text = GetRemainTime();
                }
            }
        }
        else if (PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Rush)
        {
            // The offset is truncated to int before subtracting, so a fractional offset can
            // shift the 300 threshold by one unit.
            int remain_dist = PlayerInfo.Instance.CurLevel.ModeParam0 - (int)ScrollController.Instance.Offset;
            if (remain_dist <= 300)
            {
                if (!m_is_trigger)
                {
                    UILableText.gameObject.SetActive(true);
                    UISpriteIcon.gameObject.SetActive(true);
                    foreach (UITweener tween in TweenTrigger)
                    {
                        tween.enabled = true;
                        tween.Reset();
                        tween.Play(true);
                    }
                    m_is_trigger = true;
                }

                if (remain_dist <= 0)
                {
                    UILableText.text = string.Empty;
                    UISpriteIcon.gameObject.SetActive(false);
                }
                else
                {
                    UILableText.text = GetRemainDistance();
                }
            }
        }
    }

    private string GetRemainTime()
    {
        float remain_time = Mathf.Max(0.0f, PlayerInfo.Instance.CurLevel.ModeParam0 - Field.Instance.FightTime);
        // The text is seconds and hundredths: 7.25 seconds left gives "07:25". The seconds wrap at
        // 60, which the 10-second threshold keeps from showing.
        int sec = (int)(remain_time % 60);
        int msec = (int)((remain_time - Mathf.Floor(remain_time)) * 100.0f);
        return string.Format("{0:D2}", sec) + ":" + string.Format("{0:D2}", msec);
    }

    private string GetRemainDistance()
    {
        float remain_dist = PlayerInfo.Instance.CurLevel.ModeParam0 - ScrollController.Instance.Offset;
        // Distance is divided by 10 and shown in the same two-part form: 123.4 left gives 12.34
        // and the text "12:34".
        int sec = (int)(remain_dist / 10.0f);
        int msec = (int)((remain_dist / 10.0f - Mathf.Floor(remain_dist / 10.0f)) * 100.0f);
        return string.Format("{0:D2}", sec) + ":" + string.Format("{0:D2}", msec);
    }
}
