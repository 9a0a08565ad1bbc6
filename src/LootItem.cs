using UnityEngine;

/// <summary>
/// A loot drop in the fight. LooterMainMode places it where a creature died and calls Create: it
/// jumps out from there, lies until LifeTime runs out, and a tap on it (NGUI OnPress/OnClick on its
/// collider) picks it up. A picked item flies to the vehicle and pays its reward on arrival; the
/// flight runs on real time, so a pickup works while the game is paused. Energy and Blood are
/// handed to FlyEnergyPool at the pickup, and its FlyEnergy carries them to the vehicle.
/// </summary>
public class LootItem : MonoBehaviour
{
    public delegate void DgtCreate(LootItem li);
    public event DgtCreate OnCreate;
    public static event DgtCreate OnStaticCreate;

    public delegate void DgtJumpOver(LootItem li);
    public event DgtJumpOver OnJumpOver;
    public static event DgtJumpOver OnStaticJumpOver;

    public delegate void DgtFly(LootItem li);
    public event DgtFly OnFly;
    public static event DgtFly OnStaticFly;

    public enum State
    {
        Jump,
        Stay,
        Fly,
        Over,
    }

    // Set by LooterMainMode before Create. A non-empty LootParamStr makes the item a Token whose
    // key is LootParamStr and rank LootParam0; for GP and CP a LootParam0 above zero replaces the
    // tier's value in LooterSign.GP_Values / CP_Values.
    public LooterSign.LootType Loot;
    public int LootParam0;
    public string LootParamStr = string.Empty;

    // The jump lands within JumpRangX sideways and JumpRangY up or down of the death spot, and
    // never past BoundX from the field's middle.
    public float JumpRangX = 100f;
    public float JumpRangY = 40f;
    public float JumpHeight = 120f;
    public float JumpTime = 0.6f;
    public float BoundX = 300f;

    // Game seconds from Create until an unpicked item ends; zero or less keeps it until picked.
    public float LifeTime = 8f;
    // Real seconds of the flight to the vehicle.
    public float FlyTime = 0.5f;

    public float EnergyValue = 50f;
    // Share of the vehicle's full HP that Blood restores.
    public float BloodRate = 0.2f;
    public float MoraleValue = 25f;

    // Optional: a LooterTip prefab that shows the amount paid, and a pickup sound.
    public GameObject PrefabTip;
    public AudioClip AudioClipPick;

    public State CurState = State.Stay;

    private float m_life_time_counter;
    private float m_jump_counter;
    private Vector3 m_jump_from;
    private Vector3 m_jump_to;
    private bool m_is_fly;

    public bool IsFly { get { return m_is_fly; } }
    public float LifeTimeCounter { get { return m_life_time_counter; } }

    public void Create()
    {
        if (!string.IsNullOrEmpty(LootParamStr))
        {
            Loot = LooterSign.LootType.Token;
        }

        m_jump_from = transform.localPosition;
        m_jump_to = m_jump_from + new Vector3(Random.Range(-JumpRangX, JumpRangX), Random.Range(-JumpRangY, JumpRangY), 0f);
        if (BoundX > 0f)
        {
            m_jump_to.x = Mathf.Clamp(m_jump_to.x, -BoundX, BoundX);
        }
        m_jump_counter = 0f;
        m_life_time_counter = 0f;
        m_is_fly = false;
        CurState = State.Jump;

        if (OnCreate != null) OnCreate(this);
        if (OnStaticCreate != null) OnStaticCreate(this);
    }

    void Update()
    {
        if (CurState == State.Jump)
        {
            m_life_time_counter += Time.deltaTime;
            m_jump_counter += Time.deltaTime;
            float t = JumpTime > 0f ? Mathf.Clamp01(m_jump_counter / JumpTime) : 1f;
            // A parabola over the straight line from the death spot to the landing spot.
            transform.localPosition = m_jump_from + (m_jump_to - m_jump_from) * t + Vector3.up * (JumpHeight * 4f * t * (1f - t));
            if (t >= 1f)
            {
                CurState = State.Stay;
                if (OnJumpOver != null) OnJumpOver(this);
                if (OnStaticJumpOver != null) OnStaticJumpOver(this);
            }
        }
        else if (CurState == State.Stay)
        {
            m_life_time_counter += Time.deltaTime;
            if (LifeTime > 0f && m_life_time_counter >= LifeTime)
            {
                CurState = State.Over;
                DestroyObject(gameObject);
            }
        }
    }

    // NGUI sends these to the object whose collider was touched.
    void OnPress(bool pressed)
    {
        if (pressed)
        {
            Pick();
        }
    }

    void OnClick()
    {
        Pick();
    }

    /// <summary>
    /// Starts the flight; a second call, or one after the item ended, does nothing.
    /// </summary>
    public void Pick()
    {
        if (m_is_fly || CurState == State.Over)
        {
            return;
        }
        m_is_fly = true;
        CurState = State.Fly;

        Collider cld = GetComponent<Collider>();
        if (cld != null)
        {
            cld.enabled = false;
        }
        if (AudioClipPick != null && AudioManager.Instance != null)
        {
            AudioManager.Instance.Play(AudioClipPick, false, false, 1.0f);
        }

        if (OnFly != null) OnFly(this);
        if (OnStaticFly != null) OnStaticFly(this);

        if (Loot == LooterSign.LootType.Energy || Loot == LooterSign.LootType.Blood)
        {
            PayByFlyEnergy();
            CurState = State.Over;
            DestroyObject(gameObject);
            return;
        }

        TweenPosition tp = gameObject.AddComponent<TweenPosition>();
        tp.from = transform.localPosition;
        tp.to = GetTargetPos();
        tp.duration = FlyTime;
        tp.ignoreTimeScale = true;
        tp.onFinished = OnFlyFinish;
        tp.Reset();
        tp.Play(true);
    }

    void OnFlyFinish(UITweener tw)
    {
        if (CurState != State.Fly)
        {
            return;
        }
        Pay();
        CurState = State.Over;
        DestroyObject(gameObject);
    }

    /// <summary>
    /// The vehicle, or its accel or morale meter for those loots, in the item's parent space.
    /// </summary>
    private Vector3 GetTargetPos()
    {
        Vehicle v = Vehicle.Instance;
        if (v == null)
        {
            return transform.localPosition;
        }

        Transform target = v.transform;
        if (Loot == LooterSign.LootType.Accel && v.UISpriteAccelProgress != null)
        {
            target = v.UISpriteAccelProgress.transform;
        }
        else if ((Loot == LooterSign.LootType.Morale || Loot == LooterSign.LootType.MoraleStatic) && v.UISpriteMoraleProgress != null)
        {
            target = v.UISpriteMoraleProgress.transform;
        }

        Vector3 pos = transform.parent != null ? transform.parent.InverseTransformPoint(target.position) : target.position;
        pos.z = transform.localPosition.z;
        return pos;
    }

    private void PayByFlyEnergy()
    {
        Vehicle v = Vehicle.Instance;
        if (v == null)
        {
            return;
        }

        FlyEnergy.FlyType ft = Loot == LooterSign.LootType.Blood ? FlyEnergy.FlyType.Blood : FlyEnergy.FlyType.Energy;
        float value = Loot == LooterSign.LootType.Blood ? v.Crt.CurHP * BloodRate : EnergyValue;
        if (FlyEnergyPool.Instance != null)
        {
            Vector3 pos = FlyEnergyPool.Instance.transform.InverseTransformPoint(transform.position);
            FlyEnergyPool.Instance.Alloc(pos, ft, value, -1);
        }
        else if (ft == FlyEnergy.FlyType.Blood)
        {
            v.Crt.RemainHP += value;
        }
        else
        {
            v.Energy += value;
        }
        ShowTip((int)value);
    }

    /// <summary>
    /// Pays the reward on arrival: coins, CP, keys and tokens to LooterMainMode's tally, accel and
    /// morale to the vehicle.
    /// </summary>
    private void Pay()
    {
        LooterMainMode looter = LooterMainMode.Instance;
        Vehicle v = Vehicle.Instance;
        int amount = 0;

        switch (Loot)
        {
            case LooterSign.LootType.GP_1:
            case LooterSign.LootType.GP_2:
            case LooterSign.LootType.GP_3:
                amount = LootParam0 > 0 ? LootParam0 : LooterSign.GP_Values[(int)Loot - (int)LooterSign.LootType.GP_1];
                if (looter != null) looter.LootCountGP += amount;
                break;

            case LooterSign.LootType.CP_1:
            case LooterSign.LootType.CP_2:
            case LooterSign.LootType.CP_3:
                amount = LootParam0 > 0 ? LootParam0 : LooterSign.CP_Values[Loot == LooterSign.LootType.CP_1 ? 0 : (Loot == LooterSign.LootType.CP_2 ? 1 : 2)];
                if (looter != null) looter.LootCountCP += amount;
                break;

            case LooterSign.LootType.MagicKey:
                amount = LootParam0 > 0 ? LootParam0 : 1;
                if (looter != null) looter.LootCountKey += amount;
                break;

            case LooterSign.LootType.Token:
                // A token with no key pays nothing.
                if (string.IsNullOrEmpty(LootParamStr)) break;
                amount = 1;
                if (looter != null) looter.AddToken(LootParamStr, LootParam0);
                break;

            case LooterSign.LootType.Accel:
                amount = 1;
                if (v != null) v.AddAccel();
                break;

            case LooterSign.LootType.Morale:
            case LooterSign.LootType.MoraleStatic:
                amount = (int)MoraleValue;
                if (v != null) v.Morale += MoraleValue;
                break;
        }

        ShowTip(amount);
    }

    private void ShowTip(int amount)
    {
        if (PrefabTip == null || amount <= 0 || transform.parent == null)
        {
            return;
        }
        GameObject go = Common.CreateObject(PrefabTip, transform.parent.gameObject, transform.localPosition);
        LooterTip tip = go.GetComponent<LooterTip>();
        if (tip != null)
        {
            tip.Create(Loot, amount);
        }
    }
}
