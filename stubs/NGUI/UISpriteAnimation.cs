// Replaces the NGUI 2.x UI kit: UISpriteAnimation, plays the sprites of an atlas whose names share a prefix as frames.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	[HideInInspector][SerializeField] int mFPS = 30;
	[HideInInspector][SerializeField] string mPrefix = "";
	[HideInInspector][SerializeField] bool mLoop = true;

	/// <summary>
	/// Whether frames advance on real time, so the animation runs while the game is paused.
	/// </summary>
	public bool ignoreTimeScale = false;

	UISprite mSprite;
	readonly List<string> mSpriteNames = new List<string>();
	float mDelta;
	float mLastRealTime = -1f;
	int mIndex;
	bool mActive = true;

	/// <summary>
	/// The number of frames: sprites of the atlas whose names start with the prefix.
	/// </summary>
	public int frames { get { return mSpriteNames.Count; } }

	public int framesPerSecond
	{
		get { return mFPS; }
		set { mFPS = value; }
	}

	/// <summary>
	/// The prefix of the frames' sprite names; setting it collects the frames again.
	/// </summary>
	public string namePrefix
	{
		get { return mPrefix; }
		set
		{
			if (mPrefix != value)
			{
				mPrefix = value;
				RebuildSpriteList();
			}
		}
	}

	public bool loop
	{
		get { return mLoop; }
		set { mLoop = value; }
	}

	/// <summary>
	/// False once an animation that does not loop has shown its last frame.
	/// </summary>
	public bool isPlaying { get { return mActive; } }

	void Start()
	{
		RebuildSpriteList();
	}

	void Update()
	{
		float delta;
		if (ignoreTimeScale)
		{
			float now = Host.RealTime;
			delta = mLastRealTime < 0f ? 0f : Mathf.Max(0f, now - mLastRealTime);
			mLastRealTime = now;
		}
		else
		{
			delta = Time.deltaTime;
		}

		if (!mActive || mFPS <= 0) return;

		// A single frame (or none: the art is blank) is shown for one frame's time; looping keeps it up.
		if (mSpriteNames.Count <= 1)
		{
			if (mLoop) return;
			mDelta += delta;
			if (mDelta >= 1f / mFPS) mActive = false;
			return;
		}

		mDelta += delta;
		float rate = 1f / mFPS;
		while (mActive && mDelta >= rate)
		{
			mDelta -= rate;
			if (++mIndex >= mSpriteNames.Count)
			{
				mIndex = 0;
				mActive = mLoop;
			}
			if (mActive) ShowFrame();
		}
	}

	void OnEnable()
	{
		mLastRealTime = -1f;
	}

	/// <summary>
	/// Collects the frames again from the sprite's current atlas, in name order.
	/// </summary>
	public void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
		if (mSprite == null || mSprite.atlas == null) return;

		List<UIAtlas.Sprite> sprites = mSprite.atlas.spriteList;
		if (sprites == null) return;
		foreach (UIAtlas.Sprite s in sprites)
		{
			if (s == null || s.name == null) continue;
			if (string.IsNullOrEmpty(mPrefix) || s.name.StartsWith(mPrefix, System.StringComparison.Ordinal))
				mSpriteNames.Add(s.name);
		}
		mSpriteNames.Sort(System.StringComparer.Ordinal);
	}

	/// <summary>
	/// Starts the animation over from its first frame.
	/// </summary>
	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		if (mSprite == null) RebuildSpriteList();
		if (mSpriteNames.Count > 0) ShowFrame();
	}

	void ShowFrame()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		if (mSprite == null) return;
		mSprite.spriteName = mSpriteNames[mIndex];
		mSprite.MakePixelPerfect();
	}
}
