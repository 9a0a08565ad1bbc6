using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player vehicle. Runs the Idle, Moving, Expand, Fighting, Dead flow, owns the ball dial, the
/// timed area attack, the morale and accel meters, and applies prototype stats, boosts and buffs.
/// Awake publishes it as the single Instance.
/// </summary>
public class Vehicle : MonoBehaviour
{
    public static Vehicle Instance;

    /// <summary>
    /// Ball callbacks are static only, so subscribers don't need a reference to the vehicle.
    /// </summary>
    public delegate void DgtBallActive(Ball.ItemBallType item, Ball.EffectBallType effect);
    public delegate void DgtBallPositionFix(Vehicle self);

    public static DgtBallActive OnStaticBallActive = null;
    public static DgtBallPositionFix OnStaticBallPositionFix = null;

    /// <summary>
    /// Each event below has an instance and a static form, and both are raised. Instance listeners
    /// fire first.
    /// </summary>
    public delegate void DgtExpand(Vehicle vehicle);
    public DgtExpand OnExpand = null;
    public static DgtExpand OnStaticExpand = null;

    public delegate void DgtFight(Vehicle vehicle);
    public DgtFight OnFight = null;
    public static DgtFight OnStaticFight = null;

    public delegate void DgtAccelUpdate(Vehicle vehicle);
    public DgtAccelUpdate OnAccelUpdate = null;
    public static DgtAccelUpdate OnStaticAccelUpdate = null;

    public delegate void DgtActCritSkill(Vehicle vehicle);
    public DgtActCritSkill OnActCritSkill = null;
    public static DgtActCritSkill OnStaticActCritSkill = null;

    public delegate void DgtEnergyUpdate(Vehicle vehicle);
    public DgtEnergyUpdate OnEnergyUpdate = null;
    public static DgtEnergyUpdate OnStaticEnergyUpdate = null;

    public delegate void DgtBallLevelup(Vehicle vehicle, Ball ball);
    public DgtBallLevelup OnBallLevelup = null;
    public static DgtBallLevelup OnStaticBallLevelup = null;

    public delegate void DgtVehicleTriggerEnter(Collider cld);
    public DgtVehicleTriggerEnter OnVehicleTriggerEnter = null;

    public delegate void DgtPreCombat(Vehicle vehicle, Bullet blt);
    public static DgtPreCombat OnStaticPreCombat = null;

    public delegate void DgtPostCombat(Vehicle vehicle, Bullet blt);
    public static DgtPostCombat OnStaticPostCombat = null;

    public enum State
    {
        Idle,
        Moving,
        Expand,
        Fighting,
        Dead,
    }

    /// <summary>
    /// Update switches on this state. Moving, Expand and Fighting each lead to the next state only
    /// through MoveTo, Expand and Fight.
    /// </summary>
    public State CurState = State.Idle;
    /// <summary>
    /// Seconds since the last state change. Every state setter resets it to zero.
    /// </summary>
    private float m_state_counter = 0f;

    /// <summary>
    /// BallCount must not exceed the number of balls made by SetupBalls, because
    /// UpdateBallsPosition indexes m_balls up to BallCount.
    /// </summary>
    public int BallCount = 12;
    public float BallRadius = 300.0f;
    public float EnergyMultipy = 1.0f;
    public GameObject PrefabBall = null;
    public GameObject PrefabBallCombin = null;
    public UIButtonMessage UIBtnMsgActCritSkill = null;

    public GameObject PrefabSight = null;
    private GameObject m_obj_sight = null;

    public float MorialIncreSpeed = 2.0f;
    private AttribModifier m_am_morial_speed = new AttribModifier(1f);
    public AttribModifier AMMorialSpeed { get { return m_am_morial_speed; } }

    public float CritSkillLastTime = 2.0f;
    private AttribModifier m_am_cs_last_time = new AttribModifier(1f);
    public AttribModifier AMCritSkillLastTime { get { return m_am_cs_last_time; } }

    private bool m_is_crit_skill_casting;
    /// <summary>
    /// Length of the crit skill in seconds after the modifier. For example, 2 with a +1 add gives
    /// 3.
    /// </summary>
    public float CurCritSkillLastTime { get { return m_am_cs_last_time.CalcResult(CritSkillLastTime); } }
    public bool IsCritSkillCasting { get { return m_is_crit_skill_casting; } }

    private float m_crit_skill_counter;

    private bool m_disable_crit_skill = false;
    public bool DisableCritSkill{ get { return m_disable_crit_skill; } set { m_disable_crit_skill=value; } }

    /// <summary>
    /// Arrow directions in degrees, in the same measure as GetBallAngle converted to degrees. At
    /// least two entries are needed, because Update reads index 0 and 1.
    /// </summary>
    public List<float> ArrowAngles = new List<float>();

    public Vector3 HeadOffset = new Vector3();

    public GameObject PrefabBulletFight = null;

    public GameObject PrefabCombatFX = null;

    private AttribModifier m_am_combat_crit = new AttribModifier(0f);
    public AttribModifier AMCombatCrit { get { return m_am_combat_crit; } }

    private AttribModifier m_am_combat_damage_scale = new AttribModifier(1f);
    public AttribModifier AMCombatDamageScale { get { return m_am_combat_damage_scale; } }

    private bool m_force_combat = false;
    public bool ForceCombat { get { return m_force_combat; } set { m_force_combat = value; } }
    private bool m_combating = false;

    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    public float CombateEngToAideRate = 0.5f;

    /// <summary>
    /// Seconds between Combat() starting and the bullet being spawned. This lets the fight
    /// animation lead the hit.
    /// </summary>
    public float CombatEffectOffset = 0.2f;
    public float FightRange = 300f;
    public float FightInterval = 2f;
    /// <summary>
    /// Counts down from FightInterval after each Combat(). A new combat can start only once it is
    /// zero or below.
    /// </summary>
    private float m_fight_counter = 0f;
    /// <summary>
    /// Limits the overlap query to one every 0.2 s instead of every frame.
    /// </summary>
    private float m_fight_detect_counter = 0f;

    public bool EnableEffectForAide = false;
    public bool EnableEffectForReaction = false;

    public GameObject PrefabPowerSkill = null;
    private GameObject m_obj_power_skill = null;
    /// <summary>
    /// Throws if the power skill was never created, which happens when the boost-vehicle unlock is
    /// off.
    /// </summary>
    public VehiclePowerSkill PowerSkill {get { return m_obj_power_skill.GetComponent<VehiclePowerSkill>(); }}

    private List<Ball> m_balls = new List<Ball>();
    private List<Ball> m_balls_active = new List<Ball>();
    public List<Ball> Balls { get { return m_balls; } }
    public List<Ball> ActiveBalls { get { return m_balls_active; } }

    /// <summary>
    /// Dial rotation in radians. The current value eases toward the target after a drag ends.
    /// </summary>
    private float m_cur_angle_offset = 0.0f;
    private float m_target_angle_offset = 0.0f;

    public float MoveSpeed = 200.0f;
    private Vector3 m_cur_to_move;
    private float m_angle_sum_tick = 0f;

    private Creature m_crt;
    public Creature Crt { get { return m_crt; } }
    private Animator m_animator;
    public Animator Anim { get { return m_animator; } }
    private float m_expand_time;

    public GameObject ReleateAngleRotation = null;
    public GameObject BodyHandle = null;
    public GameObject DialHandle = null;
    public GameObject RealBodyHandle = null;
    private bool m_is_dialing = false;

    private float m_enegy_counter = 0.0f;

    private float m_accel_counter = 0f;

    public GameObject PrefabFxCritSkill = null;
    public GameObject RootMoraleFull = null;
    public GameObject RootMoraleNml = null;
    public UISprite UISpriteAccelProgress = null;
    public UISprite UISpriteAccelGlowProgress = null;
    public UISprite UISpriteMoraleProgress = null;
    public UISprite UISpriteDialBoost = null;
    public UITweener UITweenFetchAccel = null;
    public UITweener UITweenFetchMorale = null;

    public UISpriteAnimation[] UIAnimWheel = null;
    public UITweener[] TweenDynamic = null;
    
    public Gun GunMain = null;
    public Aide[] Aides = null;
    public GameObject[] RootAides = null;

    public AudioClip AudioClipMove = null;
    public AudioClip AudioClipExpand = null;
    public AudioClip AudioClipDialing = null;
    public AudioClip AudioClipPowerShoot = null;

    public VehicleDB.Vehicle ProtoVehicle = null;

    private bool m_pause = false;
    private bool m_is_dynamic = false;
    private float m_morale = 0f;

    /// <summary>
    /// Last instance awakened wins. OnDestroy clears it even if a newer vehicle has already
    /// replaced it.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance=null;
    }

    /// <summary>
    /// Call once after instantiation. The order matters: the creature and guns must exist before
    /// the meters update, and OverrideProtoVehicle sets base stats that ApplyBoost then overrides.
    /// </summary>
    public void Create(string key)
    {
        ProtoVehicle = VehicleDB.Instance.FindVehicle(key);

        m_animator = GetComponentInChildren<Animator>();
        // Turns on layer 1, which GetCurrentAnimatorStateInfo(1) in Update expects to be the
        // "Fight Layer".
        m_animator.SetLayerWeight(1, 1.0f);

        m_crt = GetComponent<Creature>();
        m_crt.Create();
        // Assigned rather than added, so this replaces any earlier kill handler.
        m_crt.OnKillCreature = OnKilledCreature;
        m_crt.OnDead += OnDead;
        m_crt.OnTakeDamage += OnTakeDamage;

        UIBtnMsgActCritSkill.target = gameObject;
        UIBtnMsgActCritSkill.functionName = "ActCritSkill";

        GunMain.Create(gameObject);
        GunMain.OnShoot += OnGunMainShoot;
        GunMain.OnTargetSelected += OnMainGunTargetSelected;

        // One aide per root. They stay inactive until the Expand state finishes.
        Aides = new Aide[RootAides.Length];
        PlayerInfo.VehicleInfo vi = PlayerInfo.Instance.VehicleInfos[PlayerInfo.Instance.CurVehicle];
        AideDB.Aide work_aide = AideDB.Instance.FindAide(vi.WorkingAide);
        // The aide prefab path comes from the vehicle key of the working aide, not from this
        // vehicle.
        GameObject prefab_aide = (GameObject)Resources.Load("Vehicle/"+work_aide.VehicleKey+"/Aide_0");
        for (int i = 0; i < RootAides.Length; ++i)
        {
            GameObject gun_aide = Common.CreateObject(prefab_aide, RootAides[i]);
            Aides[i] = gun_aide.GetComponent<Aide>();
            Aides[i].Create(gameObject, i, work_aide);
            Aides[i].AttachGun.OnShoot += OnGunAideShoot;
            Aides[i].gameObject.SetActive(false);
        }

        if (PlayerInfo.Instance.IsBoostVehicleUnlock)
        {
            m_obj_power_skill = Common.CreateObject(PrefabPowerSkill, gameObject);
            m_obj_power_skill.GetComponentInChildren<VehiclePowerSkill>().Create(this);
        }

        // The meters run before the stats are applied so their UI and the accel shoot-interval
        // modifier start from the current values.
        UpdateAccel();
        UpdateEnegy();
        UpdateMorale();

        OverrideProtoVehicle();
        ApplyBoost();
    }

    private void OverrideProtoVehicle()
    {
        // UpdateHP changes max HP. RemainHP is then reset so the vehicle starts at full health.
        m_crt.UpdateHP(ProtoVehicle.BasicHP);
        m_crt.RemainHP = m_crt.CurHP;

        m_crt.UpdateAmor(ProtoVehicle.BasicAmmor);
        m_crt.CurAmorGrow = m_crt.AmorGrow = ProtoVehicle.BasicGrowableAmmor;
        // The growable-armour UI shows only when the grow value is non-zero.
        m_crt.ShowGrowAmor = (m_crt.AmorGrow == 0 ? false : true);

        GunMain.ShootInterval = ProtoVehicle.BasicShootInterval;

        foreach (Aide a in Aides)
        {
            a.AttachGun.ShootRange = ProtoVehicle.BasicAideShootRange;
            a.AttachGun.ShootInterval = ProtoVehicle.BasicAideShootInterval;
            // This is an additive crit bonus. A later AideShootCrit boost or buff sets Crit
            // directly instead.
            a.AttachGun.AttribModCrit.AddAdd(ProtoVehicle.BasicAideShootCrit);
        }

        CritSkillLastTime = ProtoVehicle.BasicCritTime;
        EnableEffectForAide = ProtoVehicle.EnableEffectForAide;
        EnableEffectForReaction = ProtoVehicle.EnableEffectForReaction;

        FightInterval = ProtoVehicle.BasicReactionFreq;
        FightRange = ProtoVehicle.BasicReactionRange;
        PrefabBulletFight.GetComponent<EffectDirectDamage>().DamageValue = ProtoVehicle.BasicReactionDamage;

        // The reflect component is added only when there is a value to give it. The same component
        // is reused if it is already present.
        if (ProtoVehicle.BasicDamageReflect > 0f)
        {
            EffectDamageReflect er = GetComponent<EffectDamageReflect>();
            if (er == null)
            {
                er = gameObject.AddComponent<EffectDamageReflect>();
            }
            er.ReflectValue = ProtoVehicle.BasicDamageReflect;
        }
    }

    /// <summary>
    /// Applies the upgrade ranks, then the global buffs. Buffs mostly multiply, so they act on the
    /// values the boosts have already set.
    /// </summary>
    private void ApplyBoost()
    {
        // The first three boost slots use PowerupRanks[i]. Every later slot is the final upgrade,
        // with rank 1 when it is active and 0 otherwise.
        for (int i = 0; i < ProtoVehicle.Boosts.Length; ++i)
        {
            int idx_active_lv = (i < 3 ? (int)PlayerInfo.Instance.VehicleInfos[ProtoVehicle.Key].PowerupRanks[i] :
                (PlayerInfo.Instance.VehicleInfos[ProtoVehicle.Key].IsFinalActive ? 1 : 0));

            switch (ProtoVehicle.Boosts[i].BType)
            {
                case VehicleDB.BoostType.VehicleUpperHP:
                    m_crt.UpdateHP(ProtoVehicle.Boosts[i].CalcValue(idx_active_lv));
                    m_crt.RemainHP = m_crt.CurHP;
                    break;
                case VehicleDB.BoostType.VehicleGrowableAmor:
                    m_crt.CurAmorGrow = m_crt.AmorGrow = ProtoVehicle.Boosts[i].CalcValue(idx_active_lv);
                    m_crt.ShowGrowAmor = (m_crt.AmorGrow == 0 ? false : true);
                    break;
                case VehicleDB.BoostType.VehicleAbsorbHP:
                    EffectVehicleShootAbsorbHP er = GetComponent<EffectVehicleShootAbsorbHP>();
                    if (er == null)
                    {
                        er = gameObject.AddComponent<EffectVehicleShootAbsorbHP>();
                    }
                    er.AbsorbValue = ProtoVehicle.Boosts[i].CalcValue(idx_active_lv);
                    break;

                // Aide damage has no per-rank effect here. It is affected only by the buff in the
                // second loop.
                case VehicleDB.BoostType.AideShootDamage: break;
                case VehicleDB.BoostType.AideShootCrit:
                    foreach (Aide a in Aides) { a.AttachGun.Crit = ProtoVehicle.Boosts[i].CalcValue(idx_active_lv); }
                    break;
                case VehicleDB.BoostType.AideShootRange:
                    foreach (Aide a in Aides) { a.AttachGun.ShootRange = ProtoVehicle.Boosts[i].CalcValue(idx_active_lv); }
                    break;
                case VehicleDB.BoostType.AideShootSpeed:
                    // CalcValue is shots per minute, turned into seconds. For example, 30 gives an
                    // interval of 2 s. A value of zero would give infinity.
                    foreach (Aide a in Aides) { a.AttachGun.ShootInterval = 60f / ProtoVehicle.Boosts[i].CalcValue(idx_active_lv); }
                    break;

                case VehicleDB.BoostType.ReactionDamage:
                    PrefabBulletFight.GetComponent<EffectDirectDamage>().DamageValue = ProtoVehicle.Boosts[i].CalcValue(idx_active_lv);
                    break;
                case VehicleDB.BoostType.ReactionCrit:
                    // Named adds replace each other, so calling this again does not stack.
                    AMCombatCrit.SetAdd("VehicleBoost", ProtoVehicle.Boosts[i].CalcValue(idx_active_lv));
                    break;
                case VehicleDB.BoostType.ReactionFreq:
                    // Per-minute rate to seconds, the same as aide speed. For example, 40 gives an
                    // interval of 1.5 s.
                    FightInterval = 60f / ProtoVehicle.Boosts[i].CalcValue(idx_active_lv);
                    break;
                case VehicleDB.BoostType.ReactionRange:
                    FightRange = ProtoVehicle.Boosts[i].CalcValue(idx_active_lv);
                    break;

                case VehicleDB.BoostType.CritTimeIncre:
                    CritSkillLastTime = ProtoVehicle.Boosts[i].CalcValue(idx_active_lv);
                    break;
                case VehicleDB.BoostType.VehicleBasicAmor:
                    m_crt.UpdateAmor(ProtoVehicle.Boosts[i].CalcValue(idx_active_lv));
                    break;

                case VehicleDB.BoostType.EnableEffectForAide:
                    // A zero rank keeps the prototype's default. It never turns off a flag the
                    // prototype enables.
                    EnableEffectForAide = ProtoVehicle.EnableEffectForAide || (idx_active_lv != 0);
                    break;
                case VehicleDB.BoostType.EnableEffectForReaction:
                    EnableEffectForReaction = ProtoVehicle.EnableEffectForReaction || (idx_active_lv != 0);
                    break;

                case VehicleDB.BoostType.VehicleDamageReflect:
                    EffectDamageReflect dr = GetComponent<EffectDamageReflect>();
                    if (dr == null)
                    {
                        dr = gameObject.AddComponent<EffectDamageReflect>();
                    }
                    dr.ReflectValue = ProtoVehicle.Boosts[i].CalcValue(idx_active_lv);
                    break;

                case VehicleDB.BoostType.VehicleDamageRage:
                    EffectVehicleBeDamageRevMorale ev = GetComponent<EffectVehicleBeDamageRevMorale>();
                    if (ev == null)
                    {
                        ev = gameObject.AddComponent<EffectVehicleBeDamageRevMorale>();
                    }
                    ev.RevValue = ProtoVehicle.Boosts[i].CalcValue(idx_active_lv);
                    break;

                case VehicleDB.BoostType.RageRevSpeed:
                    // The boost value is a fraction. For example, 0.25 makes morale fill 1.25
                    // times as fast.
                    AMMorialSpeed.SetMul("OwnerBoost", 1 + ProtoVehicle.Boosts[i].CalcValue(idx_active_lv));
                    break;
            }
        }

        // Buff Param values are percentages. For example, 20 becomes 1.2 for bonuses, or 0.8 for
        // interval or frequency cuts.
        foreach (PlayerInfo.VehicleBuffInfo bi in PlayerInfo.Instance.VehicleBuffInfos.Values)
        {
            switch (bi.Boost)
            {
                case VehicleDB.BoostType.VehicleUpperHP:
                    // AddMul stacks without a key, so a second call of ApplyBoost would compound
                    // the buff.
                    m_crt.AttribModifierHP.AddMul(1.0f + bi.Param/100f);
                    m_crt.RemainHP = m_crt.CurHP;
                    break;
                case VehicleDB.BoostType.AideShootSpeed:
                    foreach (Aide a in Aides) { a.AttachGun.AttribModShootInterval.AddMul(1.0f - bi.Param/100f); }
                    break;
                case VehicleDB.BoostType.AideShootDamage:
                    foreach (Aide a in Aides) {
						foreach(GameObject go_blt in a.PrefabBullets) {
                        	// This changes the shared prefab assets, not instances, so it affects
                        	// every bullet later made from them.
                        	go_blt.GetComponent<EffectDirectDamage>().EffectBias.SetMul("VehicleBuff", 1.0f + bi.Param/100f);
						}
					}
                    break;
                case VehicleDB.BoostType.ReactionDamage:
                    PrefabBulletFight.GetComponent<EffectDirectDamage>().EffectBias.SetMul("VehicleBuff", 1.0f + bi.Param/100f);
                    break;

                case VehicleDB.BoostType.AideShootCrit:
                    foreach (Aide a in Aides) { a.AttachGun.Crit = bi.Param/100f; }
                    break;
                case VehicleDB.BoostType.ReactionCrit:
                    AMCombatCrit.SetAdd("VehicleBuff", bi.Param/100f);
                    break;
                case VehicleDB.BoostType.ReactionFreq:
                    // For example, an interval of 2 s with Param 25 becomes 1.5 s. A Param of 100
                    // or more would make it zero or negative.
                    FightInterval *= (1.0f-bi.Param/100f);
                    break;
                case VehicleDB.BoostType.CritTimeIncre:
                    AMCritSkillLastTime.AddAdd(bi.Param);
                    break;
            }
        }
    }

    /// <summary>
    /// Fills BallCount slots, alternating item and effect and starting with whichever list is
    /// longer (ties go to item). A slot with no entries left becomes a locked placeholder. For
    /// example, 2 items, 1 effect and BallCount 6 give I,E,I,L,L,L.
    /// </summary>
    public void SetupBalls(List<Ball.ItemBallType> item_balls, List<Ball.EffectBallType> effect_balls)
    {
        bool is_item_turn = (item_balls.Count >= effect_balls.Count);
        int idx_i = 0;
        int idx_e = 0;
        for (int i = 0; i < BallCount; ++i)
        {
            if (is_item_turn)
            {
                if (idx_i < item_balls.Count)
                {
                    // Rank is capped by the level's MaxBallRank. It becomes the ball's MaxLevel,
                    // and the ball itself always starts at level 1.
                    m_balls.Add(NewBall(Ball.BallMode.Item, (int)item_balls[idx_i],
                        Mathf.Min(PlayerInfo.Instance.ItemBallRanks[(int)item_balls[idx_i]],PlayerInfo.Instance.CurLevel.MaxBallRank)));
                }
                else
                {
                    m_balls.Add(NewBall(Ball.BallMode.Lock, 0, 1));
                }
                idx_i++;
            } 
            else
            {
                if (idx_e < effect_balls.Count)
                {
                    m_balls.Add(NewBall(Ball.BallMode.Effect, (int)effect_balls[idx_e],
                        Mathf.Min(PlayerInfo.Instance.EffectBallRanks[(int)effect_balls[idx_e]],PlayerInfo.Instance.CurLevel.MaxBallRank)));
                }
                else
                {
                    m_balls.Add(NewBall(Ball.BallMode.Lock, 0, 1));
                }
                idx_e++;
            }
            is_item_turn = !is_item_turn;
        }
        UpdateBallsPosition();
    }

    void Update()
    {
        m_state_counter += Time.deltaTime;

        switch (CurState)
        {
            case State.Idle:
                break;
            case State.Moving:
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, m_cur_to_move, Time.deltaTime * MoveSpeed);
                // MoveTowards lands exactly on the target, so this check means the vehicle has
                // arrived. A dead vehicle hides here instead of deploying.
                if (Vector3.Distance(transform.localPosition, m_cur_to_move) <= float.Epsilon)
                {
                    if (Crt.CurState == Creature.State.Dead)
                    {
                        gameObject.SetActive(false);
                    }
					else
                    {
                    Expand();
                    }
                }
                break;
            case State.Expand:
                // The aides appear and fighting begins only after the expand delay.
                if (m_state_counter >= m_expand_time)
                {
                    foreach (Aide a in Aides)
                    {
                        a.gameObject.SetActive(true);
                        a.Spawn();
                    }
                    Fight();
                }
                break;
            case State.Fighting:
                {
                    if (m_target_angle_offset != m_cur_angle_offset)
                    {
                        // Eases toward the snapped angle at 2 rad/s. The position-fix event fires
                        // once, when it lands.
                        m_cur_angle_offset = Mathf.MoveTowards(m_cur_angle_offset, m_target_angle_offset, Time.deltaTime * 2.0f);
                        UpdateBallsPosition();

                        if (m_target_angle_offset == m_cur_angle_offset)
                        {
                            if (OnStaticBallPositionFix != null)
                                OnStaticBallPositionFix(this);
                        }
                    }

                    // The balls under the two arrows. Locked balls and empty arrows are skipped.
                    // For each kind, the later arrow's type is the one reported.
                    List<Ball> ac_balls = new List<Ball>();
                    int add_item = -1;
                    int add_effect = -1;
                    for (int i = 0; i < 2; ++i)
                    {
                        Ball ball = GetBallAtArrow(i);
                        if (ball == null)
                            continue;

                        if (ball.Locked)
                            continue;

                        ac_balls.Add(ball);
                        if (ball.Mode == Ball.BallMode.Item)
                        {
                            add_item = ball.ModeSubType;
                        }
                        else if (ball.Mode == Ball.BallMode.Effect)
                        {
                            add_effect = ball.ModeSubType;
                        }

                    }

                    // The active set is compared by order, so the same balls in swapped order
                    // still count as a change.
                    bool need_update = false;
                    if (ac_balls.Count != m_balls_active.Count)
                        need_update = true;
                    else
                    {
                        for (int i = 0; i < ac_balls.Count; ++i)
                        {
                            if (ac_balls[i] != m_balls_active[i])
                            {
                                need_update = true;
                                break;
                            }
                        }
                    }

                    if (need_update)
                    {
                        foreach (Ball b in m_balls_active)
                        {
                            if (!ac_balls.Contains(b))
                                b.Selected = false;
                        }

                        foreach (Ball b in ac_balls)
                        {
                            if (!m_balls_active.Contains(b))
                                b.Selected = true;
                        }
                        m_balls_active = ac_balls;

                        // While the dial is being dragged, the gun reload waits until DragOver.
                        if (!m_is_dialing)
                        {
                            UpdateGunState();
                        }

                        if (OnStaticBallActive != null)
                            OnStaticBallActive((Ball.ItemBallType)add_item, (Ball.EffectBallType)add_effect);
                    }

                    if (m_is_crit_skill_casting)
                    {
                        m_crit_skill_counter += Time.deltaTime;
                        if (m_crit_skill_counter >= CurCritSkillLastTime)
                        {
                            m_crit_skill_counter = 0;
                            OverCritSkill();
                        }
                    }

                    m_fight_counter -= Time.deltaTime;
                    m_fight_detect_counter += Time.deltaTime;
                    // ForceCombat skips range detection and attacks each time the interval runs
                    // out.
                    if (ForceCombat)
                    {
                        if (m_fight_counter <= 0)
                        {
                            Combat();
                        }
                    }
                    else if (m_fight_detect_counter > 0.2f && m_fight_counter <= 0)
                    {
                        m_fight_detect_counter = 0f;
                        // The mask picks every camp except this creature's own. Blockers and spawn
                        // doors are skipped, and one remaining hit is enough to attack.
                        List<GameObject> objs = Field.Instance.OverlapCreature(~(1 << GetComponent<Creature>().Camp), transform.localPosition, FightRange, (int)Field.OverlapFlag.IgnoreSweet);
                        foreach (GameObject go in objs)
                        {
                            if (go.tag == "SceneBlocker" || go.tag == "SpawnDoor")
                                continue;

                            Combat();
                            break;
                        }
                    }

					// Morale rises in Fighting only. The Morale setter clamps it to 0–100.
					Morale = Morale + AMMorialSpeed.CalcResult(MorialIncreSpeed) * Time.deltaTime;
                }
                break;
        }

        if (m_combating)
        {
            // Spawns the combat bullet once CombatEffectOffset seconds have passed since Combat().
            // FightInterval - m_fight_counter is the elapsed time.
            if (FightInterval - m_fight_counter > CombatEffectOffset)
            {
                m_combating = false;

                Gun r_gun = GunMain.GetComponent<Gun>();
                GameObject go_blt = null;
                if (EnableEffectForReaction)
                {
                    // The pool key joins the effect name and level with "_". The reaction bullet
                    // uses the main gun's current effect ball.
                    Effect fx = BulletPool.Instance.CachePrefabEffect(r_gun.BallEffect.ToString() + "_" + r_gun.EffectLevel.ToString());
                    go_blt = BulletPool.Instance.Alloc(PrefabBulletFight, fx.gameObject, 1, r_gun.EffectLevel);
                }
                else
                {
                    go_blt = BulletPool.Instance.Alloc(PrefabBulletFight, null, 1, 1);
                }

                go_blt.transform.parent = gameObject.transform;
                go_blt.transform.localPosition = Vector3.zero;
                go_blt.transform.localScale = Vector3.one;
                Bullet blt = go_blt.GetComponent<Bullet>();
                blt.ExplosionRadius = FightRange;
                blt.ShooterFlag = "combat";

                if (OnStaticPreCombat != null)
                    OnStaticPreCombat(this, blt);

                // The bullet explodes at the vehicle with radius FightRange. The crit and damage
                // bias below are set after Shoot.
                blt.Shoot(gameObject, gameObject.transform.localPosition, gameObject.transform.localPosition, null);
                EffectDirectDamage ed = go_blt.GetComponent<EffectDirectDamage>();
                ed.Crit = AMCombatCrit.CalcResult(0f);
                ed.EffectBias.SetMul("Vehicle", AMCombatDamageScale.GetMulSum());
                ed.EffectBias.SetAdd("Vehicle", AMCombatDamageScale.GetAddSum());
                if (PrefabCombatFX != null)
                {
                    Common.CreateObject(PrefabCombatFX, gameObject);
                }

                if (OnStaticPostCombat != null)
                    OnStaticPostCombat(this, blt);
            }
        }

        // Clears the trigger bools once the animator has left the state they start, so each plays
        // only once.
        if (!m_animator.GetCurrentAnimatorStateInfo(1).IsName("Fight Layer.idle"))
        {
            m_animator.SetBool("is_fight", false);
        }
        if (!m_animator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.expand_idle"))
        {
            m_animator.SetBool("is_shoot", false);
            m_animator.SetBool("is_power_shoot", false);
        }
    }

    /// <summary>
    /// Pauses every creature and gun under the camera, and the spawner, not just this vehicle.
    /// </summary>
    public bool Pause
    {
        get { return m_pause; }
        set
        {
            m_pause = value;
            foreach (Creature crt in CameraHandle.Instance.GetComponentsInChildren<Creature>())
            {
                crt.Pause = value;
            }
            foreach (Gun g in CameraHandle.Instance.GetComponentsInChildren<Gun>())
            {
                g.Pause = value;
            }
            SpawnPoint.Instance.Pause = value;
        }
    }

    public bool Dynamic
    {
        get { return m_is_dynamic; }
        set
        {
            m_is_dynamic = value;
            foreach (UISpriteAnimation a in UIAnimWheel)
            {
                // Wheel sprites keep animating while the vehicle is moving, even when Dynamic is
                // off.
                a.enabled = m_is_dynamic || CurState== State.Moving;
            }
            foreach (UITweener t in TweenDynamic)
            {
                t.enabled = m_is_dynamic;
                if (t.enabled)
                {
                    t.Reset();
                    t.Play(true);
                }
            }
        }
    }

    public void Idle()
    {
        CurState = State.Idle;
        m_state_counter = 0f;
    }

    public void MoveTo(Vector3 target)
    {
        foreach (UISpriteAnimation a in UIAnimWheel)
        {
            a.enabled = true;
        }
        m_cur_to_move = target;
        CurState = State.Moving;
        m_state_counter = 0f;
        if (AudioClipMove != null)
            AudioManager.Instance.Play(AudioClipMove, false, false, 1f);
    }

    public void Expand()
    {
        foreach (UISpriteAnimation a in UIAnimWheel)
        {
            a.enabled = false;
        }
        m_animator.SetBool("is_arrived", true);
        CurState = State.Expand;
        m_state_counter = 0f;
        if (AudioClipExpand != null)
            AudioManager.Instance.Play(AudioClipExpand, false, false, 1f);

        if (OnExpand != null) OnExpand(this);
        if (OnStaticExpand != null) OnStaticExpand(this);
    }
    public void Fight()
    {
        CurState = State.Fighting;
        m_state_counter = 0.0f;

        if (OnFight != null) OnFight(this);
        if (OnStaticFight != null) OnStaticFight(this);
    }

    public void Dead()
    {
        CurState = State.Dead;
        m_state_counter = 0.0f;
    }

    public void Combat()
    {
        m_fight_counter = FightInterval;
        m_animator.SetBool("is_fight", true);
        m_combating = true;
    }

    private Ball NewBall(Ball.BallMode mode, int st, int rank)
    {
        GameObject go_ball = (GameObject)GameObject.Instantiate(PrefabBall);
        go_ball.transform.parent = DialHandle.transform;
        go_ball.transform.localPosition = PrefabBall.transform.localPosition;
        go_ball.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        Ball b = go_ball.GetComponent<Ball>();
        b.MaxLevel = rank;
        b.Create(mode, st, 1);
        return b;
    }

    public float GetBallAngle(int idx)
    {
        // Angle of slot idx in radians, measured from +Y toward +X (see GetBallPos). An even count
        // shifts by half a slot. For example, with 12 balls slot 0 is at -15°.
        return Mathf.PI * 2.0f * (((float)idx - (1 - BallCount % 2) * 0.5f) / (float)BallCount) + m_cur_angle_offset;
    }

    public Vector3 GetBallPos(int idx)
    {
        float angle = GetBallAngle(idx);
        return new Vector3(Mathf.Sin(angle) * BallRadius,
            Mathf.Cos(angle) * BallRadius,
            PrefabBall.transform.localPosition.z);
    }

    public Vector3 GetBallPosByAngle(float angle)
    {
        return new Vector3(Mathf.Sin(angle) * BallRadius,
            Mathf.Cos(angle) * BallRadius,
            PrefabBall.transform.localPosition.z);
    }

    public void UpdateBallsPosition()
    {
        for (int i = 0; i < BallCount; ++i)
        {
            m_balls[i].transform.localPosition = GetBallPos(i);
        }
        if (ReleateAngleRotation != null)
        {
            // Keeps the linked object turned with the dial, at a fixed -30° offset.
            ReleateAngleRotation.transform.localEulerAngles = new Vector3(0f, 0f, 0f - GetBallAngle(0) * Mathf.Rad2Deg - 30);
        }
    }

    public Vector3 GetHeadPosition()
    {
        return transform.localPosition + HeadOffset;
    }

    /// <summary>
    /// A ball counts as under the arrow when it is within half a slot's width, 15° for 12 balls.
    /// Returns the first match, or null.
    /// </summary>
    private Ball GetBallAtArrow(int idx)
    {
        float dir_ball_arrow = ArrowAngles[idx];

        for (int i = 0; i < m_balls.Count; ++i)
        {
            float angle_ball = GetBallAngle(i) * Mathf.Rad2Deg;
            float delta = Mathf.DeltaAngle(dir_ball_arrow, angle_ball);

            if (Mathf.Abs(delta) < 180f / BallCount )
            {
                return m_balls[i];
            }
        }

        return null;
    }

    public bool IsDialing { get { return m_is_dialing; } }

    /// <summary>
    /// While dialing, the shared PauseCounter is raised. DragOver must lower it, and the flag keeps
    /// the two calls matched.
    /// </summary>
    public void DragBegin()
    {
        if (m_is_dialing)
            return;
        
        m_is_dialing = true;
        Common.Instance.PauseCounter++;
    }

    public void DragDial(float offset)
    {
        if (!m_is_dialing)
            return;

        m_cur_angle_offset += offset;
        m_target_angle_offset = m_cur_angle_offset;
        m_angle_sum_tick += Mathf.Abs(offset);
        // About 20° of total drag plays one dial click.
        if ( m_angle_sum_tick > 0.34906584f)
        {
            m_angle_sum_tick = 0f;
            AudioManager.Instance.Play(AudioClipDialing, false, false, 1f);
        }

        UpdateBallsPosition();
    }

    public void DragOver()
    {
        if (!m_is_dialing)
            return;

        m_is_dialing = false;
        Common.Instance.PauseCounter--;
        UpdateGunState();

        // Snaps to the nearest slot. For example, with 12 balls that is a multiple of π/6. Update
        // eases toward it.
        m_target_angle_offset = Mathf.Round(m_cur_angle_offset / (Mathf.PI * 2f / BallCount)) * (Mathf.PI * 2f / BallCount);
        m_angle_sum_tick = 0f;
        UpdateBallsPosition();
    }

    /// <summary>
    /// Reloads the main gun, and the aides if enabled, from the active balls. Level defaults to 1
    /// and type to -1 when there is none.
    /// </summary>
    public void UpdateGunState()
    {
        int item_type = -1;
        int item_level = 1;
        int effect_type = -1;
        int effect_level = 1;
        foreach (Ball ball in m_balls_active)
        {
            if (ball == null)
            {
                continue;
            }

            if (ball.Locked)
                continue;

            if (ball.Mode == Ball.BallMode.Item)
            {
                item_type = ball.ModeSubType;
                item_level = ball.Level;
            }
            else if (ball.Mode == Ball.BallMode.Effect)
            {
                effect_type = ball.ModeSubType;
                effect_level = ball.Level;
            }
        }

        Gun r_gun = GunMain.GetComponent<Gun>();
        if (item_type != -1)
        {
            int item_power = (int)PlayerInfo.Instance.ItemBallPowers[item_type];
            float skill_power = PartnerDB.GetPowerBias( ((Ball.ItemBallType)item_type).ToString(), item_power);
            // The item bonus grows linearly with ball level, keyed so a reload replaces it.
            r_gun.AttribModDamageScale.SetAdd("MainGun", skill_power * item_level);
        }

        if (effect_type != -1)
        {
            int effect_power = (int)PlayerInfo.Instance.EffectBallPowers[effect_type];
            Ball.EffectBallType e_type = (Ball.EffectBallType)effect_type;
            if (e_type == Ball.EffectBallType.ExplodeCorpse ||
                e_type == Ball.EffectBallType.Blood ||
                e_type == Ball.EffectBallType.Crazy)
            {
                // These three effects scale only with power. For example, power 3 gives a bias of
                // 2.
                r_gun.EffectBias = 1f + (effect_power / 3f);
            }
            else
            {
                // How far the effect power is ahead of level progress, clamped to ±0.5 and mapped
                // onto 0.1–2. Being level with progress gives about 1.05.
                float gl_prog = (((float)(effect_power - 1) /(float)(PartnerCfg.Inst.BallPowerSpend.Length - 1))) - FightGenerator.Instance.LevelProgress;
                gl_prog = Mathf.Clamp(gl_prog, -0.5f, 0.5f);
                gl_prog = (gl_prog + 0.5f) / 1f;
                float bias = Mathf.Lerp(0.1f, 2f, gl_prog);
                r_gun.EffectBias = bias;
            }
        }

        r_gun.ItemLevel = item_level;
        r_gun.EffectLevel = effect_level;
        r_gun.Reload(item_type, effect_type);
        if (EnableEffectForAide)
        {
            foreach (Aide a in Aides)
            {
                a.AttachGun.EffectLevel = effect_level;
                a.AttachGun.ReloadEffect(effect_type);
            }
        }
    }

	public float Energy { get { return m_enegy_counter; } set{ m_enegy_counter=value; UpdateEnegy();} }
    public void UpdateEnegy()
    {
        foreach (Ball b in m_balls)
        {
            b.UpdateEnergy();
        }

        if (OnEnergyUpdate != null) OnEnergyUpdate(this);
        if (OnStaticEnergyUpdate != null) OnStaticEnergyUpdate(this);
    }
    /// <summary>
    /// Spends energy equal to EnergyEXP at the current level to raise the ball one level. Returns
    /// false when the ball is at its cap or energy is short, and then changes nothing.
    /// </summary>
    public bool LevelupBall(Ball ball)
    {
        if (ball.Level >= ball.MaxLevel)
        {
            return false;
        }

        if (Energy < Ball.EnergyEXP[ball.Level])
        {
            return false;
        }

        Energy -= Ball.EnergyEXP[ball.Level];
        ball.Level++;
        UpdateEnegy();

        Gun r_gun = GunMain.GetComponent<Gun>();
        if (ball.Mode == Ball.BallMode.Item)
        {
            if ((int)r_gun.BallItem == ball.ModeSubType)
                r_gun.ItemLevel = ball.Level;
        }
        else if (ball.Mode == Ball.BallMode.Effect)
        {
            if ((int)r_gun.BallEffect == ball.ModeSubType)
                r_gun.EffectLevel = ball.Level;
        }

        // The dial boost sprite shows the lowest ball level.
        UISpriteDialBoost.spriteName = "Boost_" + GetMinBallLevel().ToString();
        UISpriteDialBoost.MakePixelPerfect();

        UpdateGunState();

        if (OnBallLevelup != null) OnBallLevelup(this, ball);
        if (OnStaticBallLevelup != null) OnStaticBallLevelup(this, ball);

        return true;
    }

    public int GetMinBallLevel()
    {
        int rank = int.MaxValue;
        // Reads the static Instance, not this object.
        foreach (Ball b in Vehicle.Instance.Balls)
        {
            rank = Mathf.Min(rank, b.Level);
        }
        // Returns int.MaxValue when there are no balls.
        return rank;
    }

    public float Morale
    {
        get { return m_morale; }
        set
        {
            if (value > m_morale)
            {
                // Only a gain of 10 or more plays the fetch tween, so the steady fill during
                // fighting does not trigger it.
                if (value - m_morale >= 10)
                {
                    UITweenFetchMorale.enabled = true;
                    UITweenFetchMorale.Reset();
                    UITweenFetchMorale.Play(true);
                }
            }
            m_morale = Mathf.Clamp(value, 0f, 100f);
            UpdateMorale();
        }
    }

    public void FetchMorale()
    {
    }

    public void UpdateMorale()
    {
        UISpriteMoraleProgress.fillAmount = m_morale / 100f;
        // When morale is full, the full UI tweens restart only on the change from normal to full.
        if (m_morale >= 100f)
        {
            RootMoraleNml.gameObject.SetActive(false);
            if (!RootMoraleFull.activeSelf)
            {
                RootMoraleFull.gameObject.SetActive(true);
                foreach (UITweener t in RootMoraleFull.GetComponentsInChildren<UITweener>())
                {
                    t.enabled = true;
                    t.Reset();
                    t.Play(true);
                }
            }
        }
        else
        {
            RootMoraleNml.gameObject.SetActive(true);
            RootMoraleFull.gameObject.SetActive(false);
        }
    }

    public float Accel
    {
        get { return m_accel_counter; }
        set
        {
            if (value > m_accel_counter)
            {
                // A bigger jump gives a faster tween. For example, +100 takes 0.2 s, clamped
                // between 0.2 and 4 s. A new tween only cuts a running one short.
                float fetch_time = Mathf.Clamp(4f / (value - m_accel_counter), 0.2f, 4f);
                if (!UITweenFetchAccel.enabled || fetch_time < UITweenFetchAccel.duration)
                {
                    UITweenFetchAccel.enabled = true;
                    UITweenFetchAccel.duration = fetch_time;
                    UITweenFetchAccel.Reset();
                    UITweenFetchAccel.Play(true);
                }
            }
            m_accel_counter = value;
            UpdateAccel();
        }
    }

    public void UpdateAccel()
    {
        // The meter runs from 0 to 400, with AddAccel and SubAccel moving it in steps of 100.
        UISpriteAccelProgress.fillAmount = Accel / 400f;
        UISpriteAccelGlowProgress.fillAmount = Accel / 400f;

        // For example, 400 accel gives a scale of 1/3, and the shot interval drops to a third.
        float scale = 1f / (1f + 0.5f * (Accel / 100f));
        GunMain.AttribModShootInterval.SetMul("VehicleAccel", scale);
        if (OnAccelUpdate != null) OnAccelUpdate(this);
        if (OnStaticAccelUpdate != null) OnStaticAccelUpdate(this);
    }

    public void AddAccel()
    {
        Accel = Mathf.Clamp(Accel + 100f, 0f, 400f);
    }

    public void SubAccel()
    {
        Accel = Mathf.Clamp(Accel - 100f, 0f, 400f);
    }

    /// <summary>
    /// Needs full morale, no power shot already running, the skill not disabled, and a live target.
    /// It uses up all morale.
    /// </summary>
    public void ActCritSkill()
    {
        if (Morale < 100f ||
            GunMain.GetComponent<Gun>().IsPower ||
            DisableCritSkill ||
            GunMain.GetTargetCreature()==null)
        {
            return;
        }

        Morale = 0f;
        m_crit_skill_counter = 0f;
        m_is_crit_skill_casting = true;
        GunMain.GetComponent<Gun>().IsPower = true;

        Vector3 fx_pos = CameraHandle.Instance.transform.InverseTransformPoint(RootMoraleFull.transform.position);
        GameObject go_fx = Common.CreateObject(PrefabFxCritSkill, CameraHandle.Instance.gameObject);
        go_fx.transform.localPosition = fx_pos + Vector3.back * 10f;
        Scene.Instance.EnterDark();

        if (OnActCritSkill != null) OnActCritSkill(this);
        if (OnStaticActCritSkill != null) OnStaticActCritSkill(this);
    }

    public void OverCritSkill()
    {
        // The guard means this runs only once per cast, even if called from both Update and
        // outside.
        if (!m_is_crit_skill_casting)
            return;

        Scene.Instance.LeaveDark();
        m_is_crit_skill_casting = false;

        GunMain.GetComponent<Gun>().IsPower = false;
    }

    public void OnTakeDamage(Creature hiter, Effect e, Creature behit, float damage_src, float damage_ret)
    {
        if (damage_src != 0f)
        {
            Common.Instance.FlashScreen();
        }

        Crt.Hit();
        CameraHandle.Instance.Shock(1, 0f);
    }

    public void OnDead(Creature crt)
    {
        // A dead vehicle drives off below the screen. When it arrives, Update deactivates it
        // instead of expanding.
        MoveTo(crt.transform.localPosition + Vector3.down * 1000f);
    }

    private void OnGunMainShoot(Gun gun, int idx_combo, Bullet[] multi_blts)
    {
        // Only the first bullet of a combo starts the shoot animation.
        if (idx_combo == 1)
        {
            if (!multi_blts[0].IsPower)
            {
                m_animator.SetBool("is_shoot", true);
            }
            else
            {
                m_animator.SetBool("is_power_shoot", true);
                CameraHandle.Instance.Shock(0, multi_blts[0].FlyDelayBias);
                if (AudioClipPowerShoot != null)
                    AudioManager.Instance.Play(AudioClipPowerShoot, false, false, 1f);
            }
        }
    }

    private void OnGunAideShoot(Gun gun, int idx_combo, Bullet[] multi_blts)
    {
    }

    private void OnKilledCreature(Creature crt)
    {
    }

    private void OnMainGunTargetSelected(Gun.SightMode mode, Creature crt)
    {
        if (m_obj_sight != null)
        {
            GameObject.DestroyObject(m_obj_sight);
        }

        // Only one sight marker exists at a time. It is put on a creature target 100 units toward
        // the camera.
        if (crt != null && mode == Gun.SightMode.Creature)
        {
            m_obj_sight = Common.CreateObject(PrefabSight, crt.Handle);
            m_obj_sight.transform.localPosition = crt.BoundCenter + new Vector3(0f, 0f, -100f);
        }
    }

    private void OnTriggerEnter(Collider cld)
    {
        if (OnVehicleTriggerEnter != null)
            OnVehicleTriggerEnter(cld);
    }
}
