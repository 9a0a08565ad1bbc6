using UnityEngine;

public class UmengManager : MonoBehaviour {
	
	/// <summary>
	/// Last pause state reported by the engine.
	/// </summary>
	bool isPause = false;
	
	void Awake()
	{
		DontDestroyOnLoad(transform.gameObject);
		Umeng.Analytics.onResume(Umeng.Analytics.AppKey, Umeng.Analytics.ChannelId);
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus)
		{
			Umeng.Analytics.onPause();
		}
		else
		{
			Umeng.Analytics.onResume(Umeng.Analytics.AppKey, Umeng.Analytics.ChannelId);
		}
		isPause = pauseStatus;
	}
	
	void OnApplicationQuit ()
	{
		Umeng.Analytics.onKillProcess();
	}
}
