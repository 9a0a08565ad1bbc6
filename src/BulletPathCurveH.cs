/*
 * Moves a bullet along a 64-point spline shaped by fixed horizontal vectors, mirrored by the
 * target's side of x = 0. Far shots add a second spline that runs back to the start. SetTarget
 * also mirrors the spin and the x scale to match the side, and UpdatePath walks the path at
 * CurSpeed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BulletPathCurveH : BulletPath
{
	public bool IsFixDistance;
	public float UpStrenth = 100;
	public float DownStrenth = 100;
	public float FixDistance = 800.0f;
	AnchorPath m_path = new AnchorPath();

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
		// The vectors point away from the target's side for DownStrenth and toward it for
		// UpStrenth, so the shape mirrors with the target's x sign.
		Vector3 normal1 = pos.x < 0 ? Vector3.left * DownStrenth : Vector3.right * DownStrenth;
		Vector3 normal2 = pos.x < 0 ? Vector3.right * UpStrenth : Vector3.left * UpStrenth;
		Vector3 p01 = transform.localPosition;
		Vector3 p02 = pos;
		if (IsFixDistance) {
			// The end point keeps its direction at a set length: from (0,0) toward (300,400), with
			// FixDistance 800, it becomes (480,640).
			p02 = p01 + (p02 - p01).normalized * FixDistance;
		}
		Vector3 p03 = normal1;
		Vector3 p04 = normal2;

		Vector3[] arr = new Vector3[64];
		UIStripSprite.SplineHermite(arr, p03, p04, p01, p02);

		// 无限延伸的尾巴
		if (is_far) {
			Vector3 p11 = p02;
			Vector3 p12 = p01;
			Vector3 p13 = normal2;
			Vector3 p14 = normal1;

			Vector3[] arr2 = new Vector3[64];
			UIStripSprite.SplineHermite(arr2, p13, p14, p11, p12);

			Vector3[] total = new Vector3[arr.Length + arr2.Length];
			arr.CopyTo(total, 0);
			arr2.CopyTo(total, arr.Length);

			arr = total;
		}

		// 计划路径
		m_path.Build(arr);

		TargetPosition = p02;

		// 加旋转
		TweenRotation tween_rto = GetComponent<TweenRotation>();
		// Both branches depend on the TweenRotation check, so without that component neither the
		// spin nor the x scale is touched.
		if (tween_rto != null)
		if (p02.x < 0)
		{
			tween_rto.to.z = -Mathf.Abs(tween_rto.to.z);
			transform.localScale = new Vector3(-1, 1, 1);
		}
		else {
			tween_rto.to.z = Mathf.Abs(tween_rto.to.z);
			transform.localScale = new Vector3(1, 1, 1);
		}
		    
		IsArrived = false;
	}

}
