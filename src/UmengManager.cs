using UnityEngine;

public class UmengManager : MonoBehaviour {
	
	/// <summary>
	/// Assumes pause and resume callbacks strictly alternate; starting true makes the first
	/// callback report a pause.
	/// </summary>
	bool isPause = true;
	
	void Awake()
	{
		DontDestroyOnLoad(transform.gameObject);
		Umeng.Analytics.onResume(Umeng.Analytics.AppKey, Umeng.Analytics.ChannelId);
	}
	
	void OnApplicationPause()
	{
		if(isPause)
		{
			Umeng.Analytics.onPause();
		}
		else
		{
			Umeng.Analytics.onResume(Umeng.Analytics.AppKey, Umeng.Analytics.ChannelId);
		}
		isPause = !isPause;
	}
	
	void OnApplicationQuit ()
	{
		Umeng.Analytics.onKillProcess();
	}
}
