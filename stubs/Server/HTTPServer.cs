// Stand-in for the game's server and its client class HTTPServer: no network; it answers as a server that knows only this player.
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The game's client for its server, which can't be had here. Common instantiates it from
/// PrefabHTTPServer and keeps it across scenes; Instance is set in Awake and cleared in OnDestroy.
/// Answers come as a server's would, on a later frame (the next Update), never inside the call:
/// the version check finds nothing newer, the time is this machine's, the city star groups hold the
/// one player the server has been told about, exchange codes are never valid, and no receipt is
/// ever verified (OnVerifyReciptFinish is never raised).
/// </summary>
public class HTTPServer : MonoBehaviour
{
	public static HTTPServer Instance = null;

	/// <summary>
	/// This build's version, and the newest one the server knows: the same, so no update is offered.
	/// </summary>
	public static string GAME_VERSION = "1.0.0";
	public static string GAME_CUR_VERSION = GAME_VERSION;

	public delegate void DgtGetCurtDateTimeFinish(string date_time);
	public static DgtGetCurtDateTimeFinish OnGetCurtDateTimeFinish;

	public delegate void DgtVerifyReciptFinish(string text);
	public static DgtVerifyReciptFinish OnVerifyReciptFinish;

	public delegate void DgtSubmitExchangeNumFinish(string text);
	public static DgtSubmitExchangeNumFinish OnSubmitExchangeNumFinish;

	// What the game has told the server about its player.
	private string m_name = string.Empty;
	private int m_title = 0;
	private Dictionary<string, Dictionary<string, int>> m_results = new Dictionary<string, Dictionary<string, int>>();

	// Answers waiting for the next Update.
	private List<Action> m_answers = new List<Action>();

	void Awake()
	{
		Instance = this;
		GAME_CUR_VERSION = GAME_VERSION;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	void Update()
	{
		// Answers queued while these run wait for the next frame.
		List<Action> answers = m_answers;
		m_answers = new List<Action>();
		foreach (Action answer in answers)
		{
			answer();
		}
	}

	/// <summary>
	/// Answers with this machine's time, in the form DateTime.Parse reads back.
	/// </summary>
	public void GetCurtDateTime()
	{
		m_answers.Add(delegate()
		{
			if (OnGetCurtDateTimeFinish != null)
				OnGetCurtDateTimeFinish(DateTime.Now.ToString());
		});
	}

	public void UserRegist(string name)
	{
		m_name = name;
		m_answers.Add(delegate()
		{
			if (PlayerInfo.Instance != null)
				PlayerInfo.Instance.IsUserRegist = true;
		});
	}

	/// <summary>
	/// Keeps the best stars for each city and level. A level key with "F" appended reports a first
	/// clear, not another level, and is not counted.
	/// </summary>
	public void UpdateFightResult(string city, string level, int stars)
	{
		if (level.EndsWith("F"))
			return;
		if (!m_results.ContainsKey(city))
			m_results[city] = new Dictionary<string, int>();
		int best;
		m_results[city].TryGetValue(level, out best);
		m_results[city][level] = Mathf.Max(best, stars);
	}

	/// <summary>
	/// The player's title is the highest tower level reached.
	/// </summary>
	public void UpdateTitle()
	{
		if (PlayerInfo.Instance != null)
			m_title = PlayerInfo.Instance.TowerInfos.TowerLevelMax;
	}

	/// <summary>
	/// The group for a city (or "Tower") holds the one player the server knows, with the stars that
	/// the game sent now or reported through UpdateFightResult, whichever is more.
	/// </summary>
	public void GetCityStarGroup(string key, int stars)
	{
		int known = 0;
		if (m_results.ContainsKey(key))
		{
			foreach (int s in m_results[key].Values)
				known += s;
		}
		PlayerInfo.CityStarGroupInfo.Member player = new PlayerInfo.CityStarGroupInfo.Member(m_name, Mathf.Max(stars, known), m_title, true);

		m_answers.Add(delegate()
		{
			if (PlayerInfo.Instance != null)
				PlayerInfo.Instance.UpdateCityStarInfo(key, new List<PlayerInfo.CityStarGroupInfo.Member>() { player });
		});
	}

	/// <summary>
	/// No code is valid: the answer's first part (ProductManager's signature check, shown as the
	/// error) fails, and it names no product.
	/// </summary>
	public void SubmitExchangeNum(string num)
	{
		Debug.Log("HTTPServer: exchange code " + num + " is not valid");
		m_answers.Add(delegate()
		{
			if (OnSubmitExchangeNumFinish != null)
				OnSubmitExchangeNumFinish("InvalidCode||" + num);
		});
	}

	public void OpenUserBBS()
	{
		Debug.Log("HTTPServer: would open the game's user forum (BBS) page");
	}

	public void OpenAppStore()
	{
		Debug.Log("HTTPServer: would open the game's page in the app store");
	}
}
