/*
 * Spawns a tinted ghost creature above a struck creature, on the bullet's side, with damage scaled
 * from the victim's attack level and level. Active finds the bullet through the parent transform
 * and then runs three gates: the victim's infection-effect probability, an existing anti entry
 * keyed by this effect's type name, and a trigger check at 1.0. Once a ghost is made, an anti
 * entry lasting float.MaxValue is stored on the victim under that key, so later runs of this
 * effect type on that victim return early at the second gate. OnBulletKillCreature repeats the
 * same steps for a list of creatures, but its damage comes from a level-relative conversion rate
 * instead of DamageScale and EffectBias.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectCrazy : Effect
{
    public GameObject PrefabGhost;
    public AudioClip AudioClipAlloc = null;
    Bullet m_bullet;

    public float DamageScale = 6f;
    public float ConvertRateATK = 0.5f;
    public float ConvertRateEffectByRank = 0.2f;

    void Start()
    {
    }

    void Destroy()
    {
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        // m_bullet is set here and later supplies the ghost's Camp and, in Inactive, the event to
        // detach from; this line needs the effect's parent to carry a Bullet.
        m_bullet = transform.parent.GetComponent<Bullet>();

        Creature crt = target;

        if (!CheckProbability(crt.InfectionEffect))
        {
            return;
        }

        if (crt.Antis.ContainsKey(GetType().ToString()))
        {
            return;
        }

        if (!CheckTriggerEffect(1.0f, crt))
        {
            return;
        }

        GameObject obj_ghost = Common.CreateObject(PrefabGhost, GhostLayer.Instance.gameObject);
        // The ghost starts 20 local units above the victim.
        obj_ghost.transform.localPosition = crt.transform.localPosition + Vector3.up * 20;
        obj_ghost.transform.localScale = Vector3.one;

        Creature crt_ghost = obj_ghost.GetComponent<Creature>();

        Color color = Color.white;
        // LevelAtk 1, 2 and 3 give blue, purple and red; any other value keeps white.
        switch (crt.LevelAtk)
        {
            case 1:
                color = new Color(0f, 0f, 1f);
                break;
            case 2:
                color = new Color(0.5f, 0f, 0.5f);
                break;
            case 3:
                color = new Color(1f, 0f, 0f);
                break;
        }

        crt_ghost.Camp = m_bullet.Camp;
        // Example: LevelAtk 2, DamageScale 6 and Level 3 give 36 before EffectBias is applied.
        float damage = crt.LevelAtk * DamageScale * crt.Level;
        damage = EffectBias.CalcResult(damage);
        crt_ghost.GetComponentInChildren<EffectDirectDamage>().DamageValue = damage;
        // The ghost walks toward the same destination the victim's AI was heading for.
        crt_ghost.GetComponentInChildren<AI_Controller>().Destination = crt.GetComponentInChildren<AI_Controller>().Destination;

        crt_ghost.Create();

        foreach (UISprite sprite in crt_ghost.HandleBody.GetComponentsInChildren<UISprite>())
        {
            sprite.color = color;
        }

        // The anti entry is written only after a ghost exists, so failed gates leave the victim
        // eligible for a later try.
        crt.Antis[GetType().ToString()] = new Creature.Anti(GetType().ToString(), float.MaxValue);

        if (AudioClipAlloc != null)
        {
            AudioManager.Instance.Play(AudioClipAlloc, false, true, 1f);
        }
    }

    public override void Inactive()
    {
        // The handler is only detached once Active has stored a bullet.
        if (m_bullet != null)
        {
            m_bullet.OnPostHitCreature -= OnBulletKillCreature;
        }
        base.Inactive();
    }

    void OnBulletKillCreature(Bullet blt, List<GameObject> crts)
    {
        foreach (GameObject obj_crt in crts)
        {
            Creature crt = obj_crt.GetComponent<Creature>();

            if (!CheckProbability(crt.InfectionEffect))
            {
                continue;
            }

            if (crt.Antis.ContainsKey(GetType().ToString()))
            {
                continue;
            }
            if (!CheckTriggerEffect(1.0f, crt))
            {
                continue;
            }

            GameObject obj_ghost = Common.CreateObject(PrefabGhost, GhostLayer.Instance.gameObject);
            obj_ghost.transform.localPosition = crt.transform.localPosition + Vector3.up * 20;
            obj_ghost.transform.localScale = Vector3.one;

            Creature crt_ghost = obj_ghost.GetComponent<Creature>();

            Color color = Color.white;
            switch (crt.LevelAtk)
            {
                case 1:
                    color = new Color(0f, 0f, 1f);
                    break;
                case 2:
                    color = new Color(0.5f, 0f, 0.5f);
                    break;
                case 3:
                    color = new Color(1f, 0f, 0f);
                    break;
            }

            crt_ghost.Camp = m_bullet.Camp;
            // The rate starts at ConvertRateATK and moves by ConvertRateEffectByRank for each
            // level this effect has over the victim, with a floor of 0.2. Example with defaults:
            // effect Level 1 and victim Level 3 give 0.5 + (-2)(0.2) = 0.1, which is raised to
            // 0.2.
            float rate = Mathf.Max(0.2f, ConvertRateATK + (Level - crt.Level) * ConvertRateEffectByRank);
            // The Lerp factor runs from 1 at effect Level 1 to 3 at Level 5, and Mathf.Lerp clamps
            // it outside that range. Example: LevelAtk 2, victim Level 3, rate 0.2 and effect
            // Level 1 give 2*4*3*0.2*1 = 4.8.
            float damage = crt.LevelAtk * 4 * crt.Level * rate * Mathf.Lerp(1, 3, ((Level) - 1) / (float)(5 - 1));

            crt_ghost.GetComponentInChildren<EffectDirectDamage>().DamageValue = damage;
            crt_ghost.GetComponentInChildren<AI_Controller>().Destination = crt.GetComponentInChildren<AI_Controller>().Destination;

            crt_ghost.Create();

            foreach (UISprite sprite in crt_ghost.HandleBody.GetComponentsInChildren<UISprite>())
            {
                sprite.color = color;
            }

            crt.Antis[GetType().ToString()] = new Creature.Anti(GetType().ToString(), float.MaxValue);

            if (AudioClipAlloc != null)
            {
                AudioManager.Instance.Play(AudioClipAlloc, false, true, 1f);
            }
        }
    }
}
