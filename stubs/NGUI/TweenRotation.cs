// Replaces the NGUI 2.x UI kit: TweenRotation, tweens the object's local rotation between two sets of Euler angles.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	internal override void OnUpdate(float factor, bool isFinished)
	{
		// The angles are blended, so 0 to 360 turns a full circle.
		Vector3 e = from + (to - from) * factor;
		transform.localRotation = Quaternion.Euler(e.x, e.y, e.z);
	}
}
