/*
 * Stands in for an area prefab. Refresh copies the prefab's sprite onto this object so it shows
 * the area's look, and Create spawns the real prefab under the camera handle at this object's
 * spot, with its lifetime set.
 */
using UnityEngine;

public class AreaProxy : MonoBehaviour
{
	public enum AreaType
	{
		None,
		AreaMoveSpeed01,
		AreaMoveSpeed02,
		AreaCastSpeed01,
		AreaCastSpeed02,
        AreaArmor01,
        AreaArmor02,
		AreaHealth01,
        AreaHealth02,
	}

	public GameObject PrefabArea = null;
    public float AreaLife = float.MaxValue;

    public void Create()
    {
        GameObject obj = Common.CreateObject(PrefabArea, CameraHandle.Instance.gameObject);
        // Converts this proxy's world position into the camera handle's local space, so the
        // spawned area lands where the proxy sits.
        obj.transform.localPosition = CameraHandle.Instance.transform.InverseTransformPoint(transform.position);
        obj.GetComponentInChildren<Area>().LifeTime = AreaLife;
    }

	// Update is called once per frame
	void Update ()
	{
	}

    public void Refresh(GameObject prefab)
    {
        PrefabArea = prefab;
        // The prefab is instantiated only to read its sprite data and is destroyed at the end of
        // the method. The sprite name and scale come from the first UISprite found on the instance
        // or its children, which can be the root itself.
        GameObject  load    = (GameObject)GameObject.Instantiate(PrefabArea);
        Area        area    = load.GetComponent<Area>();
        UISprite    sp      = GetComponent<UISprite>();
        if (sp == null) sp = gameObject.AddComponent<UISprite>();
        sp.atlas = area.Body.atlas;
        sp.spriteName = load.GetComponentInChildren<UISprite>().spriteName;
        sp.transform.localScale = load.GetComponentInChildren<UISprite>().transform.localScale;
        GameObject.DestroyImmediate(load);
    }
}
