/*
 * Flies the bullet straight toward TargetPosition, moving the Rigidbody and the transform.
 * SetTarget first moves the bullet onto the target's x.
 */
using UnityEngine;

public class BulletPathLineV : BulletPath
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
		// Example: a bullet at (0,-200,0) aimed at pos (50,300,0) moves to (50,-200,0). A far shot
		// then aims at (50,1800,0), which is 2000 units straight up.
		transform.localPosition = new Vector3(pos.x, transform.localPosition.y, transform.localPosition.z);

		if (is_far)
		{
			TargetPosition = transform.localPosition + (pos - transform.localPosition).normalized * 2000f;
		}
		else
			TargetPosition = pos;
				
		IsArrived = false;
	}
}
