/*
 * Resolves a laser shot in a single UpdatePath call. If there is no live target, it picks one
 * among creatures of other camps within SearchDistance. It then hits that creature at once through
 * the Bullet component, spawns the laser effect from the bullet to it, and marks the path arrived.
 */
using UnityEngine;

public class BulletPathLaser : BulletPath
{
	public GameObject PrefabFxLaser;
	
	public float SearchDistance = 1000f;

	Bullet m_bullet;

	void Start()
	{
		m_bullet = GetComponent<Bullet>();
	}

	public override void UpdatePath()
	{
		if (IsArrived)
			return;

		if (TargetObject == null || TargetObject.GetComponent<Creature>().CurState == Creature.State.Dead)
		{
			var crts = Field.Instance.OverlapCreature(~(1 << m_bullet.Camp), transform.localPosition, SearchDistance);

			if (crts.Count > 0)
			{
				// Multi-shot: when there are more candidates than shots, a random one is taken;
				// otherwise each shot uses its MultiIndex. With ShootCount 3 and 2 candidates,
				// shots 0 and 1 get a target and shot 2 gets none.
				if (m_bullet.ShootCount > 1)
				{
					if (crts.Count > m_bullet.ShootCount)
						TargetObject = crts[Random.Range(0, crts.Count)];
					
					else if (m_bullet.MultiIndex < crts.Count)
						TargetObject = crts[m_bullet.MultiIndex];
					
					else
						TargetObject = null;
				}

				else
				{
					// Single shot: a linear scan keeps the nearest candidate.
					float closest = float.MaxValue;
					GameObject target = null;
					foreach (var obj in crts)
					{
						var dist = Vector3.Distance(obj.transform.localPosition, transform.localPosition);
						if (closest > dist)
						{
							target = obj;
							closest = dist;
						}
					}

					TargetObject = target;
				}
			}
		}

		if (TargetObject != null && m_bullet != null)
		{
			m_bullet.HitOther(TargetObject);

			if (PrefabFxLaser != null)
			{
				var fx = FxPool.Instance.Alloc(PrefabFxLaser, CameraHandle.Instance.gameObject);
				var f_laser = fx.gameObject.GetComponent<FxLaser>();
				f_laser.Create(transform.localPosition, TargetObject.transform);
			}
		}

		// Arrival is set even when no target was found, so the shot ends after this call either
		// way.
		IsArrived = true;
		if (OnPathArrive != null)
			OnPathArrive();
	}

	public override void SetTarget(bool is_far, GameObject obj, Vector3 pos)
	{
		base.SetTarget(is_far, obj, pos);
		IsArrived = false;
	}
}
