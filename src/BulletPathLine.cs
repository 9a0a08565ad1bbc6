/*
 * Flies the bullet straight toward TargetPosition. Each call moves both the Rigidbody and the
 * transform, and OnPathArrive is raised once the point is reached.
 */
using UnityEngine;

public class BulletPathLine : BulletPath
{
	public override void UpdatePath()
	{
		if (IsArrived)
			return;
		
		var pos = Vector3.MoveTowards(transform.localPosition, TargetPosition, CurSpeed * Time.deltaTime);

		GetComponent<Rigidbody>().MovePosition(pos);
		
		transform.localPosition = pos;

		if (Vector3.Distance(transform.localPosition, TargetPosition) <= float.Epsilon)
		{
			IsArrived = true;
			if (OnPathArrive != null)
				OnPathArrive();
		}

		else if (AutoSteer)
		{
			var d = (TargetPosition - transform.localPosition).normalized;

			var angle = Vector3.Angle(d, Vector3.up);
			if (d.x > 0f)
				angle = -angle;

			transform.localEulerAngles = new Vector3(0f, 0f, angle);
		}
	}

	public override void SetTarget(bool is_far, GameObject obj, Vector3 pos)
	{
		if (is_far)
		{
			// Far shots aim 1000 units along the direction to pos instead of stopping at pos.
			TargetPosition = transform.localPosition + (pos - transform.localPosition).normalized * 1000f;
		}
		else
			TargetPosition = pos;
				
		IsArrived = false;
	}
}
