/*
 * Moves a bullet along a zigzag wave made of 64-point spline segments laid end to end toward the
 * target. Each segment flips the side vectors and can scale them, and far shots add about 1000
 * more units past the target. UpdatePath walks the joined path at CurSpeed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BulletPathCurveSin : BulletPath
{
	AnchorPath m_path = new AnchorPath();

	public bool IsRandomDir=true;
	public float SinWaveRange = 400;
	public float SinWaveRangeMul = 1;
	public float SinWaveLength = 100;
	public float SinWaveRangeVar;
	public float SinWaveRangeMulVar;
	public float SinWaveLengthVar;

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
		List<Vector3[]> arrs = new List<Vector3[]>();
		Vector3 direct = pos - transform.localPosition;
		Vector3 curp = transform.localPosition;

		// The amplitude is the base range plus a random extra between 0 and SinWaveRangeVar.
		float range = SinWaveRange + UnityEngine.Random.Range(0, SinWaveRangeVar);
		// Random.Range(0, 2) returns 0 or 1, so the first swing goes to either side with equal
		// chance; otherwise the side follows the target's x sign.
		Vector3 p03 = IsRandomDir ? (UnityEngine.Random.Range(0, 2) % 2 == 0 ? Vector3.Cross (Vector3.forward, direct.normalized) * range : Vector3.Cross (direct.normalized, Vector3.forward) * range ):
			(pos.x < 0 ? Vector3.Cross (Vector3.forward, direct.normalized) * range : Vector3.Cross (direct.normalized, Vector3.forward) * range );
		Vector3 p04 = -p03;

		int total_len = 0;

		// A distance of 500 with wavelength 100 gives 5 segments of 100 units each; a distance
		// under half a wavelength gives none.
		var cirSize =(int) Mathf.Round(direct.magnitude / (SinWaveLength + UnityEngine.Random.Range(0, SinWaveLengthVar)));
		// 正弦曲线
		for (int n = 0; n < cirSize; n++) {
			Vector3 nextp = curp + direct.normalized * (direct.magnitude / cirSize);
			Vector3[] arr01 = new Vector3[64];
			UIStripSprite.SplineHermite(arr01, p03, p04, curp, nextp);
			arrs.Add(arr01);

			curp = nextp;
			// Flipping the sign swings the next segment to the other side; a multiplier above 1
			// makes each swing wider than the last, and one below 1 makes it narrower.
			p03 = -p03 * (SinWaveRangeMul + UnityEngine.Random.Range(0, SinWaveRangeMulVar));
			p04 = -p04 * (SinWaveRangeMul + UnityEngine.Random.Range(0, SinWaveRangeMulVar));
			total_len += arr01.Length;
		}

		// 无限延伸已过目标点的尾巴
		if (is_far) {
			// 无限延伸的尾巴
			cirSize = (int)Mathf.Round(1000 / (SinWaveLength + UnityEngine.Random.Range(0, SinWaveLengthVar)));//判断循环次数
			for (int n = 0; n < cirSize; n++) {
				Vector3 nextp = curp + direct.normalized * (1000.0f / cirSize);
				Vector3[] arr01 = new Vector3[64];
				UIStripSprite.SplineHermite(arr01, p03, p04, curp, nextp);
				arrs.Add(arr01);

				curp = nextp;
				p03 = -p03;
				p04 = -p04;
				total_len += arr01.Length;
			}
		}

		// 拷贝到一个大数组
		Vector3[] total = new Vector3[total_len];
		total_len = 0;
		foreach (var arr in arrs) {
			arr.CopyTo(total, total_len);
			total_len += arr.Length;
		}

		// 计划路径
		m_path.Build(total);

		TargetPosition = pos;
    
		IsArrived = false;
	}

}
