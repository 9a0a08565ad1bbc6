using UnityEngine;

/// <summary>
/// On activation, the main one of a linked pair spawns a combiner creature halfway between the two
/// creatures and unlinks the partner. Then the caster always dies, whether or not it is the main
/// one.
/// </summary>
public class EffectCombin : Effect {

    public GameObject PrefabCombiner;
    public int CombinerBias;
    public Creature OtherCreature;
    public bool IsMain;

    public override void Active(Creature caster, Creature target)
    {
        base.Active(caster, target);

        if (IsMain && OtherCreature != null)
        {
            GameObject combiner = Common.CreateObject(PrefabCombiner, CameraHandle.Instance.gameObject);
            // The midpoint uses local positions, so both creatures are assumed to share a parent
            // with the new combiner.
            combiner.transform.localPosition = (OtherCreature.transform.localPosition + caster.transform.localPosition) * 0.5f;
            combiner.GetComponent<Creature>().Create();

            // Clearing the partner's link means the partner's own activation cannot spawn a second
            // combiner.
            OtherCreature.gameObject.GetComponentInChildren<EffectCombin>().OtherCreature = null;
        }

        caster.EXP = 0.0f;//fix the bug of DataRecall       
        caster.Dead();
    }    
}
