/*
 * Runs the intro as a chain of page prefabs, where each page's OnLeave callback spawns the next.
 * When the list ends, a fresh PlayerInfo is built and the world scene loads. A saved
 * SceneIntro_FightOver flag starts the chain at index 3 instead of 0. Leaving the page at index 2
 * goes to OnLeave_01 instead, which sets up a training level with a temporary vehicle and aide and
 * then loads the fight scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneIntro : MonoBehaviour
{
    public static SceneIntro Instance;

    public GameObject[] PrefabPages;

    private int m_idx_page = 0;
    private IntroPage m_cur_page = null;
    public GameObject PrefabCtlOverview;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

	// Use this for initialization
	void Start ()
	{
        if (PlayerPrefs.GetInt("SceneIntro_FightOver", 0) == 0)
        {
            m_idx_page = 0; 
            GameObject go_page = Common.CreateObject(PrefabPages[m_idx_page], gameObject);
            m_cur_page = go_page.GetComponent<IntroPage>();
            m_cur_page.OnLeave += this.OnLeaveNml;
        }
        else
        {
            // The resumed path needs PrefabPages to have at least four entries.
            m_idx_page = 3;
            GameObject go_page = Common.CreateObject(PrefabPages[m_idx_page], gameObject);
            m_cur_page = go_page.GetComponent<IntroPage>();
            m_cur_page.OnLeave += this.OnLeaveNml;
        }
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

    void OnLeave_01(DialogBase page)
    {
        // Trainning level
        PlayerInfo.Instance.CurCity = WorldDB.Instance.FindCityByKey("Secret");
        PlayerInfo.Instance.CurLevel = WorldDB.Instance.FindLevelByKey(PlayerInfo.Instance.CurCity, "Overview");
        
        // The level's ball lists are copied into new lists, so the player's current balls are
        // collections separate from the level definition.
        List<Ball.ItemBallType> list_item_ball = new List<Ball.ItemBallType>();
        List<Ball.EffectBallType> list_effect_ball = new List<Ball.EffectBallType>();
        foreach (Ball.ItemBallType ibt in PlayerInfo.Instance.CurLevel.ItemBalls)
        {
            list_item_ball.Add(ibt);
        }
        foreach (Ball.EffectBallType ebt in PlayerInfo.Instance.CurLevel.EffectBalls)
        {
            list_effect_ball.Add(ebt);
        }
        PlayerInfo.Instance.CurItemBalls = list_item_ball;
        PlayerInfo.Instance.CurEffectBalls = list_effect_ball;

        // Create Control
        Common.CreateObject(PrefabCtlOverview, Common.Instance.gameObject);

        // Set a temp vehicle, level and so on
        PlayerInfo.VehicleInfo vi = new PlayerInfo.VehicleInfo("CT");
        PlayerInfo.Instance.VehicleInfos["CT"] = vi;
        // Gives the temporary vehicle three powerup slots at 25 each. WorkingAide names the CT_3
        // entry added to AideInfos just below.
        vi.PowerupRanks = new float[3];
        for (int j = 0; j < 3; j++)
        {
            vi.PowerupRanks[j] = 25.0f;
        }
        vi.WorkingAide = "CT_3";
        PlayerInfo.AideInfo ai = new PlayerInfo.AideInfo("CT", 3);
        PlayerInfo.Instance.AideInfos["CT_3"] = ai;
        PlayerInfo.Instance.CurVehicleT = "CT";
        Common.Instance.LoadScene("fight");
    }

    void OnLeaveNml(DialogBase page)
    {
        m_idx_page++;
        if (m_idx_page >= PrefabPages.Length)
        {
            // Only CP survives the reset: a new PlayerInfo replaces the old one, is initialised
            // and gets CP back, then achievements reload before the world scene loads.
            int tcp = PlayerInfo.Instance.CP;
            PlayerInfo.Instance = new PlayerInfo();
            PlayerInfo.Instance.Init();
            PlayerInfo.Instance.CP = tcp;
            Common.Instance.LoadAchieve();
            Common.Instance.LoadSceneTranslate("world");
        }
        else
        {
            GameObject go_page = Common.CreateObject(PrefabPages[m_idx_page], gameObject);
            m_cur_page = go_page.GetComponent<IntroPage>();
            // The page at index 2 hands off to OnLeave_01, so the chain does not go past it by
            // this route; other pages keep chaining here.
            if (m_idx_page == 2)
            {
                m_cur_page.OnLeave += this.OnLeave_01;
            }
            else
            {
                m_cur_page.OnLeave += this.OnLeaveNml;
            }
        }
    }
}
