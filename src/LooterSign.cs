/*
 * Marks a creature with one drop rule: the loot kind, how many to drop, and whether it drops only
 * before the level's first clear. LooterMainMode reads these when the creature dies.
 */
using UnityEngine;

public class LooterSign : MonoBehaviour {
    /// <summary>
    /// GP_1..GP_3 must keep values 1..3, because LooterMainMode turns them into coin prefab indices
    /// by subtracting 1.
    /// </summary>
    public enum LootType {
        CP_1,
        GP_1,
        GP_2,
        GP_3,

        Energy,
        Accel,
        Blood,

        MagicKey,
        ItemBall,
        EffectBall,

        Morale,
        MoraleStatic,

        CP_2,
        CP_3,

        Token,
    };

    public static int[] GP_Values = { 20, 50, 100 };
    public static int[] CP_Values = { 20, 50, 100 };

    public LootType Loot;
    public float LootProblility;
    public int LootCount;
    public bool OnlyFirstDown;
    public int LootParam;
    public string LootParamStr;

    void Start() {

    }

    void OnDestroy() {

    }

    void Update() {

    }
}
