/*
 * Summons creatures from a randomly picked spawn-batch prefab, attached to the caster or to the
 * camera handle. Each creature the batch reports through OnCreatureSpawn is marked as summoned by
 * Caster. CanCast adds a range limit between caster and target.
 */
using UnityEngine;

public class EffectSummoning : Effect
{
	public GameObject[] PrefabSpawnBatch = null;
	public bool IsRoundCaster = true;
	public float TargetDistance = 99999;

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
			// Random.Range with integers excludes the upper bound, so any index of
			// PrefabSpawnBatch can be chosen.
			obj = Common.CreateObject(PrefabSpawnBatch[Random.Range(0,PrefabSpawnBatch.Length)],caster.gameObject);
		}
		else
		{
			obj = Common.CreateObject(PrefabSpawnBatch[Random.Range(0,PrefabSpawnBatch.Length)],CameraHandle.Instance.gameObject);
		}
		obj.GetComponentInChildren<SpawnBatch>().Create();
		obj.GetComponentInChildren<SpawnBatch>().OnCreatureSpawn += OnSpawn;
	}

	public override bool CanCast(Creature crt_caster, Creature crt_target)
	{
		if (base.CanCast(crt_caster, crt_target) == false)
			return false;

		// The range check applies only when there is a target. A null target always passes, and
		// the default of 99999 lets almost any distance through.
		if (crt_target != null)
		{
			if (Vector3.Distance(crt_caster.transform.localPosition, crt_target.transform.localPosition) > TargetDistance)
				return false;
		}

		return true;
	}

	private void OnSpawn(Creature crt)
	{
		crt.Summoner = Caster;
	}
}
