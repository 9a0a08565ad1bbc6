/*
 * Scrolls a vertical fight by a growing offset that moves the camera, vehicle, spawn point and
 * background together. Two copies of the scene handle leapfrog so the backdrop repeats. Create
 * must run after Scene.Create, since it copies Scene.Instance.Handle, and it hooks the vehicle's
 * events. A crit skill starts a rush of extra speed and a zero damage multiplier until RushTime
 * runs out. Scrolling stops once the vehicle dies or the offset reaches the level's ModeParam0.
 */
using UnityEngine;

public class ScrollController : MonoBehaviour {
    public static ScrollController Instance;
    private float m_offset = 0;
    public float Offset {
        get { return m_offset;}
    }

    public float OffsetSpeed = 40;

    public float OffsetAccel;
    private float m_cur_offset_speed;
    public float CurOffsetSpeed {
        get { return m_cur_offset_speed; }
        set { m_cur_offset_speed = value; }
    }

    private Vector3 m_init_vehicle_pos;
    private Vector3 m_init_spawn_point_pos;
    /// <summary>
    /// Two copies of the scene handle, one screen height apart, repositioned each frame from the
    /// current offset.
    /// </summary>
    private GameObject[] m_fliper = new GameObject[2];

    public GameObject PrefabFxRush;
    public float RushTime = 1;
    private GameObject m_fx_rush;
    private float m_crit_counter;
    /// <summary>
    /// Handle of the damage modifier added during a rush; empty when no rush modifier is active.
    /// </summary>
    private string m_handle_reduce_damage = string.Empty;

    void Awake() {
        Instance = this;
    }

    public void Create() {        
        
        m_fliper[0] = Common.CreateObject(Scene.Instance.Handle, gameObject);
        m_fliper[0].transform.localScale = new Vector3(1, 1, 1);
        m_fliper[0].transform.localPosition = new Vector3(0, Common.Instance.ScreenMaxSize.y * 2, 0);
        m_fliper[1] = Common.CreateObject(Scene.Instance.Handle, gameObject);
        m_fliper[1].transform.localScale = new Vector3(1, 1, 1);
        m_fliper[1].transform.localPosition = new Vector3(0, Common.Instance.ScreenMaxSize.y, 0);
        

        // Starting positions from which the vehicle and spawn point are offset while scrolling.
        m_init_vehicle_pos = TranslateTarget.Instance.transform.localPosition;
        m_init_spawn_point_pos = SpawnPoint.Instance.transform.localPosition;

        Vehicle.Instance.Crt.OnDead += OnVehicleDead;
        Vehicle.Instance.OnActCritSkill += OnVehicleCritSkill;
        Vehicle.Instance.OnVehicleTriggerEnter += OnVehicleTriggerEnter;

        Vehicle.Instance.transform.localPosition = TranslateTarget.Instance.transform.localPosition;
        Vehicle.Instance.Expand();
        Vehicle.Instance.Dynamic = true;
		Vehicle.Instance.GunMain.OnTargetSelected += OnMainGunTargetSelected;
        Vehicle.Instance.GunMain.OnShoot += OnMainGunShoot;
        Vehicle.Instance.Accel = 400;

        m_cur_offset_speed = OffsetSpeed;
    }

    void OnDestroy() {
        if (Vehicle.Instance != null)
        {
            Vehicle.Instance.Crt.OnDead -= OnVehicleDead;
            Vehicle.Instance.OnVehicleTriggerEnter -= OnVehicleTriggerEnter;
            Vehicle.Instance.GunMain.OnTargetSelected -= OnMainGunTargetSelected;
        }

        Instance = null;
    }

    void Update() {
        // While a rush lasts the counter counts down. After it ends, every frame destroys the
        // effect, removes the rush modifier once and sets MotionBias back to the scroll speed.
        if (m_crit_counter > 0)
        {
            m_crit_counter -= Time.deltaTime;
        }
        else
        {
            if (m_fx_rush != null)
            {
                DestroyObject(m_fx_rush);
            }

            if (m_handle_reduce_damage != string.Empty)
            {
                Vehicle.Instance.Crt.AttribModifierReduceDamageBias.Remove(m_handle_reduce_damage);
                m_handle_reduce_damage = string.Empty;
            }

            Vehicle.Instance.Crt.MotionBias = m_cur_offset_speed;
        }


        // Speed grows by OffsetAccel per second and the offset by the speed, with 1000 more per
        // second during a rush. The camera moves down by the offset while the vehicle, spawn point
        // and background move up by it.
        if (Vehicle.Instance != null && Vehicle.Instance.Crt.CurState != Creature.State.Dead && PlayerInfo.Instance.CurLevel.ModeParam0 > Offset)
        {
            m_cur_offset_speed += Time.deltaTime * OffsetAccel;
            m_offset += Time.deltaTime * m_cur_offset_speed;
            if (m_crit_counter > 0)
            {
                m_offset += 1000 * Time.deltaTime;
            }
            CameraAnchor.Instance.transform.localPosition = new Vector3(0, -m_offset, 0);
            Vehicle.Instance.transform.localPosition = new Vector3(0, m_init_vehicle_pos.y + m_offset, 0);
            SpawnPoint.Instance.transform.localPosition = new Vector3(0, m_init_spawn_point_pos.y + m_offset, 0);
            FightBG.Instance.transform.localPosition = new Vector3(0, m_offset, 0);
        } else {
            if (Vehicle.Instance.Dynamic)
            {
                Vehicle.Instance.Dynamic = false;
            }
        }

        {
            // cnt counts whole screen heights scrolled. E.g. height 1000 and offset 2500 give cnt
            // 2, so copy 0 sits at 2000 and copy 1 at 3000, and the two swap roles every screen.
            int cnt = (int)(m_offset / Common.Instance.ScreenMaxSize.y);
            m_fliper[cnt % 2].transform.localPosition = new Vector3(0, cnt * Common.Instance.ScreenMaxSize.y, 0);
            m_fliper[(cnt + 1) % 2].transform.localPosition = new Vector3(0, (cnt + 1) * Common.Instance.ScreenMaxSize.y, 0);
        }
    }


    private void OnVehicleCritSkill(Vehicle vehicle)
    {
        m_crit_counter = RushTime;
        m_fx_rush = Common.CreateObject(PrefabFxRush, Vehicle.Instance.gameObject);
        // AddMul(0) adds a zero multiplier and returns a handle, which Update uses to remove it
        // when the rush ends.
        m_handle_reduce_damage = Vehicle.Instance.Crt.AttribModifierReduceDamageBias.AddMul(0);
        Vehicle.Instance.Crt.MotionBias = m_cur_offset_speed + 1000;
    }
    
    private void OnVehicleDead(Creature crt) {
        
    }

    /// <summary>
    /// Touching a monster costs the vehicle the monster's level times 250 times the difficulty rate
    /// (level 2 at rate 1.5 is 750) and kills the monster. Otherwise a LootBomb deals its own
    /// damage and explodes.
    /// </summary>
    private void OnVehicleTriggerEnter(Collider cld)
    {        
        Creature crt = cld.gameObject.GetComponent<Creature>();
        if (crt != null && crt.tag == "Monster")
        {
            Vehicle.Instance.Crt.TakeDamage(crt, null, crt.Level * 250 * FightGenerator.Instance.DifficultRate);
            crt.Dead();
        }
        else
        {
            LootBomb lb = cld.gameObject.GetComponent<LootBomb>();
            if (lb != null)
            {
                Vehicle.Instance.Crt.TakeDamage(crt, null, lb.DamageValue);
                lb.Explode();
            }
        }
    }
    
	/// <summary>
	/// Aides follow the main gun's target; with no target they aim at a point far along the up
	/// axis.
	/// </summary>
	void OnMainGunTargetSelected(Gun.SightMode mode, Creature crt)
	{
		foreach (var a in Vehicle.Instance.Aides)
		{
            if (crt != null)
            {
                a.AttachGun.SetTargetCreature(crt);
            }
            else
            {
                a.AttachGun.SetTargetPostion(Vector3.up * 99999);
            }
		}
	}
    
    void OnMainGunShoot(Gun gun, int idx_combo, Bullet[] multi_blts)
    {
    }
}
