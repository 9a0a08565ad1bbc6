/*
 * Completes the achievement when the named vehicle's final act becomes active, either already on
 * activation or later through PlayerInfo.OnVehicleFinalAct.
 */
using UnityEngine;

public class Achieve_VehicleBoostFinal : AchieveBase
{
    public string VehicleKey;

    public override void Active()
    {
        base.Active();

        PlayerInfo.OnVehicleFinalAct += OnVehicleFinalAct;

        // The event only reports later activations, so a final act that is already active is
        // checked here.
        if (FinishStage != 3 && PlayerInfo.Instance.VehicleInfos.ContainsKey(VehicleKey) == true
            && PlayerInfo.Instance.VehicleInfos[VehicleKey].IsFinalActive == true)
        {
            FinishStage = 3;
        }

        return ;
    }

    public override void Inactive()
    {
        PlayerInfo.OnVehicleFinalAct -= OnVehicleFinalAct;

        base.Inactive();

        return ;
    }
    
    void Update()
    {

    }

    void OnVehicleFinalAct(string key)
    {
        if (key != VehicleKey)
        {
            return ;
        }

        // Sets FinishStage to 3 without first checking whether it is already 3.
        FinishStage = 3;

        return ;
    }
}
