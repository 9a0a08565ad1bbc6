/*
 * Refresh stores a creature prefab and copies that prefab's body sprite onto this object's
 * UISprite, adding one if absent. Create later spawns the stored prefab under the camera object,
 * at this object's position converted into camera-local space.
 */
using UnityEngine;

public class MotionCrtProxy : MonoBehaviour 
{

	public enum MotionCrtType
	{
		Stoner01,
	}

	public GameObject PrefabCrt;
	public Creature.MoveMode OverrideMoveMode = Creature.MoveMode.BrokenLine;
	public int OverrideBrokenLienWidth = 640;


	public void Create()
	{
		//生成創建魔物
		GameObject new_crt = Common.CreateObject(PrefabCrt, CameraHandle.Instance.gameObject);//生成
		new_crt.transform.localPosition = CameraHandle.Instance.transform.InverseTransformPoint(transform.position);//調座標
		//把創建魔物去竄prefab資料
		Creature crt = new_crt.GetComponent<Creature>();
		// The move mode and broken-line width from this proxy overwrite the prefab's values, and
		// they are assigned before Create runs on the new creature.
		crt.Move = OverrideMoveMode;
		crt.BrokenLienWidth = OverrideBrokenLienWidth;
		crt.Create();
	}

	// Update is called once per frame
	void Update () 
	{
	
	}



	public void Refresh(GameObject prefab)
	{
		PrefabCrt = prefab;
		// A temporary instance is made only to read its body atlas and sprite name, and it is
		// destroyed immediately at the end.
		GameObject temp_crt = (GameObject)Instantiate(PrefabCrt);
		Creature crt = temp_crt.GetComponent<Creature>();
		UISprite my = GetComponent<UISprite>();
		if (my == null)
		{
			my = (UISprite)gameObject.AddComponent(typeof(UISprite));
		}	

		UIAtlas body_atlas;
		string body_sprite;
		if (crt.GetBodyInfo (out body_atlas, out body_sprite)) 
		{
			my.atlas = body_atlas;
			my.spriteName = body_sprite;	
			my.MakePixelPerfect();
		}
		DestroyImmediate(temp_crt);
	}
}
