/*
 * Base component for moving a creature toward a target object or a target position at Speed units
 * per second. Callers choose the mode through one of the SetTarget overloads. Movers report
 * completion by setting IsArrived and invoking OnPathArrive. The base Update only calls the empty
 * virtual UpdatePath while not paused. The subclasses in this document define their own Update and
 * do their movement there.
 */
using UnityEngine;

public class CreaturePath : MonoBehaviour
{//底层接口
	//==========================================================================
	public enum MoveMode
	{
		Trace,
		Position,
	}
	/// <summary>
	/// The shown subclasses invoke this once, on the frame they set IsArrived.
	/// </summary>
	public delegate void PathArrive();
	
	public float  Speed			= 200;
	//--------------------------------------------------------------------------
	public bool	  AutoSteer		= true;
    public PathArrive OnPathArrive = null;
	//--------------------------------------------------------------------------
	public MoveMode Move = MoveMode.Position;	
	[HideInInspector]
	public GameObject	TargetObject = null;
	[HideInInspector]
	public Vector3		TargetPosition = Vector3.zero;
    [HideInInspector]
    public bool IsArrived = false;
	//--------------------------------------------------------------------------
	bool m_pause = false;
	public bool Pause
	{
		get { return m_pause; }
		set { m_pause = value; }
	}
	//==========================================================================
		
	//==========================================================================
	void Start()
	{
	}
	//==========================================================================
	void Update()
	{
		if (!Pause)
            UpdatePath();
	}
	//==========================================================================
	public virtual void UpdatePath()
	{
		
	}
	//==========================================================================	
	public virtual void SetTarget(GameObject obj)
	{
		// Trace mode keeps the object as the goal and leaves TargetPosition unchanged. The shown
		// subclasses move only toward TargetPosition.
		Move = MoveMode.Trace;
		TargetObject = obj;
	}
	//==========================================================================	
	public virtual void SetTarget(Vector3 pos)
	{
		Move = MoveMode.Position;
		TargetPosition = pos;
	}
}
