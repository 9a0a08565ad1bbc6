// Replaces the NGUI 2.x UI kit: UITweener, the base of the tweens that animate a value over a duration.
using UnityEngine;

public abstract class UITweener : IgnoreTimeScale
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public delegate void OnFinished(UITweener tween);

	public Style style = Style.Once;

	/// <summary>
	/// Maps the tween's progress (0..1) to the blend between from and to. The default is a straight line.
	/// </summary>
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));

	/// <summary>
	/// Whether the tween runs on real time, so that it goes on while the game is paused (Time.timeScale 0).
	/// </summary>
	public bool ignoreTimeScale = true;

	/// <summary>
	/// Seconds to wait after the tween starts before it moves.
	/// </summary>
	public float delay = 0f;

	public float duration = 1f;

	/// <summary>
	/// A free number that lets the game pick tweens out of a group.
	/// </summary>
	public int tweenGroup = 0;

	/// <summary>
	/// Called each time a Once tween reaches its end.
	/// </summary>
	[System.NonSerialized]
	public OnFinished onFinished;

	bool mStarted;
	float mDelayLeft;
	float mFactor;
	float mDirection = 1f;   // +1 forward, -1 backward

	void Start()
	{
		// Puts the value at its starting point without advancing; the first Update moves it.
		Step(0f);
	}

	void Update()
	{
		Step(ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime);
	}

	void OnDisable()
	{
		mStarted = false;
	}

	/// <summary>
	/// Starts (or turns) the tween: forward from "from" to "to", or backward. The tween is enabled; it
	/// continues from where it is, so call Reset first to start it over.
	/// </summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
		Step(0f);
	}

	/// <summary>
	/// Puts the tween back at the start of its current direction (from when forward, to when backward) and
	/// applies that value; the delay counts again.
	/// </summary>
	public void Reset()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	// Advances the tween by delta seconds.
	void Step(float delta)
	{
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
		}

		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f) return;
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}

		float perSecond = duration > 0f ? 1f / duration : 1000f;
		mFactor += perSecond * mDirection * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mDirection = -mDirection;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mDirection = -mDirection;
			}
		}

		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);

			if (onFinished != null) onFinished(this);

			// Stops unless the callback started it again in the other direction (or reset it).
			if ((mFactor == 1f && mDirection > 0f) || (mFactor == 0f && mDirection < 0f)) enabled = false;
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	void Sample(float factor, bool isFinished)
	{
		float t = Mathf.Clamp01(factor);
		if (animationCurve != null) t = animationCurve.Evaluate(t);
		OnUpdate(t, isFinished);
	}

	/// <summary>
	/// Applies the value at that point of the tween (0 = from, 1 = to).
	/// </summary>
	internal abstract void OnUpdate(float factor, bool isFinished);
}
