/*
 * Shows a vehicle icon loaded from Resources at "Vehicle/<key>/Icon_<key>", then leaves after
 * about four seconds. The counter is reset to float.MinValue so Leave runs only once.
 */
using UnityEngine;

public class UI_UnlockVehicle : DialogBase {

	public UITexture UITextureVehicle;
	
	float m_counter;
	
	public void Create (string k) {
		UITextureVehicle.mainTexture = Resources.Load("Vehicle/" + k.ToString () + "/Icon_" + k.ToString()) as Texture ;
		
		Enter (0f);
	}
	
	public override void Update () {
		base.Update ();
		
		m_counter += Time.deltaTime;
		if (m_counter > 4f) {
			m_counter = float.MinValue;
			Leave();
		}
	}
}
