/*
 * A Unity UI component for one ball slot. Create collects its child tweeners by tween group, sets
 * the rank and sprites, and forces the unselected tween state. Each frame, Update runs out a timed
 * lock and adds up time while the ball is selected. The Level, Locked and Selected setters drive
 * tween playback, and UpdateEnergy compares the Vehicle's energy with the threshold for the
 * current level to show a fill bar or a level-up marker. Clicks that were not drags ask Vehicle to
 * level the ball up; presses and drags are passed on to FightBG.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ball : MonoBehaviour 
{
    public enum BallColor
    {
        Red = 1,
        Green = 2,
        Blue = 4
    }

    public enum BallMode
    {
        Item,
        Effect,
        Income,
        Lock
    }

    public BallColor MyColor;
	public BallMode Mode = BallMode.Item;
	/// <summary>
	/// Holds an ItemBallType or an EffectBallType value as an int, depending on Mode; it is read
	/// back through casts in ModeSubTypeString and UpdateColor.
	/// </summary>
	public int ModeSubType = 0;

    public enum ItemBallType
	{
		LineArea,
		LineMulti,
		LinePenetrate,

		CurveArea,
		CurveMulti,
		CurvePenetrate,

		TraceArea,
		TraceMulti,
		TracePenetrate,
	}

	public enum EffectBallType
	{
		AmmorBreak,
		Blood,
		Crazy,
		Dizzy,
		ExplodeCorpse,
		Hamstring,
		Poison,
		Stone,
		Translate,
	}

	// A level's ball slot with no ball in it (empty or locked): a value outside the enums, so the
	// Enum.GetNames counts (array sizes, save keys) stay as they are.
	public const ItemBallType NoItemBall = (ItemBallType)(-1);
	public const EffectBallType NoEffectBall = (EffectBallType)(-1);

    /// <summary>
    /// UpdateEnergy indexes this by Level, so the energy needed to fill the bar at level L is
    /// EnergyEXP[L]; for example, level 2 needs 300.
    /// </summary>
    static public float[] EnergyEXP = { 0, 100, 300, 500, 800 };

    /// <summary>
    /// Gives the enum name for Item and Effect, and an empty string for Income and Lock. A value
    /// outside the enum, such as NoItemBall, formats as its number, "-1".
    /// </summary>
    public string ModeSubTypeString
	{
		get
		{
            if (Mode == BallMode.Item)
				return ((ItemBallType)ModeSubType).ToString ();
			else if (Mode == BallMode.Effect)
				return ((EffectBallType)ModeSubType).ToString ();

			return string.Empty;
		}
	}

	public GameObject PrefabLevelupFX;

	// Variables
	private  UITweener m_ts_level_up = null;
	/// <summary>
	/// Cleared on press and set on drag, so OnClick can ignore the click that ends a drag.
	/// </summary>
	private bool m_drag_flag = false;
	/// <summary>
	/// Grows only while Selected is true; nothing here resets it.
	/// </summary>
	private float m_used_time = 0f;

	public float UsedTime
	{
		get
		{
			return this.m_used_time;
		}
	}

    // LOCK
    public GameObject LockRoot;
    public UITweener[] TweenLock;

    public GameObject LevelupRoot;
    public UISprite UISpriteEngergyProg;
    public UISprite UISpriteIcon;
    public UISprite UISpriteBack;

    public int MaxLevel = 3;
    public int InitLevel = 1;
    private int m_cur_level = 1;
    private bool m_is_locked = false;
    private float m_locked_time = 10f;
    private float m_locked_time_counter = 0;

    public List<UITweener> m_tween_selected = new List<UITweener>();
    public List<UITweener> m_tween_unselected = new List<UITweener>();
    private bool m_selected = false;

    public AudioClip AudioClipLevelup;

	// Use this for initialization
	public void Create(BallMode mode, int st, int rank) 
    {
		// Find tweener objects
		TweenScale[] ts_arr = GetComponentsInChildren<TweenScale> ();
		foreach (var v in ts_arr)
		{
			// If several TweenScale children are in this group, the last one found is kept.
			if(v.tweenGroup == (int)TI.TweenGroup.EnergyLevelup)
			{
				m_ts_level_up = v;
			}
		}

        UITweener[] tween_arr = GetComponentsInChildren<UITweener>();
        foreach (var v in tween_arr)
        {
			if (v.tweenGroup == (int)TI.TweenGroup.Selected)
            {
                m_tween_selected.Add(v);
            }
			else if(v.tweenGroup == (int)TI.TweenGroup.Unselected)
            {
                m_tween_unselected.Add(v);
            }
        }

        // Writes m_cur_level directly rather than through Level, so no level-up animation or
        // effect plays. It comes before UpdateColor because the back sprite name uses the rank.
        InitLevel = m_cur_level = rank;

		UpdateColor (mode, st);

        // Set to true first so the Selected setter sees a change and actually enables the
        // unselected tweens.
        m_selected = true;
        Selected = false;

        // Runs after the level and mode are set, because both decide whether the bar shows.
        UpdateEnergy();
	}

    void Update()
    {
        if( Locked == true )
        {
            m_locked_time_counter += Time.deltaTime;
            // Setting Locked to false also resets the counter, so a later lock starts counting
            // from zero.
            if( m_locked_time_counter > LockedTime)
            {
                Locked = false;
            }
        }

        if( Selected == true)
        {
            m_used_time += Time.deltaTime;
        }
    }

	public void UpdateColor(BallMode mode, int st)
	{
		Mode = mode;
        ModeSubType = st;

		if( Mode == BallMode.Item )
		{
			// The sprite name joins colour and rank, e.g. rank 2 in Item mode gives
			// "ball_red_rank2". Income mode changes neither sprite.
			UISpriteBack.spriteName = "ball_red_rank" + m_cur_level.ToString();
			UISpriteIcon.spriteName = ((ItemBallType)st).ToString();
		}
        else if (Mode == BallMode.Effect)
        {
            UISpriteBack.spriteName = "ball_blue_rank" + m_cur_level.ToString();
            UISpriteIcon.spriteName = ((EffectBallType)st).ToString();
        }
        else if (Mode == BallMode.Lock)
        {
            UISpriteBack.spriteName = "ball_black_rank" + m_cur_level.ToString();
            UISpriteIcon.spriteName = "Lock";
        }

        UISpriteBack.MakePixelPerfect ();
        UISpriteIcon.MakePixelPerfect ();
	}

    #region ATTR
    public bool Locked
    {
        get { return this.m_is_locked; }
        set {
            this.m_is_locked = value;
            // Reset on every assignment, so locking again restarts the full LockedTime.
            this.m_locked_time_counter = 0f;

            if ( this.m_is_locked == true )
            {
                foreach (var tw in TweenLock)
                {
                    tw.enabled = true;
                    // Play(true) runs the lock tweens forward and Play(false) runs them in reverse
                    // to undo the lock look.
                    tw.Play( true );
                }
            }
            else
            {
                foreach (var tw in TweenLock)
                {
                    tw.enabled = true;
                    tw.Play( false );
                }
            }
        }
    }

    public float LockedTime
    {
        get { return this.m_locked_time; }
        set { this.m_locked_time = value; }
    }

    public int Level
    {
        get { return this.m_cur_level; }
        set 
        {
            if (value != this.m_cur_level)
            {
                this.m_cur_level = value;

                // Play Animation
                m_ts_level_up.enabled = true;
                // Reset before Play makes the scale pop restart from its beginning even if it is
                // still playing.
                m_ts_level_up.Reset();
                m_ts_level_up.Play( true );

                if ( PrefabLevelupFX != null )
                {
                    GameObject go_fx = Object.Instantiate(PrefabLevelupFX) as GameObject;
                    // Parenting under the ball with unit scale and zero local position centres the
                    // effect on the ball.
                    go_fx.transform.parent = transform;
                    go_fx.transform.localScale = Vector3.one;
                    go_fx.transform.localPosition = Vector3.zero;
                }

                // Refreshes the back sprite so it shows the new rank.
                UpdateColor (Mode, ModeSubType);
            }
        }
    }

    /// <summary>
    /// 是否被选为当前 VEHICLE 功能炮塔
    /// </summary>
    public bool Selected
    {
        get { return this.m_selected; }
        set
        {
            if (this.m_selected != value)
            {
                this.m_selected = value;

                if (value == true)
                {
                    foreach (var tw in m_tween_unselected)
                    {
                        tw.enabled = false;
                    }
                    foreach (var tw in m_tween_selected)
                    {
                        tw.enabled = true;
                        tw.Reset();
                        tw.Play( true );
                    }
                }
                else
                {
                    foreach (var tw in m_tween_selected)
                    {
                        tw.enabled = false;
                    }
                    foreach (var tw in m_tween_unselected)
                    {
                        tw.enabled = true;
                        tw.Reset();
                        tw.Play( true );
                    }
                }
            }
        }
    }

    public void UpdateEnergy()
    {
        if (Level == MaxLevel || Mode == Ball.BallMode.Lock)
        {
            UISpriteEngergyProg.gameObject.SetActive( false );
            LevelupRoot.SetActive( false );
        }
        else
        {
            // Example: at level 1 with 50 energy, 50/100 gives 0.5, so the bar is half full and
            // the level-up root is hidden. With 150 energy the value clamps to 1, the bar hides
            // and LevelupRoot shows.
            float val = Mathf.Clamp01(Vehicle.Instance.Energy / EnergyEXP[Level]);
            UISpriteEngergyProg.fillAmount = val;
            UISpriteEngergyProg.gameObject.SetActive( (val!=1) );

            LevelupRoot.SetActive( val == 1 );
        }
	}
	#endregion

	private void OnPress(bool press)
	{
		if (press == true)
			m_drag_flag = false;

		// Both press and release go to FightBG whether or not a drag happened.
		FightBG.Instance.OnPress (press);
	}

	private void OnDrag(Vector2 delta)
	{
		m_drag_flag = true;
		FightBG.Instance.OnDrag (delta);
	}

	private void OnClick()
	{
		if( m_drag_flag == false )
		{
			// Vehicle decides whether the level-up happens; the sound plays only when it reports
			// success.
			bool levelup_flag = Vehicle.Instance.LevelupBall( this );

			if( levelup_flag == true && AudioClipLevelup != null )
			{
				AudioManager.Instance.Play(AudioClipLevelup, false, false, 1.0f);
			}
		}
	}
}
