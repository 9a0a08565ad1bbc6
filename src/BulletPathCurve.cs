/*
 * Moves a bullet along a 64-point spline from its position to the target. Far shots append a
 * second 64-point spline that carries the bullet on past the target. UpdatePath walks the built
 * AnchorPath at CurSpeed and fires OnPathArrive once at its end.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BulletPathCurve : BulletPath
{
	AnchorPath m_path = new AnchorPath();

	/// <summary>
	/// Once IsArrived is set, later frames return here, so OnPathArrive fires only once per target.
	/// </summary>
	public override void UpdatePath() {
		if (IsArrived) {
			return;
		}

		if (m_path.HasBuild()) {
			Vector3 prev = m_path.Current();
			Vector3 curPos = m_path.Forward(CurSpeed * (Time.deltaTime));
			transform.localPosition = curPos;
			if (m_path.HasArrived()) {
				IsArrived = true;
				if (OnPathArrive != null) OnPathArrive();
			} else {
				// auto steer
				if (AutoSteer) {
					// Vector3.Angle has no sign, so the angle is negated when moving right; this
					// turns the bullet's local up to face its direction of motion.
					Vector3 forward = (curPos - prev).normalized;
					float angle = Vector3.Angle(forward, Vector3.up);
					if (forward.x > 0)
						angle = -angle;
					transform.localEulerAngles = new Vector3(0.0f, 0.0f, angle);
				}
			}
		} 
	}

	public override void SetTarget(bool is_far, GameObject obj, Vector3 pos) {
		if (is_far) {
			Vector3 direct = pos - transform.localPosition;
			// Both vectors are perpendicular to the shot and as long as the distance; the cross
			// order flips with the target's x side, so the bend mirrors left and right.
			Vector3 normal1 = pos.x < 0 ? Vector3.Cross (Vector3.forward, direct.normalized) * direct.magnitude : Vector3.Cross (direct.normalized, Vector3.forward) * direct.magnitude;
			Vector3 normal2 = -normal1;
			// 渐入弯曲曲线
			Vector3 p01 = transform.localPosition;
			Vector3 p02 = pos;
			Vector3 p03 = normal1;
			Vector3 p04 = normal2;
			Vector3[] arr01 = new Vector3[64];
			UIStripSprite.SplineHermite(arr01, p03, p04, p01, p02);

			// 无限延伸的尾巴
			Vector3 p11 = normal2;
			Vector3 p13 = pos;
			Vector3 p14 = transform.localPosition + normal2.normalized * 400.0f;
			Vector3[] arr02 = new Vector3[64];
			// The tail factor shrinks with distance: for a distance of 250, ceil gives 3 and the
			// factor is (10 - 3) * 0.4 = 2.8; from 800 units on it stays at 0.4.
			UIStripSprite.SplineHermite(arr02, p11, (-direct) * ( 10 - Mathf.Min(9,Mathf.Ceil(direct.magnitude / 100.0f))) * 0.4f, p13, p14);

			// 再拷贝到一个大数组
			Vector3[] total = new Vector3[arr01.Length + arr02.Length];
			arr01.CopyTo(total, 0);
			arr02.CopyTo(total, arr01.Length);

			// 计划路径
			m_path.Build(total);

			TargetPosition = pos;
		} else {
			Vector3 direct = pos - transform.localPosition;
			// Near shots always use the same cross order, so the bend side does not depend on the
			// target's x.
			Vector3 normal1 = Vector3.Cross (Vector3.forward, direct.normalized) * direct.magnitude;
			Vector3 normal2 = -normal1;
			// 轨迹渐入弯曲曲线
			Vector3 p01 = transform.localPosition;
			Vector3 p02 = pos;
			Vector3 p03 = normal1;
			Vector3 p04 = normal2;

			Vector3[] arr01 = new Vector3[64];
			UIStripSprite.SplineHermite(arr01, p03, p04, p01, p02);
			m_path.Build(arr01);
			TargetPosition = pos;
		}
    
		IsArrived = false;
	}

}
