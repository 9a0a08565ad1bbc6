/*
 * Fills a city-completion box with the city's GP reward and star count from PlayerInfo, shows the
 * tip root, and plays the enter sound through AudioManager.
 */
using UnityEngine;

public class UI_MsgBoxFirstCSG : MonoBehaviour
{
	public UILabel UILabelGP;
	public UILabel UILabelStar;
	public GameObject RootTip;
	public AudioClip AudioClipEnter;

	public void Create(string city)
	{
		int gp = PlayerInfo.Instance.GetRewardPassCity(city);
		UILabelGP.text = gp.ToString();
		UILabelStar.text = PlayerInfo.Instance.GetCityStarCount(city).ToString();
		RootTip.SetActive(true);
		AudioManager.Instance.Play(AudioClipEnter, false, true, 1f);
	}

	void OnDestroy()
	{
	}

	void Update()
	{
	}
}
