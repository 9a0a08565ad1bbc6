/*
 * Controls a tower entry that flashes while free challenges remain, checking about once a second.
 * A click opens the tower only after the TowerOpenCity boss is cleared. Otherwise it shows a
 * message naming the city that unlocks the tower.
 */
using UnityEngine;

public class ItemSkyTower : MonoBehaviour
{
    public UITweener[] TweenFlash;
    public GameObject RootHint;
    public UIButtonMessage UIBtnMsgTower;

    private float m_check_counter = 0;

    private bool CanChallenge
    {
        get
        {
            return PlayerInfo.Instance.TowerInfos.FreeCount > 0;
        }
    }

    // Use this for initialization
    void Start()
    {
        UIBtnMsgTower.target = gameObject;
        UIBtnMsgTower.functionName = "OnClickTower";

        Refresh();
    }

    // Update is called once per frame
    void Update()
    {
        m_check_counter += Time.deltaTime;
        if (m_check_counter > 1)
        {
            m_check_counter = 0;
            Refresh();
        }
    }

    private void Refresh()
    {
        bool flash = CanChallenge;
        RootHint.SetActive(flash);
        foreach (UITweener tw in TweenFlash) tw.enabled = flash;
    }

    private void OnClickTower()
    {
        if (PlayerInfo.Instance.GetLevelClearMask(WorldDB.TowerOpenCity, "Boss") == 0)
        {
            // 没有达到开放条件
            string fmt = Localization.instance.Get("UI_NoOpen_Tower");
            // The message receives the opening city's one-based position and its localised name,
            // so a city at index 0 shows as 1.
            string msg = StringHelper.ParseKeyString(fmt, (WorldDB.Instance.FindCityIndexByKey(WorldDB.TowerOpenCity) + 1).ToString(),
                Localization.instance.Get("City_" + WorldDB.TowerOpenCity));
            Common.Instance.MsgBox(msg, 3.0f);
            return;
        }
        ShowLevel();
    }

    private void ShowLevel()
    {
        SceneWorld.Instance.ShowTower();
    }
}
