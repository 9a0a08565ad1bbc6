/*
 * Places an instance of PrefabArea on the ghost layer at a hit creature's position and scale, and
 * hands this effect's EffectBias to the area's direct-damage component. Active gates on infection
 * probability, a trigger check at 2.0 and an existing anti entry keyed by this type's name. It
 * then stores such an entry lasting float.MaxValue, so the creature is skipped on later
 * activations.
 */
using UnityEngine;

public class EffectDeathArea : Effect
{
    public GameObject PrefabArea;
    public AudioClip AudioClipAlloc = null;

    void Start()
    {
    }

    void Destroy()
    {
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        Creature crt = target;

        if (!CheckProbability(crt.InfectionEffect))
        {
            return;
        }

        if (!CheckTriggerEffect(2.0f, crt))
        {
            return;
        }

        if (crt.Antis.ContainsKey(GetType().ToString()))
        {
            return;
        }

        GameObject obj_area = (GameObject)Instantiate(PrefabArea);
        obj_area.transform.parent = GhostLayer.Instance.transform;

        obj_area.transform.localPosition = crt.transform.localPosition;
        obj_area.transform.localScale = crt.transform.localScale;

        crt.Antis[GetType().ToString()] = new Creature.Anti(GetType().ToString(), float.MaxValue);

        EffectDirectDamage eda = obj_area.GetComponentInChildren<EffectDirectDamage>();
        // The area's damage uses this effect's bias, so modifiers applied here carry over to it.
        eda.UpdateEfectBias(EffectBias);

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
