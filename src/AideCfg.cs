/*
 * Holds aide tuning numbers on a scene component reached through the static Inst, which Awake sets
 * and OnDestroy clears. Two helpers turn rank, star and reset counts into spend values.
 */
using UnityEngine;

public class AideCfg : MonoBehaviour
{
    public static AideCfg Inst;

	public void Awake()
	{
        Inst = this;
	}

    void OnDestroy()
    {
        Inst = null;
    }

    public int[] AideBoostSpend;

    public int AideDayFreeCount = 3;

    public int AideClueGainSole = 10;
    public int AideFetchGainSole = 100;

    public int AideResetDayCount = 5;
    public int[] AideResetSpend = new int[] { 0, 20, 50, 100 };
    public int[] AideUnlockSpend = new int[] { 0, 10, 20, 40 };

    public int AideGainSpendBase = 6000;
    public int AideGainSpendBias = 2000;

    public int ActivitySoleDoubleTime = 600;

    /// <summary>
    /// Returns the rank's base spend times star plus one, so a base of 50 at star 2 gives 150. rank
    /// must index AideBoostSpend.
    /// </summary>
    public int GetAideBoostSpend(int rank, int star)
    {
        return AideBoostSpend[rank] * (star + 1);
    }

    /// <summary>
    /// Counts past the end of the table reuse its last entry. With the defaults, reset 2 costs 50
    /// and reset 7 costs 100.
    /// </summary>
    public int GetResetSpend(int reset)
    {
        return AideResetSpend[Mathf.Min(reset, AideResetSpend.Length - 1)];
    }
}
