// Replaces the NGUI 2.x UI kit: IgnoreTimeScale, a MonoBehaviour base that measures real (unscaled) time.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
	float mLastRealTime;
	bool mTimeStarted;

	void OnEnable()
	{
		RestartRealTime();
	}

	// The next UpdateRealTimeDelta() counts from now.
	internal void RestartRealTime()
	{
		mLastRealTime = Host.RealTime;
		mTimeStarted = true;
	}

	// Real seconds since the previous call (or since RestartRealTime; 0 on the first).
	internal float UpdateRealTimeDelta()
	{
		float now = Host.RealTime;
		float delta = mTimeStarted ? now - mLastRealTime : 0f;
		mLastRealTime = now;
		mTimeStarted = true;
		return Mathf.Max(0f, delta);
	}
}
