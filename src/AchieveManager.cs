/*
 * Builds the game's achievement components at startup and switches the ball-specific ones on and
 * off as the player enters and leaves a field. Start attaches each achievement to a child
 * GameObject grouped by category, sets its keys and thresholds, and calls Create. City, ball boost
 * and vehicle achievements are activated at once. Item and effect ball achievements are stored in
 * arrays indexed by their enum value and are only activated in OnEnterField, for balls the player
 * currently carries. OnLeaveField deactivates every entry of both arrays, and any finished
 * achievement opens a popup through OnAchieveFinish.
 */
using UnityEngine;

public class AchieveManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is non-null only while this component exists.
    /// </summary>
    public static AchieveManager Instance;

    /// <summary>
    /// Holds one slot per ItemBallType name, so an enum value cast to int indexes it directly.
    /// Start fills the slots of the item types it lists.
    /// </summary>
    AchieveBase[] m_ach_items = new AchieveBase[System.Enum.GetNames(typeof(Ball.ItemBallType)).Length];
    public AchieveBase[] AchieveItems { get { return m_ach_items; } }
    /// <summary>
    /// Same layout as m_ach_items, but indexed by EffectBallType.
    /// </summary>
    AchieveBase[] m_ach_effects = new AchieveBase[System.Enum.GetNames(typeof(Ball.EffectBallType)).Length];
    public AchieveBase[] AchieveEffects { get { return m_ach_effects; } }

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        // These handlers sit on static events. Without removing them, the events would keep
        // calling into this destroyed component.
        AchieveBase.OnAchieveFinish -= OnAchieveFinish;
        Field.OnStaticEnterField -= OnEnterField;
        Field.OnStaticLeaveField -= OnLeaveField;
        Instance = null;
    }

    void Start() {
        AchieveBase.OnAchieveFinish += OnAchieveFinish;
        Field.OnStaticEnterField += OnEnterField;
        Field.OnStaticLeaveField += OnLeaveField;

        var achs_pass = new GameObject("Achieve_CityPass");
        achs_pass.transform.parent = this.transform;
        // Creates one CityPass achievement per city except the one keyed "Secret". Each has three
        // stages, and Achieve_CityPass sets FinishStage to the lowest star count across the city's
        // levels.
        foreach (var city in WorldDB.Instance.Cities)
        {
            if (city.Key == "Secret")
                continue;

            var ach = achs_pass.AddComponent<Achieve_CityPass>();
            ach.Key = "Achieve_CityPass_" + city.Key;
            ach.IconKey = "Icon_City";
            ach.CityKey = city.Key;
            ach.BriefKey = "City_" + city.Key;
            ach.Cate = "CityPass";
            ach.CountTable = new int[] { 1, 2, 3 };
            ach.Create();
            ach.Active();
        }

        var achs_ballboost = new GameObject("Achieve_Ball_Item");
        achs_ballboost.transform.parent = this.transform;
        // Creates three item ball boost achievements with LevelBoost 1 to 3. Achieve_BallBoost
        // finishes each when the lowest item ball rank equals LevelBoost + 2, that is, ranks 3, 4
        // and 5.
        for (int i = 1; i <= 3; ++i)
        {
            var bmode = Ball.BallMode.Item;
            var ach = achs_ballboost.AddComponent<Achieve_BallBoost>();
            ach.Key = "Achieve_BallBoost_" + i.ToString() + "_" + bmode.ToString();
            ach.IconKey = "Icon_BallBoost_" + i.ToString() + "_" + bmode.ToString();
            ach.Cate = bmode.ToString();
            ach.BMode = bmode;
            ach.LevelBoost = i;
            ach.Create();
            ach.Active();
        }

        foreach (var item_ball_type in new Ball.ItemBallType[] {
            Ball.ItemBallType.CurveMulti, Ball.ItemBallType.LineMulti, Ball.ItemBallType.TraceMulti
            , Ball.ItemBallType.LinePenetrate, Ball.ItemBallType.CurvePenetrate, Ball.ItemBallType.LineArea
            , Ball.ItemBallType.TracePenetrate, Ball.ItemBallType.CurveArea, Ball.ItemBallType.TraceArea
        })
        {
            var ach = achs_ballboost.AddComponent<Achieve_BulletKill>();
            ach.Key = "Achieve_BallItem_Hit_" + item_ball_type.ToString();
            ach.IconKey = "Icon_BallItem_Hit_" + item_ball_type.ToString();
            ach.Cate = Ball.BallMode.Item.ToString();
            ach.BulletKey = item_ball_type.ToString();
            ach.CountTable = new int[] { 1000, 4000, 12000 };
            ach.Create();
            // Not activated here. OnEnterField activates it only when the player's current item
            // balls include this type, and OnLeaveField deactivates it.
            m_ach_items[(int)item_ball_type] = ach;
        }

        var achs_effectball = new GameObject("Achieve_Ball_Effect");
        achs_effectball.transform.parent = this.transform;
        for (int i = 1; i <= 3; ++i)
        {
            var bmode = Ball.BallMode.Effect;
            var ach = achs_effectball.AddComponent<Achieve_BallBoost>();
            ach.Key = "Achieve_BallBoost_" + i.ToString() + "_" + bmode.ToString();
            ach.IconKey = "Icon_BallBoost_" + i.ToString() + "_" + bmode.ToString();
            ach.Cate = bmode.ToString();
            ach.BMode = bmode;
            ach.LevelBoost = i;
            ach.Create();
            ach.Active();
        }
        {
            // Poison uses a simultaneous-effect counter: a score needs 8 active
            // EffectLastDamageBall effects on camp 0 targets at the same time.
            var item_ball_type = Ball.EffectBallType.Poison;
            var ach = achs_effectball.AddComponent<Achieve_EffectCounter>();
            ach.Key = "Achieve_BallEffect_Act_" + item_ball_type.ToString();
            ach.IconKey = "Icon_BallEffect_Act_" + item_ball_type.ToString();
            ach.Cate = Ball.BallMode.Effect.ToString();
            ach.EffectType = typeof(EffectLastDamageBall);
            ach.CountTable = new int[] { 50, 250, 800 };
            ach.UppderCount = 8;
            ach.Create();
            m_ach_effects[(int)item_ball_type] = ach;
        }

        foreach (var item_ball_type in new Ball.EffectBallType[] {
            Ball.EffectBallType.Translate, Ball.EffectBallType.Stone, Ball.EffectBallType.ExplodeCorpse
        })
        {
            var ach = achs_effectball.AddComponent<Achieve_EffectTrigger>();
            ach.Key = "Achieve_BallEffect_Act_" + item_ball_type.ToString();
            ach.IconKey = "Icon_BallEffect_Act_" + item_ball_type.ToString();
            ach.Cate = Ball.BallMode.Effect.ToString();
            // Each trigger type gets its own target-level filter. Translate needs a move level of
            // at most 1, Stone needs HP plus armor level of at least 5, and ExplodeCorpse needs an
            // HP level of at least 3. All other bounds keep Achieve_EffectTrigger's defaults.
            switch (item_ball_type)
            {
                case Ball.EffectBallType.Translate: ach.EffectType = typeof(EffectTranslate); ach.MaxLevelMove = 1; break;
                case Ball.EffectBallType.Stone: ach.EffectType = typeof(EffectStoneCorpse); ach.MinLevelToughness = 5; break;
                case Ball.EffectBallType.ExplodeCorpse: ach.EffectType = typeof(EffectExplodCorpse); ach.MinLevelHP = 3; break;
            }
            ach.CountTable = new int[] { 400, 3000, 10000 };
            ach.Create();
            m_ach_effects[(int)item_ball_type] = ach;
        }

        foreach (var item_ball_type in new Ball.EffectBallType[] {
            Ball.EffectBallType.Blood
        })
        {
            var ach = achs_effectball.AddComponent<Achieve_EffectKiller>();
            ach.Key = "Achieve_BallEffect_Act_" + item_ball_type.ToString();
            ach.IconKey = "Icon_BallEffect_Act_" + item_ball_type.ToString();
            ach.Cate = Ball.BallMode.Effect.ToString();
            ach.EffectKey = item_ball_type.ToString();
            ach.CountTable = new int[] { 400, 2000, 8000 };
            ach.Create();
            m_ach_effects[(int)item_ball_type] = ach;
        }

        foreach (var item_ball_type in new Ball.EffectBallType[] {
            Ball.EffectBallType.AmmorBreak, Ball.EffectBallType.Hamstring
        })
        {
            var ach = achs_effectball.AddComponent<Achieve_EffectOnDead>();
            ach.Key = "Achieve_BallEffect_Act_" + item_ball_type.ToString();
            ach.IconKey = "Icon_BallEffect_Act_" + item_ball_type.ToString();
            ach.Cate = Ball.BallMode.Effect.ToString();
            ach.EffectKey = item_ball_type.ToString();
            switch (item_ball_type)
            {
                // Only an armor (or move) level of exactly 3 passes, because the default maximum
                // for these levels is also 3.
                case Ball.EffectBallType.AmmorBreak: ach.MinLevelArmor = 3; break;
                case Ball.EffectBallType.Hamstring: ach.MinLevelMove = 3; break;
            }
            ach.CountTable = new int[] { 800, 8000, 40000 };
            ach.Create();
            m_ach_effects[(int)item_ball_type] = ach;
        }

        foreach (var item_ball_type in new Ball.EffectBallType[] {
            Ball.EffectBallType.Crazy
        })
        {
            var ach = achs_effectball.AddComponent<Achieve_SpecOnDead>();
            ach.Key = "Achieve_BallEffect_Act_" + item_ball_type.ToString();
            ach.IconKey = "Icon_BallEffect_Act_" + item_ball_type.ToString();
            ach.Cate = Ball.BallMode.Effect.ToString();
            // Crazy counts damage from a creature whose name contains "Ghost" that leaves the
            // target's RemainHP at exactly 0.
            ach.KillerKey = "Ghost";
            ach.CountTable = new int[] { 400, 2000, 8000 };
            ach.Create();
            m_ach_effects[(int)item_ball_type] = ach;
        }

        foreach (var item_ball_type in new Ball.EffectBallType[] {
            Ball.EffectBallType.Dizzy
        })
        {
            var ach = achs_effectball.AddComponent<Achieve_DizzyCounter>();
            ach.Key = "Achieve_BallEffect_Act_" + item_ball_type.ToString();
            ach.IconKey = "Icon_BallEffect_Act_" + item_ball_type.ToString();
            ach.Cate = Ball.BallMode.Effect.ToString();
            ach.EffectKey = item_ball_type.ToString();
            ach.CountTable = new int[] { 400, 2000, 5000 };
            ach.Create();
            m_ach_effects[(int)item_ball_type] = ach;
        }

        var achs_vehicle = new GameObject("Achieve_Ball_Vehicle");
        achs_vehicle.transform.parent = this.transform;
        var veh_names = new string[] { "HX", "DL", "JY", "CT" };
        // The loop starts at 1, so the first vehicle name, "HX", gets no unlock achievement while
        // the other three do.
        for (int i = 1; i < veh_names.Length; ++i)
        {
            var veh_name = veh_names[i];
            var ach = achs_vehicle.AddComponent<Achieve_VehicleUnlock>();
            ach.Key = "Achieve_VehicleUnlock_" + veh_name;
            ach.IconKey = "Icon_VehicleUnlock_" + veh_name;
            ach.Cate = "Vehicle";
            ach.VehicleKey = veh_name;
            ach.Create();
            ach.Active();
        }
        for (int i = 0; i < veh_names.Length; ++i)
        {
            var veh_name = veh_names[i];
            // Creates two boost achievements per vehicle: j values of 2 and 3 give LevelBoost 3
            // and 4.
            for (int j = 2; j <= 3; ++j)
            {
                var ach = achs_vehicle.AddComponent<Achieve_VehicleBoost>();
                ach.Key = "Achieve_VehicleBoost_" + j.ToString() + "_" + veh_name;
                ach.IconKey = "Icon_VehicleBoost_" + j.ToString() + "_" + veh_name;
                ach.Cate = "Vehicle";
                ach.VehicleKey = veh_name;
                ach.LevelBoost = j + 1;
                ach.CountTable = new int[] { 3, 4, 5 };
                ach.Create();
                ach.Active();
            }
        }
        for (int i = 0; i < veh_names.Length; ++i)
        {
            var veh_name = veh_names[i];
            var ach = achs_vehicle.AddComponent<Achieve_VehicleBoostFinal>();
            ach.Key = "Achieve_VehicleBoostFinal_" + veh_name;
            ach.IconKey = "Icon_VehicleBoostFinal_" + veh_name;
            ach.Cate = "Vehicle";
            ach.VehicleKey = veh_name;
            ach.Create();
            ach.Active();
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnAchieveFinish(AchieveBase ach)
    {
        // Loads the popup prefab by resource path on every call and places it under the shared UI
        // handle. AchieveDisp.Create receives the finished achievement.
        var obj = Common.CreateObject((GameObject)Resources.Load("UI/DlgAchievePupop"), Common.Instance.HandleUI);
        obj.GetComponent<AchieveDisp>().Create(ach);
    }

    void OnEnterField()
    {
        for (int i = 0; i < m_ach_items.Length; ++i)
        {
            var ach = m_ach_items[i];
            // The slot index is cast back to the ball enum, so slot i is activated only if the
            // player's current item ball list contains type i.
            if (PlayerInfo.Instance.CurItemBalls.IndexOf((Ball.ItemBallType)i) >= 0)
            {
                ach.Active();
            }
        }
        for (int i = 0; i < m_ach_effects.Length; ++i)
        {
            var ach = m_ach_effects[i];
            if (PlayerInfo.Instance.CurEffectBalls.IndexOf((Ball.EffectBallType)i) >= 0)
            {
                ach.Active();
            }
        }
    }

    void OnLeaveField()
    {
        for (int i = 0; i < m_ach_items.Length; ++i)
        {
            var ach = m_ach_items[i];
            // Every slot is deactivated on leaving, whether or not it was activated on entering.
            ach.Inactive();
        }
        for (int i = 0; i < m_ach_effects.Length; ++i)
        {
            var ach = m_ach_effects[i];
            ach.Inactive();
        }
    }
}
