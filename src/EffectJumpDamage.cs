/*
 * Deals chain damage. Activation hits the target once; after DamageInterval the effect looks for
 * the nearest creature of the target's camp within Radius, draws a line FX toward it, activates a
 * copy of itself there and destroys its own GameObject. CurJumpCount is passed along the chain so
 * that it stops after JumpCount hits.
 */
using UnityEngine;

public class EffectJumpDamage : Effect
{
    public GameObject FX_JumpLine;

    public float DamageInterval = 1;
    public float DamageValue = 10;

    public float Radius = 40;

    public int JumpCount = 3;

    /// <summary>
    /// Gives this instance's position in the chain, starting at 1. With JumpCount 3 the hops run 1,
    /// 2, 3, and the third instance spawns no successor.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    public int CurJumpCount = 1;

    private float m_damage_interval_counter = 0;

    void Start()
    {
    }

    public override void EffectUpdate()
    {
        m_damage_interval_counter += Time.deltaTime;

        if (m_damage_interval_counter >= DamageInterval)
        {
            m_damage_interval_counter = 0;
            if (Target != null)
            {
                GameObject new_target_obj = Field.Instance.FindNearCreatureUp(1 << Target.Camp, Target.gameObject, Radius);
                // The destroy below runs whether or not a successor was spawned, so each instance
                // deals its damage only once.
                if (CurJumpCount < JumpCount && new_target_obj != null)
                {
                    if (FX_JumpLine != null)
                    {
                        Vector3 jump_normal = new_target_obj.transform.localPosition - Target.transform.localPosition;
                        GameObject jump_line = MonoBehaviour.Instantiate(FX_JumpLine) as GameObject;
                        jump_line.transform.parent = CameraHandle.Instance.transform;
                        jump_line.transform.localPosition = Target.transform.localPosition;
                        // The y scale is the distance divided by the child sprite's own y scale,
                        // which stretches the line so it reaches the new target.
                        jump_line.transform.localScale = new Vector3(1, jump_normal.magnitude / jump_line.GetComponentInChildren<UISprite>().transform.localScale.y, 1);
                        // Vector3.Angle is unsigned, so the sign comes from x. A positive z
                        // rotation turns the line left, so targets on the right need a negative
                        // angle.
                        float angle = Vector3.Angle(jump_normal.normalized, Vector3.up);
                        if (jump_normal.x > 0)
                        {
                            angle = -angle;//右边
                        }
                        jump_line.transform.localEulerAngles = new Vector3(0, 0, angle);
                    }
                    var new_e = ActiveGeneral(this, Caster, new_target_obj.GetComponent<Creature>()) as EffectJumpDamage;
                    if (new_e != null)
                    {
                        // This is set after ActiveGeneral because Active resets CurJumpCount to 1.
                        // In the reverse order every hop would count as the first.
                        new_e.CurJumpCount = CurJumpCount + 1;
                    }
                }
                GameObject.DestroyObject(gameObject);
            }
        }
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        CurJumpCount = 1;
        m_damage_interval_counter = 0;

        if (Target != null)
        {
            float damage = EffectBias.CalcResult(DamageValue);
            if (caster != null)
            {
                damage = caster.AttribModifierAP.CalcResult(damage);
            }
            // Damage is scaled by AP when a caster exists and is multiplied by OverlyingCount.
            Target.TakeDamage(caster, this, damage * OverlyingCount);
            EnableTargetFX(Target);
        }
    }
}
