/*
 * Blows up a hit creature: creatures within a radius scaled by the victim's ScaleBiasFX take
 * damage that falls off with distance, FX appears at the victim's spot, and the victim dies with
 * no corpse stay time. The gates are infection probability and a trigger check at 6.0. Damage is
 * DamageValue passed through EffectBias and then the caster's AP modifier.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectExplodCorpse : Effect
{
    public float DamageValue = 0.5f;
    public float DamageRadius = 0.5f;
    public AudioClip AudioClipAlloc = null;
    Bullet m_bullet;

    void Start()
    {

    }

    void Destroy()
    {
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);
        m_bullet = transform.parent.GetComponent<Bullet>();
        Creature crt = target;

        if (!CheckProbability(crt.InfectionEffect))
        {
            return;
        }

        if (!CheckTriggerEffect(6.0f, crt))
        {
            return;
        }

        float radius = DamageRadius * crt.ScaleBiasFX;

        // The mask has every bit set except the bullet's camp bit, and the victim itself is
        // skipped in the loop below.
        List<GameObject> objs = Field.Instance.OverlapCreature(~(1 << m_bullet.Camp), crt.transform.localPosition, radius);

        float damage_value = EffectBias.CalcResult(DamageValue);

        if (Caster != null)
        {
            damage_value = Caster.AttribModifierAP.CalcResult(damage_value);
        }

        foreach (GameObject obj in objs)
        {
            Creature crt_tmp = obj.GetComponent<Creature>();

            float distance = Vector3.Distance(crt_tmp.transform.localPosition, crt.transform.localPosition);
            // Falloff is 1 - (d/r)^2, clamped to 0..1: a creature at half the radius takes 75%,
            // and one at the edge takes none.
            float bias = (1f - Mathf.Clamp01(Mathf.Pow(distance / radius, 2f)));

            if (crt_tmp != crt)
            {
                crt_tmp.TakeDamage(Caster, this, damage_value * bias);
            }
        }

        if (FX_Target != null)
        {
            GameObject obj_fx_tmp = (GameObject)GameObject.Instantiate(FX_Target);
            obj_fx_tmp.transform.parent = CameraHandle.Instance.transform;
            obj_fx_tmp.transform.localPosition = crt.transform.localPosition;

            obj_fx_tmp.transform.localScale = new Vector3(crt.ScaleBiasFX, crt.ScaleBiasFX, 1.0f);
        }

        // EffectExplodDead returns early when DeadStayTime is 0, so a creature that has both
        // effects does not also get that blast.
        crt.DeadStayTime = 0f;

        crt.Dead();

        if (AudioClipAlloc != null)
        {
            AudioManager.Instance.Play(AudioClipAlloc, false, true, 1f);
        }
    }

    public override void Inactive()
    {
        base.Inactive();
    }
}
