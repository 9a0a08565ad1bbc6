/*
 * Keeps one object alive across scene loads and reports app resume, pause and quit to the Umeng
 * analytics library, resuming again whenever the app unpauses.
 */
using UnityEngine;

public class UmengManager : MonoBehaviour {
	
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
	}
	
	void OnApplicationQuit ()
	{
		Umeng.Analytics.onKillProcess();
	}
}
