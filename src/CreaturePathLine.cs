/*
 * Moves a creature in a straight line to TargetPosition at Speed units per second and can turn it
 * to face the target. It reports arrival once, through IsArrived and OnPathArrive.
 */
using UnityEngine;

public class CreaturePathLine : CreaturePath
{
	//==========================================================================
	void Start()
	{		
	}
	//==========================================================================
	void Update()
	{
		if (IsArrived)
			return;
		
		Vector3 target = Vector3.MoveTowards(transform.localPosition, TargetPosition, Speed * Time.deltaTime);
		transform.localPosition = target;
		// Comparing within float.Epsilon works because MoveTowards returns the target exactly once
		// it is within one step.
		if (Vector3.Distance(transform.localPosition, TargetPosition) <= float.Epsilon)	//到达目标
		{
			IsArrived = true;
			if (OnPathArrive != null)
				OnPathArrive();
                
		}
		else if (AutoSteer)									//转向
		{
			Vector3 dir = (TargetPosition - transform.localPosition).normalized;
			float angle = Vector3.Angle(dir, Vector3.up);			
			if (dir.x > 0)
				angle = -angle;						
			transform.localEulerAngles	= new Vector3(0, 0, angle);
		}
	}
	//==========================================================================
}
