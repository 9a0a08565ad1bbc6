/*
 * Stands in for a spawn door. Create instantiates the door prefab under the camera handle at this
 * object's world position, copies the override settings onto its SpawnDoor and calls its Create.
 * Refresh builds a UISprite preview on this object from the prefab's body sprite.
 */
using UnityEngine;

public class SpawnDoorProxy : MonoBehaviour {
	public enum SpawnDoorType {
		SpawnDoor01,
		SpawnDoor02,
		SpawnDoor03,
		SpawnDoor04,
		SpawnDoor05,
	}
	public GameObject PrefabSpawnDoor;
	public Puppet.CreatureType[] OverrideCreatures;
	public float OverrideStartWaitTime;
	public float OverrideDuration = 10.0f;
	public float OverrideInitDuration = 5.0f;
	public float OverrideAccel;
	public float OverrideMaxSpeed = 1.0f;
	public void Create() {
		GameObject go = Common.CreateObject(this.PrefabSpawnDoor, CameraHandle.Instance.gameObject);
		// InverseTransformPoint converts this proxy's world position into the camera handle's
		// local space.
		go.transform.localPosition = CameraHandle.Instance.transform.InverseTransformPoint(transform.position);
		SpawnDoor sd = go.GetComponent<SpawnDoor>();
		sd.Duration = OverrideDuration;
		sd.InitDuration = OverrideInitDuration;
		sd.StartWaitTime = OverrideStartWaitTime;
		sd.Accel = OverrideAccel;
		sd.MaxSpeed = OverrideMaxSpeed;
		sd.Creatures = OverrideCreatures;
		sd.Create();
	}
	// Update is called once per frame
	void Update () {
	
	}
	public void Refresh(GameObject prefab) {
		PrefabSpawnDoor = prefab;
		GameObject go = (GameObject)GameObject.Instantiate(PrefabSpawnDoor);
		SpawnDoor sd = go.GetComponent<SpawnDoor>();
		UISprite bar = GetComponent<UISprite>();
		if(null == bar) {
			bar = gameObject.AddComponent<UISprite>();
		}
		bar.atlas = sd.Body.atlas;
		bar.spriteName = sd.Body.spriteName;
		bar.transform.localScale = sd.Body.transform.localScale;
		//Update color
		if(OverrideCreatures.Length == 1) {
			bar.color = SpawnDoor.CreatureColor[(int)OverrideCreatures[0]];
		}
		// The temporary door instance is used only to copy sprite data and is removed immediately.
		GameObject.DestroyImmediate(go);
	}
}
