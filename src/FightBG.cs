/*
 * Turns presses and drags on the background into vehicle controls: a drag turns the vehicle's dial
 * by the angle swept around it since the last touch, and a click not ending a drag clears the main
 * gun's target.
 */
using UnityEngine;

public class FightBG : MonoBehaviour 
{
	private Vector3 m_last_touched_position;
	private bool m_is_draging;
	private bool m_is_just_drag;
		
	static public FightBG Instance;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	void Start () 
	{
	}
	
	void Update () 
	{
	}
	
	void OnClick()
	{
		if(!m_is_just_drag) Vehicle.Instance.GunMain.SetTargetCreature(null);
	}
	
	public void OnPress(bool is_press)
	{
		if(is_press)
		{
			m_is_just_drag = false;
			m_last_touched_position = UICamera.currentCamera.ScreenToWorldPoint(GetTouchPosition());
		} else if(m_is_draging) {
			Vehicle.Instance.DragOver();
			m_is_draging = false;
		}
	}
	
	public void OnDrag(Vector2 delta)
	{
		if(!m_is_just_drag) Vehicle.Instance.DragBegin();
		
		Vector3 touched_position = UICamera.currentCamera.ScreenToWorldPoint(GetTouchPosition());
		Vector3 cur_dir = Vehicle.Instance.transform.InverseTransformPoint(touched_position);
		Vector3 last_dir = Vehicle.Instance.transform.InverseTransformPoint(m_last_touched_position);
		Vector3 from_dir = cur_dir;
		Vector3 to_dir = last_dir;
		float angle_act = Vector3.Angle(from_dir, to_dir);
		// Vector3.Angle is unsigned, so the cross product's z sign gives the turn direction.
		if(Vector3.Cross(from_dir, to_dir).z < 0) angle_act = -angle_act;
		Vehicle.Instance.DragDial(Mathf.Deg2Rad * angle_act);
		
		m_last_touched_position = touched_position;
		m_is_draging = true;
		m_is_just_drag = true;
	}

	Vector3 GetTouchPosition()
	{
		if(Input.touchCount > 0) return Input.GetTouch(0).position;
		return Input.mousePosition;
	}

}
