/*
 * Once at start, scales a direct-damage effect by the fight's difficulty rate, if one is assigned.
 */
using UnityEngine;

public class PowerByFieldLevel : MonoBehaviour {
    public EffectDirectDamage EffectDDamage;

    void Start()
    {
        if (EffectDDamage != null)
        {
            EffectDDamage.EffectBias.AddMul(FightGenerator.Instance.DifficultRate);
        }
    }

    void Update() {
    }
}
