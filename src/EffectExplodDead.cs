/*
 * When the owning creature dies, deals a flat AP-scaled blast to creatures of other camps within
 * DamageRadius, then shows the target FX on the dead creature. Start subscribes to the owner's
 * OnDead.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectExplodDead : Effect
{
    public float DamageValue = 0.5f;
    public float DamageRadius = 50f;

    private Creature m_owner;

    void Start()
    {
        m_owner = transform.GetComponent<Creature>();
        m_owner.OnDead += OnOwnerDead;
    }

    void Destroy()
    {
        m_owner.OnDead -= OnOwnerDead;
    }

    void OnOwnerDead(Creature obj_crt)
    {
        // Deaths with DeadStayTime 0, as EffectExplodCorpse sets it, produce no blast.
        if (m_owner.DeadStayTime == 0f)
        {
            return;
        }

        Creature crt = obj_crt.GetComponent<Creature>();

        List<GameObject> objs = Field.Instance.OverlapCreature(~(1 << crt.Camp), obj_crt.transform.localPosition, DamageRadius);

        float damage_value = EffectBias.CalcResult(DamageValue);

        if (m_owner != null)
        {
            damage_value = m_owner.AttribModifierAP.CalcResult(damage_value);
        }

        foreach (GameObject obj in objs)
        {
            Creature crt_tmp = obj.GetComponent<Creature>();

            if (crt_tmp != crt)
            {
                // Unlike EffectExplodCorpse there is no distance falloff; each creature in range
                // takes the full amount.
                crt_tmp.TakeDamage(m_owner, this, damage_value);
            }
        }

        EnableTargetFX(crt);
    }
}
