/*
 * Drives one helper unit mounted on a vehicle, which fires through its own Gun. Create must run
 * first. It reads the player's record for this helper, sets the style (which picks the bullet
 * prefab and restarts the spawn), builds the progress widget that the CurEnergy and CurLevel
 * setters write to, sets per-bullet damage, creates the gun and hooks its shot event. A small
 * state machine then moves Spawn → Idle ↔ Shoot in Update and swaps the body sprite animation.
 * Energy fed into CurEnergy raises CurLevel, which shortens the gun's fire interval. RefreshAide
 * turns the helper's rank into modifiers on the gun and the vehicle.
 */
using UnityEngine;

public class Aide : MonoBehaviour
{
    public enum State
    {
        Init,
        Spawn,
        Idle,
        Shoot,
        Levelup
    }

    /// <summary>
    /// Only the Spawn, Idle and Shoot states get handling in Update; Init and Levelup are never
    /// handled there.
    /// </summary>
    State m_cur_state = State.Init;
    public State CurState
    {
        get
        {
            return m_cur_state;
        }
        set
        {
            // Assigning the current state again returns early, so it has no effect.
            if (m_cur_state == value) return;
            m_cur_state = value;
        }
    }

    public Gun AttachGun;
    public GameObject[] PrefabBullets;
    public GameObject PrefabAideProg;
    UI_AideProg m_aide_prog;
    public GameObject RootDirFlag;

    public float SpawnDelayTime = 2f;
    
    public UISpriteAnimation UISpriteAnimBody;
    public UISprite UISpriteRot;

    public int IdleFramePerSec = 5;
    public int ShootFramePerSec = 10;
    /// <summary>
    /// Stays 1 unless RefreshAide finds an energy boost, in which case it becomes 1 plus the
    /// rank-based increment.
    /// </summary>
    public float EngFetchScale = 1f;

    float m_cur_energy;
    public float CurEnergy
    {
        get
        {
            return m_cur_energy;
        }
        set
        {
            m_cur_energy = value;

            // The level cap is 1 when the player has no record for this helper, and otherwise the
            // record's Rank. The record is read again through the dictionary indexer rather than
            // from m_aide_info.
            var level_max = m_aide_info == null ? 1 : PlayerInfo.Instance.AideInfos[m_proto_aide.Key].Rank;
            if (CurLevel < level_max)
            {
                // Example: at level 0 with a threshold of 100, setting 120 resets energy to 0, so
                // the extra 20 is dropped. The level then rises, and the progress bar below is
                // computed against the threshold of the new level.
                if (m_cur_energy >= AideDB.AideLevelupEnergy[CurLevel] && m_cur_state != State.Levelup)
                {
                    m_cur_energy = 0;
                    Levelup();
                }

                m_aide_prog.ProgValue = m_cur_energy / AideDB.AideLevelupEnergy[CurLevel];
            }
            else
            {
                // Once the cap is reached the bar is shown empty, and the stored energy is no
                // longer compared with any threshold.
                m_aide_prog.ProgValue = 0;
            }
        }
    }

    float m_spawn_delay_time_counter = 0f;
    public UITweener[] UITweenSpawn;
    public UITweener[] UITweenLevelup;

    int m_cur_style = 0;
    public int CurStyle
    {
        get
        {
            return m_cur_style;
        }
        set
        {
            m_cur_style = value;
            RefreshAide();

            // Sprite names are built from the style number, so style 2 looks for "R2_Rot". If the
            // atlas has no such sprite, the rotating part is hidden.
            string sprite_name = "R" + CurStyle + "_Rot";
            
            if (UISpriteRot.atlas.GetSprite(sprite_name) != null)
            {
                UISpriteRot.spriteName = sprite_name;
                UISpriteRot.MakePixelPerfect();
                UISpriteRot.gameObject.SetActive(true);
            }
            else
            {
                UISpriteRot.gameObject.SetActive(false);
            }

            // CurStyle indexes PrefabBullets directly, so the style value must be a valid index
            // into that array.
            AttachGun.CurPrefabBullet = PrefabBullets[CurStyle];

            Spawn();
            m_spawn_delay_time_counter = SpawnDelayTime; // skip delay time because we are already spawned
        }
    }

    int m_cur_level = 0;
    public int CurLevel
    {
        get
        {
            return m_cur_level;
        }
        set
        {
            // The fire-interval multiplier follows the new level: it eases from 1 at level 0 to
            // 0.33 at AideRankMax minus 1.
            AttachGun.AttribModShootInterval.SetMul("AideRT", Mathf.Lerp(1f, 0.33f, (float)value / (float)(AideDB.AideRankMax - 1)));
            // This needs m_aide_prog, which only exists after Create has built the progress
            // widget.
            m_aide_prog.Title = value;

            m_cur_level = value;
            RefreshAide();
        }
    }

    public int MaxLevel { get { return m_max_level; } }

    int m_max_level = 0;

    AideDB.Aide m_proto_aide;
    PlayerInfo.AideInfo m_aide_info;

    int m_idx_in_vehicle;

    // Use this for initialization
    public void Create(GameObject parent, int idx, AideDB.Aide aide)
    {
        m_proto_aide = aide;
        // The lookup has to happen before CurStyle is set, because that setter calls RefreshAide,
        // which reads m_aide_info.
        PlayerInfo.Instance.AideInfos.TryGetValue(aide.Key, out m_aide_info);
        CurStyle = aide.Rank;

        if (m_aide_info == null)
        {
            m_max_level = 0;
        }
        else
        {
            m_max_level = m_aide_info.Rank;
        }

        // The damage multiplier grows in a straight line with the helper's rank. For example, rank
        // 3 with a per-level scale of 0.1 gives 1.3, and having no record gives 1.
        AttachGun.AttribModDamageScale.SetMul("AideRT", m_max_level * AideDB.AideLevelupDamageScale + 1f);
        
        m_idx_in_vehicle = idx;
        var prog = Common.CreateObject(PrefabAideProg, transform.parent.gameObject);
        m_aide_prog = prog.GetComponent<UI_AideProg>();
        m_aide_prog.ProgValue = 0;

        // This runs after the widget exists, so the setter can write the title and apply the
        // level-0 fire interval.
        CurLevel = 0; // reset again

        for ( int i = 0; i < PrefabBullets.Length; ++i )
        {
            // The damage is written onto the prefab components themselves, one per style index, so
            // every bullet spawned later from them carries it. Without a player record the prefab
            // values are left as they are.
            var ed = PrefabBullets[i].GetComponent<EffectDirectDamage>();
            var vinfo = AideDB.Instance.FindAide( AideDB.FindAideByVehicle(m_proto_aide.VehicleKey, i));
            if ( m_aide_info != null )
            {
                ed.DamageValue = AideDB.GetDamage(vinfo, m_aide_info.Rank);
            }
        }

        AttachGun.Create(parent);
        
        // A helper placed left of the origin is mirrored. Its progress widget moves to the
        // opposite x offset, and every child sprite gets a negated x scale.
        if ( this.transform.position.x < 0 )
        {
            var p = m_aide_prog.transform.localPosition;
            m_aide_prog.transform.localPosition = new Vector3(-p.x, p.y, p.z);

            foreach ( var s in GetComponentsInChildren<UISprite>() )
            {
                s.transform.localScale = new Vector3(-s.transform.localScale.x, s.transform.localScale.y, s.transform.localScale.z);
            }        
        }

        AttachGun.OnShoot += OnShoot;
    }
	
	// Update is called once per frame
	void Update()
    {
        switch ( CurState )
        {
            case State.Spawn:
                // Spawn counts time up to SpawnDelayTime. It then restarts the spawn tweens from
                // their beginning and switches to the idle loop.
                m_spawn_delay_time_counter += Time.deltaTime;
                if (m_spawn_delay_time_counter >= SpawnDelayTime)
                {
                    m_spawn_delay_time_counter = 0;

                    foreach ( var tw in UITweenSpawn )
                    {
                        tw.enabled = true;
                        tw.Reset();
                        tw.Play(true);
                    }

                    Idle();
                }
                break;

            case State.Idle:
                break;

            case State.Shoot:
                // The shoot animation does not loop, so the helper returns to idle once it has
                // played through.
                if (!UISpriteAnimBody.isPlaying)
                {
                    Idle();
                }
                break;
        }
    }

    public void Spawn()
    {
        m_cur_state = State.Spawn;
        m_spawn_delay_time_counter = 0;

        // The unit shrinks to almost nothing on the x and y axes while it waits out the spawn
        // delay.
        transform.localScale = new Vector3(0.01f, 0.01f, 1f);
    }

    public void Idle()
    {
        // Prefixes select frames by style, for example "R1_idle_" for style 1. Reset restarts the
        // animation so it does not keep the frame of the previous clip.
        UISpriteAnimBody.namePrefix = "R" + CurStyle + "_idle_";
        UISpriteAnimBody.loop = true;
        UISpriteAnimBody.framesPerSecond = IdleFramePerSec;
        UISpriteAnimBody.Reset();
        UISpriteAnimBody.enabled = true;

        m_cur_state = State.Idle;
    }

    public void Shoot()
    {
        UISpriteAnimBody.namePrefix = "R" + CurStyle + "_shoot_";
        // Looping is turned off so that Update can detect the end through isPlaying.
        UISpriteAnimBody.loop = false;
        UISpriteAnimBody.framesPerSecond = ShootFramePerSec;
        UISpriteAnimBody.Reset();
        UISpriteAnimBody.enabled = true;

        m_cur_state = State.Shoot;
    }

    public void Levelup()
    {
        // Going through the CurLevel setter also updates the fire interval, the widget title and
        // the rank modifiers.
        CurLevel++;
    }

    void RefreshAide()
    {
        // Every modifier depends on the player's rank for this helper and not on CurLevel. Each
        // boost applies only when its bias is positive, and without a record nothing is applied.
        if ( m_aide_info != null )
        {
            if ( m_proto_aide.BoostCritBias > 0 )
            {
                var crit = AideDB.GetCrit(m_proto_aide, m_aide_info.Rank);
                AttachGun.AttribModCrit.SetAdd("Aide", crit);
            }

            if ( m_proto_aide.BoostSlowBias > 0 )
            {
                // slow rate effect handled by bullet
            }

            if ( m_proto_aide.BoostRageScaleBias > 0 )
            {
                var ragescale = AideDB.GetRageScale(m_proto_aide, m_aide_info.Rank);
                // This one changes the vehicle's main gun, not the helper's gun.
                Vehicle.Instance.GunMain.AttribModPowerDamageScale.SetMul("Aide", 1f + ragescale);
            }

            if ( m_proto_aide.BoostEngIncreBias > 0 )
            {
                EngFetchScale = 1f + AideDB.GetEngIncre(m_proto_aide, m_aide_info.Rank);
            }

            if ( m_proto_aide.BoostReactDamageBias > 0 )
            {
                Vehicle.Instance.AMCombatDamageScale.SetAdd("Aide", AideDB.GetReactDamage(m_proto_aide, m_aide_info.Rank));
            }
        }
    }

    /// <summary>
    /// The signature matches a tween callback, and it raises the level the same way Levelup does.
    /// </summary>
    public void OnFinishLevelup(UITweener tw)
    { 
        CurLevel++;
    }

    void OnShoot(Gun gun, int idx_combo, Bullet[] multi_blts)
    {
        foreach (var b in multi_blts )
        {
            // Without a player record the loop stops at the first bullet, so no bullet gets tagged
            // or boosted. The shoot animation still plays.
            if (m_aide_info == null)
            {
                break;
            }

            // Tags each bullet with this helper's slot, for example "aide1" for index 1.
            b.ShooterFlag = "aide" + m_idx_in_vehicle;

            if (m_proto_aide.BoostSlowBias > 0)
            {
                // The slow value becomes a speed rate that is clamped to 0..1. For example, a slow
                // of 0.3 gives a rate of 0.7. Only the first child effect named "AideSlow" is
                // changed.
                var slow_rate = Mathf.Clamp01(1f - AideDB.GetSlow(m_proto_aide, m_aide_info.Rank));
                foreach ( var ems in b.GetComponentsInChildren<EffectMoveSpeed>() )
                {
                    if ( ems.name == "AideSlow")
                    {
                        ems.Rate = slow_rate;
                        break;
                    }
                }
            }

            if ( m_proto_aide.BoostEasyDamageBias > 0)
            {
                var dmg_improve = AideDB.GetEasyDamage(m_proto_aide, m_aide_info.Rank);
                // Every bullet is expected to carry an EffectDamageImprove component when this
                // boost is active.
                b.GetComponent<EffectDamageImprove>().ImproveRate = dmg_improve;
            }
        }

        Shoot();
    }
}
