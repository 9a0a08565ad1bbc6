/*
 * Shows one active vehicle buff. Create sets the icon from the player's buff record and plays the
 * enter tweens, Update redraws the remaining time every frame, and Leave plays the exit tweens and
 * destroys the object when the first one ends.
 */
using UnityEngine;


public class UI_BuffUnit : MonoBehaviour
{
    public UISprite UISpriteIcon;
    public UILabel UILabelTime;
    public UITweener[] UITweenEnter;
    public UITweener[] UITweenLeave;

    private string m_key;
    public string Key { get { return m_key; } }

    public void Create(string k)
    {
        m_key = k;
        Refresh();
        Enter();
    }

    public void Enter()
    {
        foreach (var v in UITweenEnter)
        {
            v.enabled = true;
            v.Reset();
            v.Play(true);
        }
    }

    public void Leave()
    {
        foreach (var v in UITweenLeave)
        {
            v.enabled = true;
            v.Reset();
            v.Play(true);
        }

        // Destruction waits on the first leave tween, so UITweenLeave needs at least one entry.
        UITweenLeave[0].onFinished = OnLeaveFinish;
    }

    void OnLeaveFinish(UITweener tw)
    {
        GameObject.DestroyObject(gameObject);
    }

    private void Refresh()
    {
        if (PlayerInfo.Instance.VehicleBuffInfos.ContainsKey(m_key))
        {
            var boost = PlayerInfo.Instance.VehicleBuffInfos[m_key];
            UISpriteIcon.spriteName = boost.Boost.ToString();
            UISpriteIcon.MakePixelPerfect();
        }
    }

    void Update()
    {
        if (PlayerInfo.Instance.VehicleBuffInfos.ContainsKey(m_key))
        {
            var boost = PlayerInfo.Instance.VehicleBuffInfos[m_key];
            int sec = boost.RemainTime;
            // Remaining seconds show as minutes:seconds with two-digit seconds, so 125 reads 2:05.
            // Once the buff record is gone, the label keeps its last text.
            UILabelTime.text = (sec / 60).ToString() + ":" + string.Format("{0:D2}", sec % 60);
        }
    }
}
