/*
 * Replaces the caster with a randomly chosen creature. A prefab named after one HenshinType value
 * is loaded from Resources under "Creature/", spawned at the caster's position and initialised
 * with Create. The caster's GameObject is then destroyed.
 */
using UnityEngine;

public class EffectHenshinRandom : Effect
{
    public enum HenshinType
    {
        Runner01,
        Dancer02,
    }

    public EffectHenshinRandom()
    {
    }

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        Spawn();
    }

    void Spawn()
    {
        int num = System.Enum.GetValues(typeof(HenshinType)).Length;
        // Integer Random.Range excludes its upper bound, so with two enum values the pick is 0 or
        // 1.
        HenshinType t = (HenshinType)Random.Range(0, num);
        GameObject proto = (GameObject)Resources.Load("Creature/" + t.ToString());

        GameObject obj = Common.CreateObject(proto, CameraHandle.Instance.gameObject);
        obj.transform.localPosition = Caster.transform.localPosition;
        Creature crt = obj.GetComponent<Creature>();
        crt.Create();

        GameObject.DestroyObject(Caster.gameObject);
    }
}
