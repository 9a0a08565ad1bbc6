/*
 * Animates one box of the shell game through its states and grants its prize. Create places it at
 * x = (idx - 2) * 120, so slots 0 to 4 sit at -240 to 240, and shows the prize, an open-box icon
 * and the count. GoIn hides the count and, when its first tween ends, shows the closed box and
 * marks GoIned; Switch tweens between slots. A click while Waiting hands the slot to the parent,
 * whose ShowReward sends this box through ToCenter into OpenBox, where the prize is added to the
 * player's totals, or marks it End.
 */
using UnityEngine;

public class UI_GambleGBoxPart : MonoBehaviour
{
    public enum State
    {
        Idle,
        GoIn,
        GoIned,
        ToCenter,
        Switch,
        Waiting,
        OpenBox,
        End,
    }

    public UITweener[] UITweenIdle;
    public UITweener[] UITweenGoIn;
    public UITweener[] UITweenOpenBox;
    public UITweener[] UITweenToCenter;
    public TweenPosition UITweenSwitch;

    public UISprite UISpriteItem;
    public UISprite UISpriteIcon;
    public UILabel UILabelValue;

    /// <summary>
    /// Horizontal spacing between slots; slot positions are derived from an index, with slot 2 at x
    /// = 0.
    /// </summary>
    private static int s_interval = 120;

    private State m_state;
    public State CurState { get { return m_state; } }

    /// <summary>
    /// Slot the box occupies or is moving to; Switch updates it as soon as the move starts.
    /// </summary>
    private int m_cur_idx;

    private UI_GambleGBox.BoxItem m_item;
    public UI_GambleGBox.BoxItem Item { get { return m_item; } }

    private UI_GambleGBox m_parent;

    public void Create(UI_GambleGBox parent, int idx, UI_GambleGBox.BoxItem item)
    {
        m_item = item;
        m_cur_idx = idx;
        m_parent = parent;

        transform.localPosition = new Vector3((m_cur_idx - 2) * s_interval, 0, 0);
        UISpriteItem.spriteName = item.Key;
        UISpriteItem.MakePixelPerfect();

        UISpriteIcon.spriteName = "box_open";
        UISpriteIcon.MakePixelPerfect();

        UILabelValue.text = item.Count.ToString();

        Idle();
    }

    void Update()
    {

    }

    public void Idle()
    {
        m_state = State.Idle;
        foreach (UITweener tw in UITweenIdle)
        {
            tw.enabled = true;
            tw.Reset();
            tw.Play(true);
        }
    }

    public void GoIn()
    {
        m_state = State.GoIn;
        UILabelValue.gameObject.SetActive(false);
        foreach (UITweener tw in UITweenGoIn)
        {
            tw.enabled = true;
            tw.Reset();
            tw.Play(true);
        }

        // Only the first GoIn tween signals completion, so GoIned waits for that tween alone.
        UITweenGoIn[0].onFinished = this.OnGoInFinish;
    }

    void OnGoInFinish(UITweener tw)
    {
        m_state = State.GoIned;
        UISpriteIcon.spriteName = "box";
        UISpriteIcon.MakePixelPerfect();
    }

    /// <summary>
    /// Tweens from this box's recorded slot, not its current transform, to the target slot at 0.05
    /// s per slot of distance, e.g. slot 0 to 4 takes 0.2 s. The state stays Switch after the move,
    /// which the parent also accepts as ready.
    /// </summary>
    public void Switch(int idx)
    {
        m_state = State.Switch;

        UITweenSwitch.from = new Vector3((m_cur_idx - 2) * s_interval, 0, 0);
        UITweenSwitch.to = new Vector3((idx - 2) * s_interval, 0, 0);
        UITweenSwitch.duration = 0.05f * Mathf.Abs(m_cur_idx - idx);

        UITweenSwitch.enabled = true;
        UITweenSwitch.Reset();
        UITweenSwitch.Play(true);

        m_cur_idx = idx;
    }

    public void Waiting()
    {
        m_state = State.Waiting;
    }

    /// <summary>
    /// Only TweenPosition entries get a start at the box's current position, an end at the centre
    /// (0, 0, -11) and the callback into OpenBox; other tweens just replay.
    /// </summary>
    public void ToCenter()
    {
        foreach (UITweener tw in UITweenToCenter)
        {
            if (tw is TweenPosition)
            {
                TweenPosition tp = tw as TweenPosition;
                tp.from = transform.localPosition;
                tp.to = new Vector3(0, 0, -11);
                tp.onFinished = this.OnToCenterFinish;
            }

            tw.enabled = true;
            tw.Reset();
            tw.Play(true);
        }
    }

    void OnToCenterFinish(UITweener tw)
    {
        OpenBox();
    }

    public void OpenBox()
    {
        m_state = State.OpenBox;
        UISpriteIcon.spriteName = "box_open";
        UISpriteIcon.MakePixelPerfect();
        UILabelValue.gameObject.SetActive(true);
        foreach (UITweener tw in UITweenOpenBox)
        {
            tw.enabled = true;
            tw.Reset();
            tw.Play(true);
        }

        // The prize type comes from the key's prefix: GP, CP or KEY add Count to the matching
        // PlayerInfo total, and any other key grants nothing.
        if (m_item.Key.IndexOf("GP") == 0)
        {
            PlayerInfo.Instance.GP += m_item.Count;
        }
        else if (m_item.Key.IndexOf("CP") == 0)
        {
            PlayerInfo.Instance.CP += m_item.Count;
        }
        else if (m_item.Key.IndexOf("KEY") == 0)
        {
            PlayerInfo.Instance.MagicKey += m_item.Count;
        }
    }

    public void End()
    {
        m_state = State.End;
    }

    /// <summary>
    /// Only Waiting boxes respond, passing their slot so the parent can find them in its array.
    /// </summary>
    void OnClick()
    {
        if (CurState == State.Waiting)
        {
            m_parent.ShowReward(m_cur_idx);
        }
    }
}
