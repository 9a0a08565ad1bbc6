/*
 * Runs the world scene's main screen by tracking one current full-screen content dialog. Each Show
 * method swaps that dialog for a freshly instantiated prefab placed under the camera handle.
 * Swapping asks the outgoing dialog's DialogBase to Leave and passes the float it returns to the
 * new dialog's Enter. Pupop methods add small popups under a given parent without replacing that
 * content. A static Instance is set in Awake and cleared in OnDestroy, and the scene also keeps
 * Common's start time refreshed from the editor clock or the HTTP server when local time drifts
 * from Common's real time.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SceneWorld : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and reset to null in OnDestroy, so it is non-null only while this scene object
    /// exists; other code reaches the Show methods through it.
    /// </summary>
    public static SceneWorld Instance = null;

    public UIDraggableCamera ContentCamera;
    public GameObject PrefabWorld;
    public GameObject PrefabDialogCity;
    public GameObject PrefabDialogCityLocker;
    public GameObject PrefabDialogFightReady;
    public GameObject PrefabBallGrow;
    public GameObject PrefabVehicleList;
    public GameObject PrefabAdditive;
    public GameObject PrefabLanguage;
    public GameObject PrefabAchieve;
    public GameObject PrefabStore;
    public GameObject PrefabEnding;
    public GameObject PrefabMission;
    public GameObject PrefabEvaluate;
    public GameObject PrefabAideGain;
    public GameObject PrefabAideBoost;
    public GameObject PrefabCombin;
    public GameObject PrefabTowerRanking;

    /// <summary>
    /// Popup prefabs: the Pupop methods instantiate these beneath a given parent, and they never
    /// become the current content.
    /// </summary>
    public GameObject PrefabStrLeak;
    public GameObject PrefabLifeLeak;
    public GameObject PrefabSomeLeak;
    public GameObject PrefabSpendConfirm;
    

    /// <summary>
    /// The content dialog currently shown; each Show method replaces it after asking its DialogBase
    /// to Leave.
    /// </summary>
    GameObject m_curt_obj_content = null;
    /// <summary>
    /// Seconds accumulated by Update, compared against 60 to pace the clock-drift check.
    /// </summary>
    float m_counter_minute = 0;
    /// <summary>
    /// Dialogs collected through PushClue and emptied by ClearClue.
    /// </summary>
    List<DialogBase> m_list_clue = new List<DialogBase>();

    void Awake()
    {
        Instance = this;
    }
    void OnDestroy()
    {
        // Guarded because the audio manager may already be gone when this scene is torn down.
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.StopMusic();
        }
        Instance = null;
    }
    public GameObject CurContent
    {
        get
        {
            return m_curt_obj_content;
        }
    }
    public void PushClue(DialogBase dlg)
    {
        m_list_clue.Add(dlg);
    }
    public void ClearClue()
    {
        m_list_clue.Clear();
    }
    /// <summary>
    /// Refreshes Common.Instance.StartTime: in the editor it uses the local clock at once,
    /// otherwise it asks the HTTP server and receives the answer through the
    /// OnGetCurtDateTimeFinish event.
    /// </summary>
    void UpdateRealTime()
    {
        if (Application.isEditor)
        {
            OnCurtDateTimeUpdate(DateTime.Now.ToString());
        }
        else
        {
            if (HTTPServer.Instance != null)
            {
                HTTPServer.Instance.GetCurtDateTime();
                // OnCurtDateTimeUpdate removes this handler when it runs, so each subscription
                // serves one answer.
                HTTPServer.OnGetCurtDateTimeFinish += OnCurtDateTimeUpdate;
            }
        }

    }
    void Start()
    {
        // Starts the world music, then requests the current time once on entering the scene.
        AudioManager.Instance.PlayMusic(AudioManager.MusicOrder.World);

        UpdateRealTime();
    }

    // Update is called once per frame
    void Update()
    {
        // Once more than 60 seconds have gathered, the drift between Common.Instance.CurRealTime
        // and the local clock is checked. Only a drift over 10 minutes resets the counter and
        // requests a new time, so until then the check repeats every frame. Example: real time
        // 12:00 and local 12:15 gives 15 minutes and triggers a refresh; 12:05 gives 5 and does
        // not.
        m_counter_minute += Time.deltaTime;
        if (m_counter_minute > 60)
        {
            // The cast to int truncates toward zero before Abs, so a drift of 10.9 minutes counts
            // as 10 and does not trigger.
            if (Mathf.Abs((int)(DateTime.Parse(Common.Instance.CurRealTime) - DateTime.Now).TotalMinutes) > 10)
            {
                m_counter_minute = 0;

                UpdateRealTime();
            }
        }
    }
    /// <summary>
    /// Receives the time string from either path of UpdateRealTime; in the editor path the handler
    /// was never added, and removing a delegate that is not subscribed does nothing.
    /// </summary>
    public void OnCurtDateTimeUpdate(string p)
    {
        Common.Instance.StartTime = p;

        HTTPServer.OnGetCurtDateTimeFinish -= OnCurtDateTimeUpdate;
    }

    /// <summary>
    /// Shows the world map; imm chooses EnterImm over the animated Enter(off). If the world is
    /// already the current content, the method returns early, so repeated calls do not stack
    /// copies.
    /// </summary>
    public void ShowWorld(bool imm)
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogWorld>() != null)
            {
                return;
            }
            // The value returned by the outgoing dialog's Leave is kept and handed to the new
            // dialog's Enter.
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabWorld);
        // Assigning parent keeps the world transform, so scale and position are reset afterwards
        // to place the content at the camera handle's origin at unit scale; every Show method
        // follows the same order.
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.GetComponent<DialogWorld>().Create(WorldDB.Instance);

        string r = PlayerInfo.Instance.GetFirstRewardCSG();
        // b is true only when the footstep city and the cleared-progress city are both set and
        // differ.
        bool b = PlayerInfo.Instance.FootStepCity != PlayerInfo.Instance.ClearProgCity && PlayerInfo.Instance.FootStepCity != null && PlayerInfo.Instance.ClearProgCity != null;
        // The centre target is the first-reward key r only when r is non-empty and b is false;
        // otherwise it is FootStepCity.Key. Example: with r = "A" and footstep equal to the
        // cleared city, the map centres on "A"; with the same r but a footstep city that differs
        // from the cleared one, it centres on the footstep city.
        m_curt_obj_content.GetComponent<DialogWorld>().CenterCity(r != string.Empty && !b ? r : PlayerInfo.Instance.FootStepCity.Key);


        DialogBase db = m_curt_obj_content.GetComponent<DialogBase>();
        if (!imm)
        {
            db.Enter(off);
        }
        else
        {
            db.EnterImm();
        }

        // CurCity is cleared while the map is shown and set again only by a successful ShowCity.
        PlayerInfo.Instance.CurCity = null;
    }
    /// <summary>
    /// Same swap pattern as ShowWorld for the ball-grow screen, always entering with the Leave
    /// value.
    /// </summary>
    public void ShowHero()
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogBallGrow>() != null)
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabBallGrow);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.GetComponent<DialogBallGrow>().Create(true);

        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);
    }
    /// <summary>
    /// Same swap pattern for the vehicle list.
    /// </summary>
    public void ShowVehicle()
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogVehicleList>() != null)
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabVehicleList);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.GetComponent<DialogVehicleList>().Create();


        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);
    }

    /// <summary>
    /// Gates entry to a city: the "Secret" key goes back to the world map, a city whose previous
    /// city has no Boss clear shows a message and stays put, and a locked city opens the locker
    /// instead. All checks run before the current content is left, so a refused city leaves the
    /// screen unchanged.
    /// </summary>
    public void ShowCity(WorldDB.CityInfo info)
    {
        if (info.Key == "Secret")
        {
            ShowWorld(false);
            return;
        }
        if (info.Prev != null)
        {
            // A clear mask of 0 on the previous city's "Boss" level blocks entry; IsDebug bypasses
            // this check only, not the lock check below.
            if (PlayerInfo.Instance.GetLevelClearMask(info.Prev.Key, "Boss") == 0 && !PlayerInfo.Instance.IsDebug)
            {
                Common.Instance.MsgBox(Localization.instance.Get("UI_NeedPrevLevel"), 2);
                return;
            }
        }
        if (PlayerInfo.Instance.IsCityLock(info.Key))
        {
            ShowCityLocker(info);
            return;
        }

        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogCity>() != null)
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabDialogCity);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.GetComponent<DialogCity>().Create(info, false);

        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);

        // CurCity is set only on the successful path, after the city dialog has been created.
        PlayerInfo.Instance.CurCity = info;
    }
    /// <summary>
    /// Opens the locker for the city's key; ShowCity routes here when IsCityLock is true.
    /// </summary>
    public void ShowCityLocker(WorldDB.CityInfo info)
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogCityLocker>() != null)
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabDialogCityLocker);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.GetComponent<DialogCityLocker>().Create(info.Key);

        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);
    }
    /// <summary>
    /// Selects the "Tower" level of the "Secret" city as the current city and level, then opens the
    /// fight-ready dialog without forcing, so a ready dialog already on screen is kept.
    /// </summary>
    public void ShowTower()
    {
        PlayerInfo.Instance.CurCity = WorldDB.Instance.FindCityByKey("Secret");
        PlayerInfo.Instance.CurLevel = WorldDB.Instance.FindLevelByKey(PlayerInfo.Instance.CurCity, "Tower");
        SceneWorld.Instance.ShowFightReady(false);
    }
    public void ShowTowerRanking()
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogTowerRanking>() != null)
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabTowerRanking);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.GetComponent<DialogTowerRanking>().Create();

        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);
    }
    /// <summary>
    /// With force, a fresh ready dialog replaces one already shown; without it, an existing
    /// DialogReadyConfirm makes the call return early. Any other content is replaced either way.
    /// </summary>
    public void ShowFightReady(bool force)
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogReadyConfirm>() != null && (!force))
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabDialogFightReady);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.GetComponent<DialogReadyConfirm>().Create();

        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);
    }
    public void ShowAdditive()
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            // The early-return guard tests for DialogOther, the same component whose Create is
            // called on the new instance.
            if (m_curt_obj_content.GetComponent<DialogOther>() != null)
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabAdditive);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.GetComponent<DialogOther>().Create();


        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);

    }
    public void ShowLanguage()
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogLanguage>() != null)
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabLanguage);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.GetComponent<DialogLanguage>().Create();


        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);
    }
    public void ShowAchieve()
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogAchieveList>() != null)
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabAchieve);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.GetComponent<DialogAchieveList>().Create();


        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);
    }

    /// <summary>
    /// cate is forwarded to DialogStore.Create; if a store is already the current content, the call
    /// returns without applying the new category.
    /// </summary>
    public void ShowStore(string cate)
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogStore>() != null)
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabStore);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.GetComponent<DialogStore>().Create(cate);


        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);
    }
    public void ShowEnding()
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogEnd>() != null)
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabEnding);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.GetComponent<DialogEnd>().Create();


        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);
    }
    public void ShowEvaluate()
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogEvaluate>() != null)
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabEvaluate);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.GetComponent<DialogEvaluate>().Create();


        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);
    }
    public void ShowMission()
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogMission>() != null)
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabMission);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.GetComponent<DialogMissionList>().Create(string.Empty);


        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);

    }
    /// <summary>
    /// r is forwarded to DialogCombin.Create; as with the store, an open combine dialog keeps its
    /// earlier value.
    /// </summary>
    public void ShowCombin(int r)
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogCombin>() != null)
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabCombin);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.GetComponent<DialogCombin>().Create(r);


        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);

    }
    public void ShowAideGain()
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogAide>() != null)
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabAideGain);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.GetComponent<DialogAideGain>().Create();


        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);

    }
    /// <summary>
    /// cate is forwarded to DialogAideBoost.Create; an open boost dialog keeps its earlier
    /// category.
    /// </summary>
    public void ShowAideBoost(string cate)
    {
        float off = 0;
        if (m_curt_obj_content != null)
        {
            if (m_curt_obj_content.GetComponent<DialogAideBoost>() != null)
            {
                return;
            }
            off = m_curt_obj_content.GetComponent<DialogBase>().Leave();
        }

        m_curt_obj_content = (GameObject)Instantiate(PrefabAideBoost);
        m_curt_obj_content.transform.parent = CameraHandle.Instance.transform;
        m_curt_obj_content.transform.localPosition = Vector3.zero;
        m_curt_obj_content.transform.localScale = Vector3.one;
        m_curt_obj_content.GetComponent<DialogAideBoost>().Create(cate);


        m_curt_obj_content.GetComponent<DialogBase>().Enter(off);
    }

    /// <summary>
    /// Common.CreateObject places the popup under CurContent, so it sits on top of the current
    /// content and m_curt_obj_content stays unchanged.
    /// </summary>
    public void PupopStrLeak()
    {
        GameObject pobj = Common.CreateObject(PrefabStrLeak, Instance.CurContent);
        pobj.GetComponent<DialogStrLeak>().Create();
    }
    public void PupopLifeLeak()
    {
        GameObject pobj = Common.CreateObject(PrefabLifeLeak, Instance.CurContent);
        pobj.GetComponent<DialogLifeLeak>().Create();
    }
    /// <summary>
    /// The caller chooses the parent, and k is forwarded to the popup's Create.
    /// </summary>
    public void PupopSomeLeak(string k,GameObject parent)
    {
        GameObject pobj = Common.CreateObject(PrefabSomeLeak,parent);
        pobj.GetComponent<DialogSomeLeak>().Create(k);
    }
    /// <summary>
    /// Returns the confirm component so the caller can act on it after creation; msg, k and v go to
    /// its Create.
    /// </summary>
    public UI_SpendConfirm PupopSpendConfirm(string msg,string k, int v, GameObject parent)
    {
        GameObject pobj = Common.CreateObject(PrefabSpendConfirm, parent);
        UI_SpendConfirm script = pobj.GetComponent<UI_SpendConfirm>();
        script.Create(msg,k,v);
        return script;
    }
}
