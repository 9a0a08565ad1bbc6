/*
 * Base class for bullet movement. Init resets the life counter and rebuilds the speed modifier
 * from Speed, SetTarget records the target and clears IsArrived, and after Delay seconds each
 * frame calls the subclass UpdatePath, which moves the object at CurSpeed.
 */
using UnityEngine;

public class BulletPath : MonoBehaviour
{
    public delegate void PathArrive();
    public PathArrive OnPathArrive;
	public int Level = 1;
	public bool IsFarDistance;

	public bool AutoSteer = true;
	public float Accel;
	public float Speed = 200.0f;

	#region AttribModifier
	AttribModifier m_am_speed;
	#endregion
	public AttribModifier AttribModifierSpeed { get { return m_am_speed; } }

	public float CurSpeed { 
		get {
			if (SpeedCurveRefSec == 0)
				return m_am_speed.Result;
			// With SpeedCurveRefSec 2 and 1 s elapsed, the modified speed is multiplied by the
			// curve at 0.5; after 2 s the curve's end value applies. A zero reference skips the
			// curve.
			return m_am_speed.Result * SpeedCurve.Evaluate(Mathf.Clamp01(m_life_counter/SpeedCurveRefSec));	
		} 
	}

	// 速度动画曲线
	public AnimationCurve SpeedCurve = new AnimationCurve(new Keyframe(0, 1, 0, 1), new Keyframe(1, 1, 1, 0));
	public float SpeedCurveRefSec;

    public float Delay;
    
	float m_life_counter;

	// state
	[HideInInspector]
	public GameObject TargetObject;
	[HideInInspector]
	public Vector3 TargetPosition;
	[HideInInspector]
	public bool IsArrived;

	/// <summary>
	/// Must run before CurSpeed is read, because the modifier is null until then.
	/// </summary>
	public virtual void Init() {
		m_life_counter = 0;
		m_am_speed = new AttribModifier(Speed);
	}

	void Update() {
        m_life_counter += Time.deltaTime;
		if (m_life_counter>=Delay)
	        UpdatePath();
	}
	
	public virtual void UpdatePath() {
	}

	public virtual void SetTarget(bool is_far, GameObject obj, Vector3 pos) {
		IsArrived = false;
		IsFarDistance = is_far;
		TargetObject = obj;
		TargetPosition = pos;
	}
}
