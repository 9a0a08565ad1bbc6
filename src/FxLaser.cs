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

	/// <summary>
	/// Stretches Body from the start point to T1 along local Y; a null T0 uses the fixed Pos0.
	/// </summary>
	private void Update()
	{
		if (this.T1 != null)
		{
			Vector3 vector = (!(this.T0 != null)) ? this.Pos0 : this.T0.transform.localPosition;
			Vector3 vector2 = this.T1.transform.localPosition - vector;
			float z = Vector3.Angle(vector2.normalized, Vector3.up);
			if (vector2.normalized.x > 0f)
			{
				z = -z;
			}
			this.Body.transform.localPosition = vector;
			this.Body.transform.localEulerAngles = new Vector3(0f, 0f, z);
			// Keeps the scale at least 0.1 so the beam is never scaled to zero when both ends
			// meet.
			if (vector2.magnitude > 0.1f)
			{
				this.Body.transform.localScale = new Vector3(1f, vector2.magnitude, 1f);
			}
			else
			{
				this.Body.transform.localScale = new Vector3(1f, 0.1f, 1f);
			}
		}
	}
}
