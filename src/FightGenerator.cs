using UnityEngine;

/// <summary>
/// Driver of the Fight scene. Start builds the fight: the vehicle, the level's field and its doors,
/// then the drive-in with the spawner held until the vehicle fights. Update judges the result by the
/// level's mode; the round then goes PreOver and Over, which books the result and opens its dialog.
/// </summary>
public class FightGenerator : MonoBehaviour
{
    public static FightGenerator Instance;

    public enum State
    {
        Prepare,
        Fighting,
        PreOver,
        Over,
    }

    public enum Result
    {
        Win,
        Loss,
    }

    /// <summary>
    /// Raised on every state change, instance listeners first. RoundResult is already set when
    /// PreOver is raised.
    /// </summary>
    public delegate void DgtStateChange(State state);
    public DgtStateChange OnStateChange = null;
    public static DgtStateChange OnStaticStateChange = null;

    /// <summary>
    /// Carries the total rescued, not an increment.
    /// </summary>
    public delegate void DgtRescue(int total);
    public DgtRescue OnRescue = null;

    public GameObject PrefabMsgFightStart = null;
    public GameObject PrefabMsgBoxPause = null;
    public GameObject PrefabMsgBoxWin = null;
    public GameObject PrefabMsgBoxLoss = null;
    public GameObject PrefabMsgBoxMVP = null;
    public GameObject PrefabFightReward = null;
    public GameObject PrefabLifeExpend = null;
    public GameObject PrefabScrollController = null;

    /// <summary>
    /// The vehicle starts this far below TranslateTarget and drives up to it.
    /// </summary>
    public float DriveInDistance = 400f;
    /// <summary>
    /// Seconds of game time between the result and the result dialogs.
    /// </summary>
    public float PreOverTime = 3f;

    private State m_state = State.Prepare;
    private Result m_result = Result.Win;
    private float m_state_counter = 0f;
    private int m_rescue_count = 0;
    private float m_level_progress = 0f;
    private float m_difficult_rate = 1f;
    private string m_boss_key = string.Empty;
    private bool m_is_boss_dead = false;
    private SpawnDoor[] m_spawn_doors = new SpawnDoor[0];
    private UI_MsgBoxPause m_msg_box_pause = null;
    private UI_FightReward m_fight_reward = null;
    private UI_MsgBoxMVP m_msg_box_mvp = null;

    public State CurState { get { return m_state; } }
    public Result RoundResult { get { return m_result; } }
    /// <summary>
    /// 0..1: the level's place among the main levels, or the tower floor's among the floors.
    /// </summary>
    public float LevelProgress { get { return m_level_progress; } }
    /// <summary>
    /// 1 at the first level, rising with progress; see Awake.
    /// </summary>
    public float DifficultRate { get { return m_difficult_rate; } }
    public SpawnDoor[] SpawnDoors { get { return m_spawn_doors; } }
    /// <summary>
    /// The open pause dialog; null once it has started to leave.
    /// </summary>
    public UI_MsgBoxPause MsgBoxPause { get { return (m_msg_box_pause != null && !m_msg_box_pause.IsDoingLeave) ? m_msg_box_pause : null; } }

    public int RescueCount
    {
        get { return m_rescue_count; }
        set
        {
            m_rescue_count = value;
            if (OnRescue != null) OnRescue(m_rescue_count);
        }
    }

    /// <summary>
    /// The intro's training fight, which SceneIntro.OnLeave_01 starts.
    /// </summary>
    private static bool IsTraining
    {
        get { return PlayerInfo.Instance.CurCity.Key == "Secret" && PlayerInfo.Instance.CurLevel.Key == "Overview"; }
    }

    /// <summary>
    /// Progress and difficulty are ready before any field object reads them. DifficultRate is
    /// 1 + Bias * progress^Exp (the Level or Tower pair of WorldCfg), plus the level's own biases
    /// (WorldCfg's DifficultBias, and WorldDB's DifficultBias0 before the first clear or
    /// DifficultBias1 after it) at 1000 to one.
    /// </summary>
    void Awake()
    {
        Instance = this;

        PlayerInfo pi = PlayerInfo.Instance;
        WorldDB.LevelInfo li = pi.CurLevel;
        bool is_tower = (li.Mode == WorldDB.LevelMode.Tower);
        m_level_progress = is_tower ? WorldDB.Instance.GetTowerProgress() : WorldDB.Instance.GetLevelProgress(li);

        WorldCfg cfg = WorldCfg.Inst;
        WorldCfg.CityInfo cfg_city = cfg.FindCityByKey(pi.CurCity.Key);
        WorldCfg.LevelInfo cfg_level = (cfg_city == null ? null : cfg.FindLevelByKey(cfg_city, li.Key));
        float level_bias = (cfg_level == null ? 0f : cfg_level.DifficultBias)
            + (pi.GetLevelClearMask(pi.CurCity.Key, li.Key) == 0 ? li.DifficultBias0 : li.DifficultBias1);
        m_difficult_rate = 1f + level_bias / 1000f + (is_tower ?
            cfg.TowerDifficultBias * Mathf.Pow(m_level_progress, cfg.TowerDifficultExp) :
            cfg.LevelDifficultBias * Mathf.Pow(m_level_progress, cfg.LevelDifficultExp));

        // The boss is the city's Boss creature; a tower floor's is that of the city at its index.
        m_boss_key = is_tower ? WorldDB.Instance.Cities[pi.TowerInfos.TowerLevel].Boss : pi.CurCity.Boss;

        Vehicle.OnStaticFight += OnVehicleFight;
        Creature.OnStaticDead += OnCreatureDead;
    }

    void OnDestroy()
    {
        Vehicle.OnStaticFight -= OnVehicleFight;
        Creature.OnStaticDead -= OnCreatureDead;
        Instance = null;
    }

    void Start()
    {
        PlayerInfo pi = PlayerInfo.Instance;
        if (!IsTraining)
        {
            pi.RemainStr -= pi.CurLevel.StrSpend;
        }

        GameObject go_vehicle = Common.CreateObject((GameObject)Resources.Load("Vehicle/" + pi.CurVehicle + "/Vehicle_" + pi.CurVehicle), CameraHandle.Instance.gameObject);
        Vehicle vehicle = go_vehicle.GetComponent<Vehicle>();
        vehicle.Create(pi.CurVehicle);
        vehicle.SetupBalls(pi.CurItemBalls, pi.CurEffectBalls);

        Scene.Instance.Create();

        GameObject go_field = Common.CreateObject((GameObject)Resources.Load("Field/" + pi.CurCity.Key + "/" + pi.CurLevel.Key), CameraHandle.Instance.gameObject);
        go_field.GetComponent<Field>().Create();
        // SpawnDoorProxy.Create has put the doors under the camera handle.
        m_spawn_doors = CameraHandle.Instance.GetComponentsInChildren<SpawnDoor>();
        HoldSpawn(true);

        if (pi.CurLevel.Mode == WorldDB.LevelMode.Rush)
        {
            // The scroller places the vehicle at the target and expands it at once.
            Common.CreateObject(PrefabScrollController, CameraAnchor.Instance.gameObject).GetComponent<ScrollController>().Create();
        }
        else
        {
            vehicle.transform.localPosition = TranslateTarget.Instance.transform.localPosition + Vector3.down * DriveInDistance;
            vehicle.MoveTo(TranslateTarget.Instance.transform.localPosition);
        }

        CreateUI(PrefabMsgFightStart);
    }

    void Update()
    {
        m_state_counter += Time.deltaTime;

        if (m_state == State.Fighting)
        {
            if (Vehicle.Instance.Crt.CurState == Creature.State.Dead)
            {
                PreOver(Result.Loss);
            }
            else if (IsWin())
            {
                PreOver(Result.Win);
            }
        }
        else if (m_state == State.PreOver && m_state_counter >= PreOverTime && m_msg_box_mvp == null)
        {
            // A win shows the ball that was in use longest before the result dialog.
            Ball mvp = null;
            if (m_result == Result.Win && !IsTraining)
            {
                foreach (Ball b in Vehicle.Instance.Balls)
                {
                    if (b.Mode != Ball.BallMode.Lock && b.UsedTime > 0f && (mvp == null || b.UsedTime > mvp.UsedTime))
                        mvp = b;
                }
            }

            if (mvp == null)
            {
                Over();
            }
            else
            {
                m_msg_box_mvp = CreateUI(PrefabMsgBoxMVP).GetComponent<UI_MsgBoxMVP>();
                m_msg_box_mvp.OnLeave = OnMVPLeave;
                m_msg_box_mvp.Create(mvp);
            }
        }
    }

    private bool IsWin()
    {
        WorldDB.LevelInfo li = PlayerInfo.Instance.CurLevel;
        switch (li.Mode)
        {
            case WorldDB.LevelMode.Boss:
            case WorldDB.LevelMode.Tower:
                return m_is_boss_dead;
            case WorldDB.LevelMode.Insist:
                return Field.Instance.FightTime >= li.ModeParam0;
            case WorldDB.LevelMode.Rescue:
                return RescueCount >= li.ModeParam0;
            case WorldDB.LevelMode.Smash:
                foreach (SpawnDoor sd in m_spawn_doors)
                {
                    if (sd != null && sd.GetComponent<Creature>().CurState != Creature.State.Dead)
                        return false;
                }
                return m_spawn_doors.Length > 0;
            case WorldDB.LevelMode.Rush:
                return ScrollController.Instance.Offset >= li.ModeParam0;
            default:
                return SpawnPoint.Instance.IsAllOver() && Field.Instance.IsAllEnemyDead();
        }
    }

    private void SetState(State state)
    {
        m_state = state;
        m_state_counter = 0f;

        if (OnStateChange != null) OnStateChange(state);
        if (OnStaticStateChange != null) OnStaticStateChange(state);
    }

    /// <summary>
    /// The field freezes with the result, so nothing changes the stars after it.
    /// </summary>
    private void PreOver(Result result)
    {
        m_result = result;
        Vehicle.Instance.Pause = true;
        HoldSpawn(true);

        if (result == Result.Win && !IsTraining)
        {
            m_fight_reward = CreateUI(PrefabFightReward).GetComponent<UI_FightReward>();
            m_fight_reward.Create();
        }

        SetState(State.PreOver);
    }

    private void Over()
    {
        SetState(State.Over);

        PlayerInfo pi = PlayerInfo.Instance;
        if (IsTraining)
        {
            PlayerPrefs.SetInt("SceneIntro_FightOver", 1);
            Common.Instance.LoadSceneTranslate("Intro");
        }
        else if (m_result == Result.Win)
        {
            if (m_fight_reward != null) m_fight_reward.Leave();

            // The old mask is read before AddLevelClearInfo merges the new stars into it.
            int old_mask = pi.GetLevelClearMask(pi.CurCity.Key, pi.CurLevel.Key);
            int stars = StarExt.Instance.GetStarState();
            pi.AddLevelClearInfo(pi.CurCity.Key, pi.CurLevel.Key, stars);
            LooterMainMode.Instance.FlushReward();
            pi.JustClearLevel = pi.CurLevel;
            pi.IsJustWin = true;
            CreateUI(PrefabMsgBoxWin).GetComponent<UI_MsgBoxWin>().Create(old_mask, stars);
        }
        else
        {
            // UI_LifeExpend reads the count after the spend: the stone at LifeCount is the lost one.
            pi.SetVehicleLife(pi.CurVehicle, pi.VehicleInfos[pi.CurVehicle].LifeCount - 1);
            CreateUI(PrefabLifeExpend);
            CreateUI(PrefabMsgBoxLoss);
        }
    }

    private void OnMVPLeave(UI_MsgBoxMVP self)
    {
        DestroyObject(self.gameObject);
        Over();
    }

    private void OnVehicleFight(Vehicle vehicle)
    {
        if (m_state != State.Prepare)
            return;

        HoldSpawn(false);
        SetState(State.Fighting);
    }

    private void OnCreatureDead(Creature crt)
    {
        if (crt.name.Replace("(Clone)", string.Empty) == m_boss_key)
            m_is_boss_dead = true;
    }

    /// <summary>
    /// Holds or releases the batches and the doors. A dead door stays held.
    /// </summary>
    private void HoldSpawn(bool hold)
    {
        SpawnPoint.Instance.Pause = hold;
        foreach (SpawnDoor sd in m_spawn_doors)
        {
            if (sd != null)
                sd.Pause = hold || sd.GetComponent<Creature>().CurState == Creature.State.Dead;
        }
    }

    public void ShowDialogPause()
    {
        if (MsgBoxPause == null)
            m_msg_box_pause = CreateUI(PrefabMsgBoxPause).GetComponent<UI_MsgBoxPause>();
    }

    public void HideDialogPause()
    {
        if (MsgBoxPause != null)
            m_msg_box_pause.Hide();
        m_msg_box_pause = null;
    }

    private GameObject CreateUI(GameObject prefab)
    {
        return Common.CreateObject(prefab, GUILayerAnchor.Instance.gameObject);
    }
}
