/*
 * Stretches Body from a start point, either T0's position or the fixed Pos0, to T1 every frame.
 * Body is placed at the start, rotated so its local up axis faces T1, and scaled along y to the
 * distance. Nothing updates while T1 is null.
 */
using UnityEngine;

public class FxLaser : MonoBehaviour
{
	public Transform T0;
	public Transform T1;
	public Vector3 Pos0;
	public GameObject Body;

	public void Create(Transform t0, Transform t1)
	{
		this.T0 = t0;
		this.T1 = t1;
		this.Pos0 = Vector3.zero;
	}

	public void Create(Vector3 p0, Transform t1)
	{
		this.T0 = null;
		this.T1 = t1;
		this.Pos0 = p0;
	}

	private void Update()
	{
		if (this.T1 != null)
		{
			Vector3 start_pos = this.T0 == null ? this.Pos0 : this.T0.transform.localPosition;
			Vector3 delta = this.T1.transform.localPosition - start_pos;
			float angle = Vector3.Angle(delta.normalized, Vector3.up);
			if (delta.normalized.x > 0f)
			{
				angle = -angle;
			}
			this.Body.transform.localPosition = start_pos;
			this.Body.transform.localEulerAngles = new Vector3(0f, 0f, angle);
			// The length is floored at 0.1, which avoids a zero scale when both ends coincide.
			if (delta.magnitude > 0.1f)
			{
				this.Body.transform.localScale = new Vector3(1f, delta.magnitude, 1f);
			}
			else
			{
				this.Body.transform.localScale = new Vector3(1f, 0.1f, 1f);
			}
		}
	}
}
