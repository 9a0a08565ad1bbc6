/*
 * Moves a creature down the screen in a zigzag. Each leg crosses to the opposite side at plus or
 * minus BrokenWidth and drops in proportion to the horizontal distance covered. The path ends once
 * the creature falls below the target height. SetTarget plans the first leg. Update then moves
 * along the current leg and plans the next one when a leg ends.
 */
using UnityEngine;


public class CreaturePathBrokenLine : CreaturePath
{
	//==========================================================================
	public int		BrokenWidth	= 640;
	/// <summary>
	/// In degrees; NextPosition turns it into radians for Mathf.Tan.
	/// </summary>
	public float	BrokenAngle	= 30;
	//--------------------------------------------------------------------------

	//==========================================================================
	Vector3 m_cur_target = Vector3.zero;
	//==========================================================================
	void Start()
	{		
	}
	//==========================================================================
	void Update()
	{
		// After arrival the object stays where it is, and nothing here clears IsArrived.
		if (IsArrived)
			return;
	
		transform.localPosition = Vector3.MoveTowards(transform.localPosition, m_cur_target, Speed * Time.deltaTime);
		// Arrival is judged by height alone, so the target's x is ignored. The creature stops on
		// whichever leg first crosses below the target.
		if (transform.localPosition.y < TargetPosition.y)	//到达目标
		{
			IsArrived = true;
			if (OnPathArrive != null)
				OnPathArrive();
                
		}
		else if (Vector3.Distance(transform.localPosition, m_cur_target) <= float.Epsilon)	//抵达当前目标换向
		{
			// MoveTowards returns the leg end exactly once it is within one step, so the near-zero
			// distance test matches then.
			NextPosition();
		}
		else if (AutoSteer)									//转向
		{
			// The creature faces the final target, not the current leg end. Vector3.Angle is
			// unsigned, so the angle is negated for targets to the right; this makes the Z
			// rotation turn the up axis toward the target.
			Vector3 dir = (TargetPosition - transform.localPosition).normalized;
			float angle = Vector3.Angle(dir, Vector3.up);
			if (dir.x > 0)
				angle = -angle;						
			transform.localEulerAngles = new Vector3(0, 0, angle);
		}
	}
	//==========================================================================
	public override void SetTarget(Vector3 pos)
	{
		base.SetTarget(pos);
		// The first leg must be planned here, otherwise m_cur_target stays at the origin.
		NextPosition();
	}
	//==========================================================================
	void NextPosition()
	{
		// The leg always heads to the far side, and a creature at exactly x = 0 goes left.
		if (transform.localPosition.x < 0)
		{
			m_cur_target.x = BrokenWidth;
		}
		else
		{
			m_cur_target.x = -BrokenWidth;
		}

		// Each leg starts level with the current position. From x = 640, the leg to -640 drops
		// (640 + 320) * Tan(30 degrees), about 554.
		m_cur_target.y = transform.localPosition.y;
		// Drop per leg grows with the horizontal distance covered, e.g. from x = 0 with width 640
		// the drop is 320 * Tan(30 degrees), about 185.
		m_cur_target.y -= (Mathf.Abs(transform.localPosition.x) + BrokenWidth / 2) * Mathf.Tan(BrokenAngle * Mathf.Deg2Rad);
	}
}
