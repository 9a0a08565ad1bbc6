/*
 * Stands in for a blocker prefab. Refresh copies the prefab's sprite onto this object for display,
 * and Create spawns the real blocker under the camera handle at this object's spot, then runs the
 * blocker's own Create.
 */
using UnityEngine;

public class BlockerProxy : MonoBehaviour
{
	public enum BlockerType
	{
        None,
        BlockerDoor01,
        BlockerDoor02,
        Blocker_Chengqiang_A_01,
        Blocker_Chengqiang_A_02,
        Blocker_Chengqiang_A_03,
	}

    public GameObject PrefabBlocker = null;

    public void Create()
    {
        GameObject obj = Common.CreateObject(PrefabBlocker,CameraHandle.Instance.gameObject);
        // Turns this proxy's world position into the camera handle's local space, so the blocker
        // appears where the proxy sits.
        obj.transform.localPosition = CameraHandle.Instance.transform.InverseTransformPoint(transform.position);
        obj.GetComponent<Blocker>().Create();
    }
	// Update is called once per frame
	void Update ()
	{
	}

    public void Refresh(GameObject prefab)
    {
        PrefabBlocker = prefab;
        // A temporary instance is made only to read its sprite and is removed with
        // DestroyImmediate at the end.
        GameObject      load            = (GameObject)GameObject.Instantiate(PrefabBlocker);
        Blocker         blocker         = load.GetComponent<Blocker>();
        UISprite        sp              = GetComponent<UISprite>();
        if (sp == null) sp = gameObject.AddComponent<UISprite>();
        UISprite source_sp = load.GetComponentInChildren<UISprite>();
        sp.atlas = blocker.Body.atlas;
        sp.spriteName = source_sp.spriteName;
        // The scale folds in the sprite's parent scale component by component. For example, a
        // sprite scale of (2,2,1) under a parent scaled (0.5,0.5,1) gives (1,1,1).
        sp.transform.localScale = new Vector3(source_sp.transform.localScale.x * source_sp.transform.parent.localScale.x,
                                              source_sp.transform.localScale.y * source_sp.transform.parent.localScale.y,
                                              source_sp.transform.localScale.z * source_sp.transform.parent.localScale.z);
        GameObject.DestroyImmediate(load);
    }
}
