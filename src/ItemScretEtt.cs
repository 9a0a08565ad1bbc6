/*
 * Controls a world-map entry that flashes while a secret vehicle level is available or a gamble is
 * ready, and checks again about once a second. A click opens the hero dialog when the vehicle
 * level can be played, and that dialog leads into the level. Otherwise the click opens the gamble
 * screen. The entry is hidden at start until the DJS boss is cleared.
 */
using UnityEngine;

public class ItemScretEtt : MonoBehaviour
{
    public UnityEngine.GameObject PrefabDialog;
    public UnityEngine.GameObject PrefabGamble;

    public string GambleKey;
    public string VehicleKey;

    public UITweener[] TweenFlash;
    public GameObject RootHint;

    public UIButtonMessage UIBtnMsgEtt;

    public string UnlockCity = "YC";

    private float m_check_counter = 0;

    /// <summary>
    /// True only when the VehicleKey secret level is uncleared, the UnlockCity boss is cleared, and
    /// the vehicle is not owned.
    /// </summary>
    private bool CanGetVehicle
    {
        get
        {
            return PlayerInfo.Instance.GetLevelClearMask("Secret", VehicleKey) == 0 && //隐藏关没有通关过
                PlayerInfo.Instance.GetLevelClearMask(UnlockCity, "Boss") != 0 &&  //隐藏关的开启条件（通关某个城市）
                !PlayerInfo.Instance.VehicleInfos.ContainsKey(VehicleKey); //没有获取当前赞助坐骑
        }
    }

    private bool CanGamble
    {
        get
        {
            // A gamble counts only if GambleKey has an entry whose RemainSec has reached 0.
            return PlayerInfo.Instance.GambleInfos.ContainsKey(GambleKey) &&
                PlayerInfo.Instance.GambleInfos[GambleKey].RemainSec == 0;
        }
    }

    // Use this for initialization
    void Start()
    {
        UIBtnMsgEtt.target = gameObject;
        UIBtnMsgEtt.functionName = "OnClickEtt";
        // The button is wired before this check. Once the object is inactive it gets no Update
        // calls, so no polling happens.
        if (PlayerInfo.Instance.GetLevelClearMask("DJS", "Boss") == 0)
        {
            // 没有达到开放条件
            gameObject.SetActive(false);
            return;
        }


        Refresh();
    }

    // Update is called once per frame
    void Update()
    {
        m_check_counter += Time.deltaTime;
        // Frame time accumulates and a refresh runs once the total passes one second.
        if (m_check_counter > 1)
        {
            m_check_counter = 0;
            Refresh();
        }
    }

    private void Refresh()
    {
        bool flash = CanGetVehicle || CanGamble;
        RootHint.SetActive(flash);
        foreach (UITweener tw in TweenFlash) tw.enabled = flash;
    }

    private void OnClickEtt()
    {
        if (CanGetVehicle)
        {
            GameObject go_dlg = Common.CreateObject(PrefabDialog, GUILayerAnchor.Instance.gameObject);
            go_dlg.GetComponent<UI_HeroDialog>().Build("Secret_" + VehicleKey + "_01", 1);
            // The secret level opens only when the dialog finishes and fires OnDialogOver.
            go_dlg.GetComponent<UI_HeroDialog>().OnOver += OnDialogOver;

            // 记录已触发过对话
            PlayerPrefs.SetInt("Secret_Dialog_" + VehicleKey, 1);
        }
        else
        {
            Common.CreateObject(PrefabGamble, SceneWorld.Instance.CurContent.gameObject);
        }
    }

    private void OnDialogOver(UI_HeroDialog dlg)
    {
        ShowLevel();
    }

    private void ShowLevel()
    {
        // CurCity is set first because the CurLevel lookup reads it.
        PlayerInfo.Instance.CurCity = WorldDB.Instance.FindCityByKey("Secret");
        PlayerInfo.Instance.CurLevel = WorldDB.Instance.FindLevelByKey(PlayerInfo.Instance.CurCity, VehicleKey);
        SceneWorld.Instance.ShowFightReady(false);
    }
}
