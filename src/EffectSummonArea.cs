/*
 * Picks one of PrefabAreas at random and places it on the caster, or on the camera handle when
 * IsRoundCaster is false. Every AreaProxy inside it then spawns its area, and the picked object is
 * destroyed. PrefabAreas must not be empty.
 */
using UnityEngine;

public class EffectSummonArea : Effect
{
	public GameObject[] PrefabAreas = null;
	public bool IsRoundCaster = true;

	// Use this for initialization
	void Start ()
	{
	}

	public override void Active(Creature caster, Creature target)
	{
		base.Active(caster, target);

		GameObject obj = null;
		if (IsRoundCaster)
		{
			obj = Common.CreateObject(PrefabAreas[Random.Range(0,PrefabAreas.Length)],caster.gameObject);
		}
		else
		{
			obj = Common.CreateObject(PrefabAreas[Random.Range(0,PrefabAreas.Length)],CameraHandle.Instance.gameObject);
		}

		foreach (AreaProxy ap in obj.GetComponentsInChildren<AreaProxy>())
		{
			ap.Create();
		}

		Object.DestroyObject(obj);
	}
}
