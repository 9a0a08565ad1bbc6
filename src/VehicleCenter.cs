using UnityEngine;

public class VehicleCenter : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnClick () {
        // The whole click handling is delegated to the shared vehicle instance.
        Vehicle.Instance.ActCritSkill();
    }
}
