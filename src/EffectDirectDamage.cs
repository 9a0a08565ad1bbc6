/*
 * Applies one hit of damage to a target, rolling dodge, parry and critical in that order and
 * scaling the biased DamageValue by the outcome. The amount is then multiplied by the caster's
 * CurAP, and by TagMulBias for targets tagged TagMulName, before going through the target's
 * TakeDamage. The value TakeDamage returns is passed to OnTakeDamage listeners. CanCast refuses
 * null, dead or god-mode targets.
 */
using UnityEngine;

public class EffectDirectDamage : Effect
{
    /// <summary>
    /// Subscribers get the effect, the target and the value returned by TakeDamage, not the amount
    /// before mitigation.
    /// </summary>
    public delegate void DgtTakeDamage(Effect e, Creature crt, float damage_value);

    public DgtTakeDamage OnTakeDamage;

    public GameObject PrefabFxDodge;
    public GameObject PrefabFxParry;
    public GameObject PrefabFxCritHit;

    public float Crit = 0f;
    public float ExtCritForBreakLine = 0f;
    /// <summary>
    /// Parry and Dodge multiply the target's own chances: 1 leaves them unchanged and 0 turns that
    /// outcome off.
    /// </summary>
    public float Parry = 1f;
    public float Dodge = 1f;

    /// <summary>
    /// Damage multiplier for a critical hit; it is static, so every instance shares it.
    /// </summary>
    static public float CritScaleBias = 4f;
    /// <summary>
    /// Applied to Crit before the critical roll.
    /// </summary>
    private AttribModifier m_crit_bias = new AttribModifier(1f);

    public float DamageValue = 100f;

    public string TagMulName = "Monster";
    public float TagMulBias = 1f;

    public AttribModifier CritBias
    {
        get
        {
            return m_crit_bias;
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public override bool CanCast(Creature crt_caster, Creature crt_target)
    {
        if (!base.CanCast(crt_caster, crt_target))
        {
            return false;
        }

        if (crt_target == null ||
            crt_target.CurState == Creature.State.Dead ||
            crt_target.IsGod == true)
        {
            return false;
        }

        return true;
    }

    public override void Active(Creature caster, Creature target)
    {
        if (target == null)
        {
            return;
        }

        base.Active(caster, target);

        float extCrit = 0f;
        // Creatures moving in BrokenLine mode get ExtCritForBreakLine added to the crit chance.
        if (target.Move == Creature.MoveMode.BrokenLine)
        {
            extCrit = ExtCritForBreakLine;
        }

        EnableTargetFX(Target);

        float scale = 1.0f;

        // Each roll draws a fresh random number, and a later roll only runs when the earlier ones
        // fail. Example: CurDodge 0.1, CurParry 0.2 and a crit chance of 0.3 give a 10% dodge, 18%
        // parry, 21.6% crit and 50.4% normal hit.
        if (UnityEngine.Random.Range(0f, 1f) < target.CurDodge * Dodge)
        {
            EffectResult = Effect.Result.Dodge;

            if (PrefabFxDodge != null)
            {
                GameObject obj = Common.CreateObject(PrefabFxDodge, CameraHandle.Instance.gameObject);
                obj.transform.localPosition = Field.AdjustDepth(target.transform.localPosition) + Vector3.back;
                obj.transform.localScale = new Vector3(target.ScaleBiasFX, target.ScaleBiasFX, 1.0f);
            }

            // A dodge zeroes the damage, but TakeDamage is still called, with 0.
            scale = 0f;
        }
        else if (UnityEngine.Random.Range(0f, 1f) < target.CurParry * Parry)
        {
            EffectResult = Effect.Result.Parry;

            if (PrefabFxParry != null)
            {
                GameObject obj = Common.CreateObject(PrefabFxParry, CameraHandle.Instance.gameObject);
                obj.transform.localPosition = Field.AdjustDepth(target.transform.localPosition) + Vector3.back;
                obj.transform.localScale = new Vector3(target.ScaleBiasFX, target.ScaleBiasFX, 1.0f);
            }

            // A parry halves the damage.
            scale = 0.5f;
        }
        else if (UnityEngine.Random.Range(0f, 1f) < CritBias.CalcResult(Crit) + extCrit)
        {
            EffectResult = Effect.Result.CritHit;

            if (PrefabFxCritHit != null)
            {
                GameObject obj = Common.CreateObject(PrefabFxCritHit, CameraHandle.Instance.gameObject);
                obj.transform.localPosition = Field.AdjustDepth(target.transform.localPosition) + Vector3.back;
                obj.transform.localScale = new Vector3(target.ScaleBiasFX, target.ScaleBiasFX, 1.0f);
            }

            scale = CritScaleBias;

            if (target.AudioClipCrit != null)
            {
                AudioManager.Instance.Play(target.AudioClipCrit, false, false, 1.0f);
            }
        }
        else
        {
            EffectResult = Effect.Result.Hit;
            scale = 1.0f;
        }

        float damage = EffectBias.CalcResult(DamageValue);

        damage *= scale;

        // Without a caster, the CurAP factor is skipped.
        if (Caster != null)
        {
            damage *= Caster.CurAP;
        }

        if (target.tag == TagMulName)
        {
            damage *= TagMulBias;
        }

        // Example: if EffectBias turns DamageValue 100 into 100, a parry and CurAP 1.5 give
        // 100*0.5*1.5 = 75 before the tag multiplier.
        float ret = target.TakeDamage(caster, this, damage);

        if (OnTakeDamage != null)
        {
            OnTakeDamage(this, target, ret);
        }
    }
}
