/*
 * Drives one pickup particle that bursts away from the vehicle and then homes back onto it, or
 * onto an aide when ParamInt is set. Whoever spawns it sets Fly, Param and ParamInt before calling
 * Create, as FlyEnergyPool.Alloc does. Update then integrates a decaying burst force plus a
 * constant homing force each frame. Once the particle drops below its target's y, it adds Param to
 * HP, energy or morale and hands itself back to the pool.
 */
using UnityEngine;

public class FlyEnergy : MonoBehaviour
{
	public enum FlyType
	{
		Blood,
		Energy,
		Morale
	}

	public FlyEnergy.FlyType Fly = FlyEnergy.FlyType.Energy;
	public float Param = 10f;
	public int ParamInt = -1;
	public float FlySpeed = 800f;
	public float RandAngle = 30f;
	private Vector2 m_cur_vel;
	private Vector2 m_curt_accel_explode;
	private Vector2 m_curt_accel_fly;
	private float m_time;
	private int m_id;

	public int ID
	{
		get
		{
			return this.m_id;
		}
	}

	public void Create(int id)
	{
		this.m_id = id;
		this.m_cur_vel = Vector2.zero;
		this.m_curt_accel_explode = Vector2.zero;
		this.m_curt_accel_fly = Vector2.zero;
		this.m_time = 0f;
		// The launch direction points from the vehicle outward through the spawn point and is kept
		// in the XY plane.
		Vector3 dir = (this.transform.localPosition - Vehicle.Instance.transform.localPosition).normalized;
		dir.z = 0f;
		Matrix4x4 rot = default(Matrix4x4);
		// The integer Random.Range excludes its maximum, so the spread is a whole-degree angle
		// from -60 to 59.
		rot.SetTRS(Vector3.zero, Quaternion.Euler(0f, 0f, Random.Range(-60, 60)), Vector3.one);
		this.m_cur_vel = rot.MultiplyVector(dir);
		// The launch speed is between 800 and 1199 units per second.
		this.m_cur_vel *= Random.Range(800, 1200);
		// The burst force opposes the launch velocity at four times its size. m_time stores that
		// force's magnitude, and Update decays the force at twice this rate, so it lasts half a
		// second: speed 1000 gives a force of 4000, which shrinks by 8000 per second.
		this.m_curt_accel_explode = -this.m_cur_vel * 4f;
		this.m_time = this.m_curt_accel_explode.magnitude;
	}

	private void Update()
	{
		if (Vehicle.Instance == null || Time.timeScale == 0f)
		{
			return;
		}
		this.m_curt_accel_explode = Vector3.MoveTowards(this.m_curt_accel_explode, Vector3.zero, Time.deltaTime * this.m_time * 2f);
		this.m_cur_vel += this.m_curt_accel_explode * Time.deltaTime;
		// The homing pull is a fixed 600 toward the target, recomputed every frame.
		this.m_curt_accel_fly = (this.GetTargetPos() - this.transform.localPosition).normalized * 600f;
		this.m_cur_vel += this.m_curt_accel_fly * Time.deltaTime;
		Vector3 prev_pos = this.transform.localPosition;
		Vector3 new_pos = this.transform.localPosition + new Vector3(this.m_cur_vel.x * Time.deltaTime, this.m_cur_vel.y * Time.deltaTime, 0f);
		this.transform.localPosition = new_pos;
		// Arrival is judged only by falling below the target's y, not by distance, so a particle
		// reaching the target from below counts at once.
		if (this.transform.localPosition.y < this.GetTargetPos().y)
		{
			switch (this.Fly)
			{
			case FlyEnergy.FlyType.Blood:
				Vehicle.Instance.Crt.RemainHP += this.Param;
				break;
			case FlyEnergy.FlyType.Energy:
				if (this.ParamInt < 0)
				{
					Vehicle.Instance.Energy += this.Param;
				}
				else
				{
					// ParamInt indexes Vehicle.Instance.Aides, the same aide GetTargetPos aims at.
					Vehicle.Instance.Aides[this.ParamInt].CurEnergy += this.Param;
				}
				break;
			case FlyEnergy.FlyType.Morale:
				Vehicle.Instance.Morale += this.Param;
				break;
			}
			FlyEnergyPool.Instance.Free(this);
		}
		else
		{
			Vector3 move_dir = (new_pos - prev_pos).normalized;
			// Vector3.Angle is unsigned, so the angle is negated for rightward motion; this turns
			// the sprite's up axis toward its travel direction.
			float angle = Vector3.Angle(move_dir, Vector3.up);
			if (move_dir.x > 0f)
			{
				angle = -angle;
			}
			this.transform.localEulerAngles = new Vector3(0f, 0f, angle);
		}
	}

	private Vector3 GetTargetPos()
	{
		if (this.ParamInt < 0)
		{
			return Vehicle.Instance.transform.localPosition;
		}
		// The aide's world position is converted into CameraHandle's local space, so it can be
		// compared with this object's localPosition.
		return CameraHandle.Instance.transform.InverseTransformPoint(Vehicle.Instance.Aides[this.ParamInt].transform.position);
	}
}
