/*
 * Completes the achievement when PlayerInfo.OnVehicleActive reports the named vehicle. Active does
 * not check the current state, so only unlocks that happen while the achievement is active count.
 */
using UnityEngine;

public class Achieve_VehicleUnlock : AchieveBase
{
    public string VehicleKey;

    public override void Active()
    {
        base.Active();

        PlayerInfo.OnVehicleActive += OnVehicleActive;

        return ;
    }

    public override void Inactive()
    {
        PlayerInfo.OnVehicleActive -= OnVehicleActive;

        base.Inactive();

        return ;
    }
    
    void Update()
    {

    }

    void OnVehicleActive(string key)
    {
        if (key != VehicleKey)
        {
            return ;
        }

        FinishStage = 3;

        return ;
    }
}
