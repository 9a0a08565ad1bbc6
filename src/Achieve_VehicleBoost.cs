/*
 * Tracks an achievement that completes once each of a vehicle's first three boost ranks reaches
 * LevelBoost. Active subscribes to PlayerInfo.OnVehicleBoost and checks at once, so ranks earned
 * before activation also count; Inactive unsubscribes before the base teardown.
 */
using UnityEngine;

public class Achieve_VehicleBoost : AchieveBase
{
    public string VehicleKey;

    public int LevelBoost = 1;

    public override void Active()
    {
        base.Active();

        PlayerInfo.OnVehicleBoost += OnVehicleBoost;

        Check();

        return ;
    }

    public override void Inactive()
    {
        PlayerInfo.OnVehicleBoost -= OnVehicleBoost;

        base.Inactive();

        return ;
    }
    
    void Update()
    {

    }

    void Check()
    {
        // A vehicle the player doesn't have yet can't meet the goal, so nothing changes.
        if (PlayerInfo.Instance.VehicleInfos.ContainsKey(VehicleKey) == false)
        {
            return ;
        }

        // Starting at 5 caps the minimum at 5, and the loop reads indices 0 to 2, so BoostRanks
        // needs at least three entries.
        int min_rank = 5;
        for (int i = 0; i < 3; ++i)
        {
            int rank = PlayerInfo.Instance.VehicleInfos[VehicleKey].BoostRanks[i];
            min_rank = Mathf.Min(rank, min_rank);
        }

        // It finishes once the minimum reaches LevelBoost; ranks of 3, 2, 2 with LevelBoost 2 finish,
        // as do 3, 3, 3.
        if (min_rank >= LevelBoost && FinishStage != 3)
        {
            FinishStage = 3;
        }

        return ;
    }

    void OnVehicleBoost(string key, int idx, int prev, int curt)
    {
        // The idx, prev and curt arguments are ignored because Check rereads all three ranks.
        if (key != VehicleKey)
        {
            return ;
        }

        Check();

        return ;
    }
}
