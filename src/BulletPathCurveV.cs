/*
 * Moves a bullet along a curve. SetTarget samples a Hermite spline into 64 anchors, running from
 * the bullet's local position to the target, and builds m_path from them. Each UpdatePath call
 * then advances along that path by CurSpeed * Time.deltaTime until the path reports arrival, and
 * raises OnPathArrive once.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletPathCurveV : BulletPath
{
	public float UpStrenth = 100f;

	public float DownStrenth = 100f;
	
	AnchorPath m_path = new AnchorPath();

	public override void UpdatePath()
	{
		if (IsArrived)
			return;
		
		if (m_path.HasBuild())
		{
			var prev = m_path.Current();
			var pos = m_path.Forward(CurSpeed * Time.deltaTime);

			transform.localPosition = pos;

			if (m_path.HasArrived())
			{
				IsArrived = true;	
				if (OnPathArrive != null)
					OnPathArrive();
			}

			else if (AutoSteer)
			{
				var d = (pos - prev).normalized;

				var angle = Vector3.Angle(d, Vector3.up);
				if (d.x > 0f)
					angle = -angle;
				
				transform.localEulerAngles = new Vector3(0f, 0f, angle);
			}
		}
	}

	public override void SetTarget(bool is_far, GameObject obj, Vector3 pos)
	{
		// The first spline argument points toward the target's side of x = 0 and is scaled by
		// DownStrenth. A target at x = -30 with the default strength gives (-100, 0, 0).
		Vector3 start = (pos.x < 0f ? Vector3.left : Vector3.right) * DownStrenth;
		Vector3 left_point = Vector3.up * UpStrenth;
		
		Vector3 origin = transform.localPosition;
		Vector3 destination = pos;

		Vector3[] anchors = new Vector3[64];
		UIStripSprite.SplineHermite(anchors, start, left_point, origin, destination);

		if (is_far)
		{
			// Far shots add one more anchor 1000 units above the target, so the path carries on
			// past the target up to that point.
			Vector3[] new_anchors = new Vector3[anchors.Length + 1];
			anchors.CopyTo(new_anchors, 0);
			new_anchors[new_anchors.Length - 1] = pos + Vector3.up * 1000f;
			anchors = new_anchors;
		}

		m_path.Build(anchors);
		TargetPosition = pos;
		IsArrived = false;
	}
}
