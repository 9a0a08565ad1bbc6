/*
 * Moves a homing bullet toward TargetPosition. While it has no live target, it begins searching
 * only once it is more than TraceBeginDistance from where SetTarget was called. Searches cover
 * TraceRadius and run at least 0.4 seconds apart. Once a target is held, its position is followed
 * on every call, and arriving within 1 unit raises OnPathArrive.
 */
using UnityEngine;

public class BulletPathTrace : BulletPath
{
	public bool DetectCollide;

	Vector3 m_start_pos;

	/// <summary>
	/// Seconds since the last search; it is reset only when a search runs.
	/// </summary>
	float m_counter_detect;

	public float TraceRadius = 200f;

	public float TraceBeginDistance = 200f;
	
	public override void UpdatePath()
	{
		if (IsArrived)
			return;
		
		m_counter_detect += Time.deltaTime;

		if (TargetObject == null || TargetObject.GetComponent<Creature>().CurState == Creature.State.Dead)
		{
			if (Vector3.Distance(m_start_pos, transform.localPosition) > TraceBeginDistance && m_counter_detect > 0.4f)
			{
				m_counter_detect = 0f;

				var crts = Field.Instance.OverlapCreature(~(1 << GetComponent<Bullet>().Camp), transform.localPosition, TraceRadius);

				float closest = float.MaxValue;
				foreach (var obj in crts)
				{
					// The first creature in the list that lies in the bullet's upward half (angle
					// to up under 90 degrees) is taken, and the loop stops there.
					if (Vector3.Distance(transform.localPosition, obj.transform.localPosition) < closest)
					{
						if (Vector3.Angle(Vector3.up, (obj.transform.localPosition - transform.localPosition).normalized) < 90f)
						{
							TargetObject = obj;
							break;
						}
					}
				}
			}
		}

		if (TargetObject != null)
			TargetPosition = TargetObject.transform.localPosition;

		var pos = Vector3.MoveTowards(transform.localPosition, TargetPosition, CurSpeed * Time.deltaTime);
		transform.localPosition = pos;

		if (Vector3.Distance(transform.localPosition, TargetPosition) <= 1f)
		{
			IsArrived = true;
			if (OnPathArrive != null)
				OnPathArrive();
		}

		else if (AutoSteer)
		{
			var d = (TargetPosition - transform.localPosition).normalized;

			float angle = Vector3.Angle(d, Vector3.up);
			if (d.x > 0f)
				angle = -angle;
			transform.localEulerAngles = new Vector3(0f, 0f, angle);
		}
	}

	public override void SetTarget(bool is_far, GameObject obj, Vector3 pos)
	{
		base.SetTarget(is_far, obj, pos);
			
		m_start_pos = transform.localPosition;

		// A far shot with no target object aims 1000 units along the direction to pos.
		if (is_far && TargetObject == null)
			TargetPosition = transform.localPosition + (pos - transform.localPosition).normalized * 1000f;

		// Collision detection on the Rigidbody follows DetectCollide for each shot.
		GetComponent<Rigidbody>().detectCollisions = DetectCollide;
		IsArrived = false;
	}
}
