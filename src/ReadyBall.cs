/*
 * A ball slot in a loadout screen. Create stores the ball's mode, subtype and rank, and
 * UpdateState turns them into sprites and flags. Clicks or drag-drops swap subtype and rank
 * between two balls of the same mode. One static field, shared by every instance, tracks the
 * selected ball: the first click marks a ball and the next click on an unlocked ball swaps with
 * it. Enter and Leave play tween sets, and Leave destroys the object once its longest tween ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReadyBall : MonoBehaviour
{
    public delegate void DgtSelect(ReadyBall rb, bool is_sel);
    public DgtSelect OnSelect;

    public delegate void DgtSwap(ReadyBall self, ReadyBall other);
    public DgtSwap  OnSwap;

    public Vector3 PressStartPos = new Vector3();

    public UISprite UISpriteBG;
    public UISprite UISpriteIcon;
    public UISprite UISpriteSelect;
    public GameObject RootLock;
    public GameObject RootFlagNew;
    public GameObject RootFlagLow;

    public UITweener[] TweenEnter;
    public UITweener[] TweenLeave;
    public List<UITweener> TweenJump = new List<UITweener>();
    public UITweener[] TweenIdle;

    public AudioClip AudioClipSelect;
    public AudioClip AudioClipChange;

    public Ball.BallMode BMode;
    public int BallSubType;
    public int BallRank;
    /// <summary>
    /// Shared by all instances. Null means no ball is waiting for a partner, and OnClick uses it to
    /// choose between marking and swapping.
    /// </summary>
    static ReadyBall m_select_ball = null;

    private bool m_locked = false;
    public bool Locked
    {
        get { return m_locked; }
        set
        {
            // Setting this also shows or hides the lock overlay, and OnClick ignores clicks while
            // it is true.
            m_locked = value;
            RootLock.gameObject.SetActive(value);
        }
    }

    public string BallKey
    {
        get
        {
            // Casts the stored int back to the enum for Item and Effect modes and returns its
            // name; any other mode gives an empty string.
            if (BMode == Ball.BallMode.Item)
            {
                return ((Ball.ItemBallType) (BallSubType)).ToString();
            }
            else if (BMode == Ball.BallMode.Effect)
            {
                return ((Ball.EffectBallType) (BallSubType)).ToString();
            }
            return string.Empty;
        }
    }

    public void Create(Ball.BallMode bm, int st, int rank)
    {
        BMode = bm;
        BallSubType = st;
        BallRank = rank;
        UpdateState();

        foreach (UITweener tw in TweenIdle)
        {
            // Idle tweens run only for non-Lock balls, so lock slots stay still.
            tw.enabled = bm != Ball.BallMode.Lock;
        }
    }

    void Update()
    {
    }

    public void UpdateState()
    {
        if (BMode == Ball.BallMode.Lock)
        {
            UISpriteIcon.spriteName = "Lock";
            // Lock mode always uses the rank-1 black background, whatever BallRank holds.
            UISpriteBG.spriteName = "ball_black_rank1";
            
        }
        else if (BMode == Ball.BallMode.Item)
        {
            UISpriteIcon.spriteName = ((Ball.ItemBallType) (BallSubType)).ToString();
            // The background name is built from colour and rank; for example, rank 2 gives
            // ball_red_rank2.
            UISpriteBG.spriteName = "ball_red_rank" + BallRank.ToString();
        }
        else if (BMode == Ball.BallMode.Effect)
        {
            UISpriteIcon.spriteName = ((Ball.EffectBallType)(BallSubType)).ToString();
            UISpriteBG.spriteName = "ball_blue_rank" + BallRank.ToString();
        }
        UISpriteIcon.MakePixelPerfect();
        UISpriteBG.MakePixelPerfect();

        // The key is per mode and subtype; for example, Item with subtype 3 gives FlagNew_Item3.
        // The key is written the first time, so the new flag shows only on the first display of
        // that ball.
        string pn = "FlagNew_" + BMode.ToString() + BallSubType.ToString();
        if (!PlayerPrefs.HasKey(pn) && BMode != Ball.BallMode.Lock)
        {
            PlayerPrefs.SetInt(pn, 0);
            RootFlagNew.SetActive(true);
        }
        else
        {
            RootFlagNew.SetActive(false);
        }

        // Shows the low flag when the rank is under the current level's reference rank.
        // PlayerInfo.Instance.CurLevel must be set before UpdateState runs.
        if (BallRank < PlayerInfo.Instance.CurLevel.RefBallRank && BMode != Ball.BallMode.Lock)
        {
            RootFlagLow.SetActive(true);
        }
        else
        {
            RootFlagLow.SetActive(false);
        }
    }

    private void PlayTweenJump()
    {
        foreach (UITweener tw in TweenJump)
        {
            tw.enabled = true;
            // Reset before Play restarts the jump from its start, even if an earlier jump is still
            // running.
            tw.Reset();
            tw.Play(true);
        }
    }

    public void Enter()
    {
        foreach (UITweener tw in TweenEnter)
        {
            tw.enabled = true;
            tw.Play(true);
        }
    }

    public void Leave()
    {
        float d = 0.0f;
        foreach (UITweener tw in TweenLeave)
        {
            tw.enabled = true;
            tw.Play(true);

            // Destruction waits for the longest leave tween so every tween can finish; with no
            // leave tweens the delay is zero.
            d = Mathf.Max(d, tw.duration);
        }

        DestroyObject(gameObject, d);
    }

    public void Select(bool v)
    {
        if (v)
        {
            UISpriteSelect.gameObject.SetActive(true);
            m_select_ball = this;
            PlayTweenJump();

            if (AudioClipSelect != null)
            {
                AudioManager.Instance.Play(AudioClipSelect, false, false, 1.0f);
            }
        }
        else
        {
            // Second selection: swaps with the ball marked earlier, which may be this same ball,
            // then clears that ball's highlight and the shared mark.
            SwapBall(m_select_ball.gameObject);
            m_select_ball.UISpriteSelect.gameObject.SetActive(false);
            m_select_ball = null;

            if (AudioClipChange != null)
            {
                AudioManager.Instance.Play(AudioClipChange, false, false, 1.0f);
            }
        } 

        if (OnSelect != null)
        {
            OnSelect(this, v);
        }
    }

    void OnClick()
    {
        if (BMode == Ball.BallMode.Lock || Locked)
        {
            return;
        }

        if (m_select_ball == null)
        {
            Select(true);
        }
        else
        {
            Select(false);
        }
    }

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            // The collider stays off for the whole press. On release it is re-enabled and the ball
            // snaps back to the position saved here.
            GetComponent<BoxCollider>().enabled = false;
            PressStartPos = transform.localPosition; 
        }
        else
        {
            GetComponent<BoxCollider>().enabled = true;
            transform.localPosition = PressStartPos;
        }
    }

    void OnDrop(GameObject obj_drop)
    {
        // Dropping another object here swaps with it; SwapBall ignores objects without a
        // ReadyBall.
        SwapBall(obj_drop);
    }

    public void SwapBall(GameObject obj_other)
    {
        ReadyBall rb = obj_other.GetComponent<ReadyBall>();
        if (rb == null)
        {
            return;
        }

        // Only balls of the same mode trade contents, so an Item ball never receives an Effect
        // subtype.
        if (rb.BMode != this.BMode)
        {
            return;
        }

        // Only subtype and rank are exchanged; mode, lock state and position stay with each
        // object.
        int other_sub_type = rb.BallSubType;
        int other_rank = rb.BallRank;
        rb.BallSubType = BallSubType;
        rb.BallRank = BallRank;
        BallSubType = other_sub_type;
        BallRank = other_rank;
        PlayTweenJump();
        rb.PlayTweenJump();
        UpdateState();
        rb.UpdateState();

        // Both sides' OnSwap handlers fire, each with its own ball as the first argument.
        if (OnSwap != null)
        {
            OnSwap(this, rb);
        }

        if (rb.OnSwap != null)
        {
            rb.OnSwap(rb, this);
        }
    }
}
