using UnityEngine;

/// <summary>
/// On start, fills the label with a localized accel or crit bonus read from the vehicle. It then
/// places itself over the vehicle's dial in the GUI layer.
/// </summary>
public class TipStateVehicle : MonoBehaviour {

    public enum TipMode { Crit, Accel };

    public UILabel UILabelMsg;
    public TipMode Mode = TipMode.Accel;

    private void Start()
    {
        if (Mode == TipMode.Accel)
        {
            // The bonus shown is half of Accel truncated, so an Accel of 100 displays 50.
            string bonus = ((int)(Vehicle.Instance.Accel / 100.0f * 50.0f)).ToString();
            UILabelMsg.text = StringHelper.ParseKeyString(Localization.instance.Get("UI_BallAccel"), bonus);
        }
        else if (Mode == TipMode.Crit)
        {
            // Crit is shown as a whole percentage, so 0.25 displays 25.
            string bonus = ((int)(Vehicle.Instance.GunMain.Crit * 100.0f)).ToString();
            UILabelMsg.text = StringHelper.ParseKeyString(Localization.instance.Get("UI_BallCrit"), bonus);
        }

        // The dial's world position is converted into the GUI anchor's local space, and z is
        // dropped so the tip sits flat on the GUI plane.
        Vector3 locpos = GUILayerAnchor.Instance.transform.InverseTransformPoint(Vehicle.Instance.DialHandle.transform.position);
        transform.localPosition = new Vector3(locpos.x, locpos.y, 0.0f);
    }
    

    private void Update()
    {
	
	}
}
