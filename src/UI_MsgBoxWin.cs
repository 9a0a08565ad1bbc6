/*
 * Victory dialog. Create takes two 3-bit masks of objectives met before and during this fight,
 * collects the set bits of the current mask in order, darkens every star, hides the reward flags,
 * builds the loot rows and reports the star count to HTTPServer. When the old mask is 0, it also
 * reports under the level key plus "F". Update then reveals one star every 0.4 s, lighting the
 * matching objective panel. In Main-mode cities it also shows flags for objectives met for the
 * first time.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_MsgBoxWin : MonoBehaviour {

	public UIButtonMessage UIBtnMsgRestart;
	public UIButtonMessage UIBtnMsgContinue;

	public UILabel[] UILabelExt;
	public UISprite[] UISpriteExtBG;

	public UISprite[] UISpriteStar;
	
	public GameObject[] RootFlagCP;

	public UITweener[] TweenActiveExt0;
	public UITweener[] TweenActiveExt1;
	public UITweener[] TweenActiveExt2;

	public UITweener[] TweenActiveStar0;
	public UITweener[] TweenActiveStar1;
	public UITweener[] TweenActiveStar2;

	public AudioClip AudioClipEnter;
	public AudioClip AudioClipStar;

	public GameObject PrefabItem;
	public GameObject PrefabStuff;

	public GameObject RootMoney;
	public GameObject RootStuff;

	/// <summary>
	/// Filled in order with the indices of set bits in curt_state; -1 marks an unused slot.
	/// </summary>
	private int[] m_play_ext_order = {-1,-1,-1};

	private int m_prev_state;
	private int m_curt_state;

	private float m_play_timer;
	private int	  m_play_counter;
	private int	  m_cur_star_count;
	private int m_rwd_star_counter;

	public int ItemInterval = 150;
	public int StuffInterval = 80;

	public void Create (int prev_state, int curt_state) {

		m_prev_state = prev_state;
		m_curt_state = curt_state;

		// Starts one above the number of objectives already met, e.g. prev_state 0b101 gives 3.
		// Flag sprites numbered above this are hidden.
		m_rwd_star_counter = Common.GetBitCount (prev_state) + 1;

		UIBtnMsgRestart.target = gameObject;
		UIBtnMsgRestart.functionName = "OnClickRestart";

		UIBtnMsgContinue.target = gameObject;
		UIBtnMsgContinue.functionName = "OnClickContinue";

		for (int i=0; i<PlayerInfo.Instance.CurLevel.Exts.Length; i++) {
			
			WorldDB.Ext ext_info = PlayerInfo.Instance.CurLevel.Exts[i];
			
			// The first Ext entry goes to label 1 and every later entry to label 2; label 0 is not
			// written here.
			UILabel label = (i==0) ? UILabelExt[1] : UILabelExt[2];
			label.text = WorldDB.GetExtTextDescrib(ext_info);
			
		}

		m_cur_star_count = 0;
		// Each set bit in curt_state adds one star. For example, 0b110 gives order {1,2,-1} and
		// m_cur_star_count 2.
		for (int i=0; i<3; i++) {
			if ((curt_state & (1<<i)) != 0) {

				m_play_ext_order[m_cur_star_count] = i;

				m_cur_star_count ++;
			}
		}



		foreach (UISprite spr in UISpriteStar) {
			spr.spriteName = "StarDark";
		}

		foreach (GameObject go in RootFlagCP) {
			go.SetActive (false);
		}

		BuildLoot ();

		if (AudioClipEnter != null)
			AudioManager.Instance.Play (AudioClipEnter);

		if (prev_state == 0){
			HTTPServer.Instance.UpdateFightResult (
				PlayerInfo.Instance.CurCity.Key,
				PlayerInfo.Instance.CurLevel.Key+"F",
				m_cur_star_count);
		}

		HTTPServer.Instance.UpdateFightResult (
			PlayerInfo.Instance.CurCity.Key,
			PlayerInfo.Instance.CurLevel.Key,
			m_cur_star_count);

	}

	void Update () {

		// Runs until one star has been shown per objective met; once the counter catches up,
		// Update does nothing more.
		if (m_play_counter < m_cur_star_count) {

			m_play_timer+=Time.deltaTime;

			// The timer resets to 0 rather than subtracting 0.4, so each star comes at least 0.4 s
			// after the previous one, including the first.
			if (m_play_timer >.4f) {
				m_play_timer = 0;

				UITweener[] tweens = GetTweenerStar(m_play_counter);
				foreach (UITweener tw in tweens) {
					// The sprite is changed inside the tween loop, so a star whose tween array is
					// empty stays dark.
					UISpriteStar[m_play_counter].spriteName = "Star";

					tw.enabled = true;
					tw.Reset ();
					tw.Play (true);
				}


				int ext_index = m_play_ext_order[m_play_counter];
				if (ext_index != -1) {
					
					UISpriteExtBG[ext_index].spriteName = "SuccBG";
					UISpriteExtBG[ext_index].MakePixelPerfect();
					
					UITweener[] exts = GetTweenerExt (ext_index);
					foreach (UITweener tw in exts) {
						tw.enabled = true;
						tw.Reset ();
						tw.Play (true);
					}


					if (PlayerInfo.Instance.CurCity.Mode == WorldDB.CityMode.Main) {
						// Selects objectives set now but not before, i.e. those met for the first
						// time.
						if ((m_curt_state & (1<<ext_index)) != 0
						    && (m_prev_state & (1<<ext_index)) == 0) {
						
							RootFlagCP[ext_index].gameObject.SetActive(true);

							foreach (UISprite sp in RootFlagCP[ext_index].GetComponentsInChildren<UISprite>()) {
								
								// The last character of each child sprite's name is read as its
								// order digit. With m_rwd_star_counter 2, sprites ending in 1 or 2
								// stay active and the one ending in 3 is hidden.
								int order_counter = int.Parse (sp.name.Substring (sp.name.Length-1, 1));
								if (order_counter > m_rwd_star_counter)
									sp.gameObject.SetActive(false);

							}
							
							// Each newly met objective raises the threshold, so the next flag
							// shown keeps one more numbered sprite.
							m_rwd_star_counter++;


						}

					}


				}

				m_play_counter++;

				if (AudioClipStar != null)
					AudioManager.Instance.Play (AudioClipStar);
				
			}	
			
		}

		}

	/// <summary>
	/// Maps 0–2 to a tween array and returns null for anything else. Update calls it only with
	/// counters below m_cur_star_count, which is at most 3.
	/// </summary>
	UITweener[] GetTweenerStar (int i) {

		switch (i) {
		case 0:
			return TweenActiveStar0;
		case 1:
			return TweenActiveStar1;
		case 2:
			return TweenActiveStar2;
		}

		return null;
	}

	UITweener[] GetTweenerExt (int i) {
		
		switch (i) {
		case 0:
			return TweenActiveExt0;
		case 1:
			return TweenActiveExt1;
		case 2:
			return TweenActiveExt2;
		}
		
		return null;
	}


	void OnClickContinue (){
		Common.Instance.LoadSceneTranslate ("World");
	}

	/// <summary>
	/// All three branches load the World scene.
	/// </summary>
	void OnClickRestart (){
		
		if (PlayerInfo.Instance.CurLevel.Mode == WorldDB.LevelMode.Tower) {
			Common.Instance.LoadSceneTranslate ("World");
		}else if (PlayerInfo.Instance.CurCity.Mode == WorldDB.CityMode.Secret) {
			Common.Instance.LoadSceneTranslate ("World");
		}
		else {
			Common.Instance.LoadSceneTranslate ("World");
		}
		
	}

	/// <summary>
	/// Builds two centred rows. Key, CP and GP counts above zero go under RootMoney spaced by
	/// ItemInterval. Each looted token goes under RootStuff spaced by StuffInterval.
	/// </summary>
	void BuildLoot () {
		
		int total_width = 0;
		
		if (LooterMainMode.Instance.LootCountKey>0)
			total_width += ItemInterval;
		if (LooterMainMode.Instance.LootCountCP>0)
			total_width += ItemInterval;
		if (LooterMainMode.Instance.LootCountGP>0)
			total_width += ItemInterval;
		
		// The row is centred on the first item's position. With two currencies and ItemInterval
		// 150, the width is 300 and the items sit at x = -150 and 0.
		int start_x = -(total_width / 2);
		
		if (LooterMainMode.Instance.LootCountKey>0) {
			
			GameObject go = Common.CreateObject(PrefabItem, RootMoney);
			go.transform.localPosition = new Vector3(start_x, 0, 0);
			
			UISprite spr = go.GetComponentInChildren<UISprite>();
			spr.spriteName ="Key";
			spr.MakePixelPerfect ();
			
			UILabel label = go.GetComponentInChildren<UILabel>();
			label.text = LooterMainMode.Instance.LootCountKey.ToString();
			
			
			start_x += ItemInterval;
			
		}
		
		if (LooterMainMode.Instance.LootCountCP>0) {
			
			GameObject go = Common.CreateObject(PrefabItem, RootMoney);
			go.transform.localPosition = new Vector3(start_x, 0, 0);
			
			UISprite spr = go.GetComponentInChildren<UISprite>();
			spr.spriteName ="CP";
			spr.MakePixelPerfect ();
			
			UILabel label = go.GetComponentInChildren<UILabel>();
			label.text = LooterMainMode.Instance.LootCountCP.ToString();
			
			
			start_x += ItemInterval;
		}
		
		if (LooterMainMode.Instance.LootCountGP>0) {
			
			GameObject go = Common.CreateObject(PrefabItem, RootMoney);
			go.transform.localPosition = new Vector3(start_x, 0, 0);
			
			UISprite spr = go.GetComponentInChildren<UISprite>();
			spr.spriteName ="GP";
			spr.MakePixelPerfect ();
			
			UILabel label = go.GetComponentInChildren<UILabel>();
			label.text = LooterMainMode.Instance.LootCountGP.ToString();
			
			
			start_x += ItemInterval;
			
		}
		
		// after coins
		
		total_width = 0;
		
		if (LooterMainMode.Instance.LootCountToken.Count>0) {
			total_width += LooterMainMode.Instance.LootCountToken.Count * StuffInterval;
		}
		
		// With three token entries and StuffInterval 80, the width is 240 and the items sit at
		// -120, -40 and 40.
		start_x = -(total_width / 2);
		
		foreach (KeyValuePair<string, int> pair in LooterMainMode.Instance.LootCountToken) {
			
			// Token keys must look like "name_number"; the part after the first '_' is parsed as
			// the hero index, and int.Parse throws if it is not an integer.
			string[] splits = pair.Key.Split ('_');
			
			int hero_index = int.Parse (splits[1]);
			
			GameObject go = Common.CreateObject(PrefabStuff, RootStuff);
			go.transform.localPosition = new Vector3(start_x, 0, 0);
			
			UI_StuffUnit it = go.GetComponent<UI_StuffUnit>();
			it.Create(splits[0],hero_index, pair.Value);
			
			start_x += StuffInterval; 
			
		}
		
	}



}
