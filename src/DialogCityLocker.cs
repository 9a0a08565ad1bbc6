/*
 * Shows the unlock prompt for a locked city and lets the player pay its cost in magic keys;
 * Refresh hides the GP buttons, although their handlers exist. Create looks up both costs, wires
 * the buttons and fills the labels. Paying only calls PlayerInfo.UnlockCity. Update polls
 * IsCityLock each frame and, on the first frame it reads the city as unlocked, plays the unlock
 * tweens, whose first finish opens the city.
 */
using UnityEngine;

public class DialogCityLocker : DialogBase {

	public UILabel UILabelRemain;
	public UILabel UILabelExpendGP;
	public UILabel UILabelExpendKey;
	public UILabel UILabelCityName;

	public UIButtonMessage UIBtnMsgBuyGP;
	public UIButtonMessage UIBtnMsgUnlockGP;
	public UIButtonMessage UIBtnMsgBuyKey;
	public UIButtonMessage UIBtnMsgUnlockKey;
	public UIButtonMessage UIBtnMsgClose;

	public GameObject RootUnlockBG;
	public GameObject RootIdleFX;

	public UITweener[] TweenUnlock;

    public UILabel UILabelReqCity;
    public UILabel UILabelReqCount;

    public UILabel UILabelHasCount;

	private WorldDB.CityInfo m_city_info;

	private int m_exp_gp;
	private int m_exp_key;

	/// <summary>
	/// Guards Update so the unlock tweens start only once.
	/// </summary>
	private bool m_is_unlocking;

    /// <summary>
    /// Both cost tables are indexed by the city's position in WorldDB.Cities, so the city must be
    /// in that list.
    /// </summary>
    public void Create(string city)
	{
		m_city_info = WorldDB.Instance.FindCityByKey(city);
		m_exp_gp = WorldDB.UnlockCityTableGP[WorldDB.Instance.Cities.IndexOf(m_city_info)];
		m_exp_key = WorldDB.UnlockCityTableKey[WorldDB.Instance.Cities.IndexOf(m_city_info)];

		UIBtnMsgUnlockGP.target = this.gameObject;
		UIBtnMsgUnlockGP.functionName = "OnClickUnlockGP";

		UIBtnMsgUnlockKey.target = this.gameObject;
		UIBtnMsgUnlockKey.functionName = "OnClickUnlockKey";

		UIBtnMsgClose.target = this.gameObject;
		UIBtnMsgClose.functionName = "OnClose";

		UIBtnMsgBuyGP.target = this.gameObject;
		UIBtnMsgBuyGP.functionName = "OnBuyGP";

		UIBtnMsgBuyKey.target = this.gameObject;
		UIBtnMsgBuyKey.functionName = "OnBuyKey";

		Refresh();
	}

	public override void Update()
	{
		base.Update();

		if (!PlayerInfo.Instance.IsCityLock(m_city_info.Key))
		{
			if (!m_is_unlocking)
			{
				m_is_unlocking = true;

				foreach (UITweener tw in TweenUnlock)
				{
					tw.enabled = true;
					tw.Reset();
					tw.Play(true);
				}
				// Only the first tween's finish opens the city view.
				TweenUnlock[0].onFinished = OnUnlockFinish;

				RootIdleFX.SetActive(false);
				RootUnlockBG.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Chooses buy or unlock by whether the player holds enough keys: 3 keys against a cost of 5
	/// shows the buy button, and 5 or more shows unlock. The required-city label reads
	/// m_city_info.Prev, so the city needs a predecessor.
	/// </summary>
	private void Refresh()
	{
		UILabelCityName.text = Localization.instance.Get("City_" + m_city_info.Key);
		UILabelExpendKey.text = "X" + m_exp_key.ToString();
		UILabelExpendGP.text = "X" + m_exp_gp.ToString();
        UILabelHasCount.text = "X" + PlayerInfo.Instance.MagicKey.ToString();

        string city_nm = Localization.instance.Get("City_" + m_city_info.Prev.Key);
        UILabelReqCity.text = city_nm;
        UILabelReqCount.text = m_city_info.UnlockExpend.ToString();

		UIBtnMsgBuyGP.gameObject.SetActive(false);
		UIBtnMsgUnlockGP.gameObject.SetActive(false);

		UIBtnMsgBuyKey.gameObject.SetActive(PlayerInfo.Instance.MagicKey < m_exp_key);
		UIBtnMsgUnlockKey.gameObject.SetActive(PlayerInfo.Instance.MagicKey >= m_exp_key);
	}

	private void OnClose()
	{
		SceneWorld.Instance.ShowWorld(false);
	}

	private void OnBuyGP()
	{
		SceneWorld.Instance.ShowStore("GP");
	}

	private void OnBuyKey()
	{
		SceneWorld.Instance.ShowStore("KEY");
	}

	private void OnUnlockFinish(UITweener tw)
	{
		SceneWorld.Instance.ShowCity(m_city_info);
	}

	/// <summary>
	/// Deducts the cost before unlocking, then hides both unlock buttons so the player cannot pay
	/// twice; Update then picks up the unlock. With too little GP it shows the shortfall popup
	/// instead.
	/// </summary>
	private void OnClickUnlockGP()
	{
		if (PlayerInfo.Instance.GP >= m_exp_gp)
		{
			// paying
			PlayerInfo.Instance.GP -= m_exp_gp;
			PlayerInfo.Instance.UnlockCity(m_city_info.Key);

			UIBtnMsgUnlockGP.gameObject.SetActive(false);
			UIBtnMsgUnlockKey.gameObject.SetActive(false);
		}
		else
		{
			SceneWorld.Instance.PupopSomeLeak("GP", this.gameObject);
		}
	}

	/// <summary>
	/// Same flow as the GP path, paid in magic keys.
	/// </summary>
	private void OnClickUnlockKey()
	{
		if (PlayerInfo.Instance.MagicKey >= m_exp_key)
		{
			// paying
			PlayerInfo.Instance.MagicKey -= m_exp_key;
			PlayerInfo.Instance.UnlockCity(m_city_info.Key);

			UIBtnMsgUnlockGP.gameObject.SetActive(false);
			UIBtnMsgUnlockKey.gameObject.SetActive(false);
		}
		else
		{
			SceneWorld.Instance.PupopSomeLeak("Key", this.gameObject);
		}
	}
}
