/*
 * Drags a Target across a grid of SnapGridSize cells, indexed from SnapGridMin to SnapGridMax on
 * each axis, and settles it on a cell center. OnDrag moves the Target with the pointer and sums
 * the drag into m_drag_offset. On release, OnPress either lets a short drag slide back or, for a
 * long drag, calls MoveTo to aim one cell further. LateUpdate glides the Target along Momentum
 * and, once that runs low, retargets it to the nearest cell through RestrictTargetPosition, which
 * also refreshes the current indices.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Drag Object Snap")]
public class UIDragObjectSnap : UIDragObjectBase
{
	/// <summary>
	/// Target object that will be dragged.
	/// </summary>

	public Transform Target;
	
	/// <summary>
	/// Multiplier for the movement speed when dragging, usually 1 or -1.
	/// </summary>
	
	public Vector2 Scale =Vector2.right;
	
	/// <summary>
	/// How much momentum gets applied when the press is released after dragging.
	/// </summary>
	
	public float MomentumAmount = 4f;

	public AudioClip AudioClipChange;
	
	public Vector2 SnapGridSize  = new Vector2(640,960);
	public int SnapGridMinX = -3;
	public int SnapGridMaxX = 3;
	public int SnapGridMinY = -3;
	public int SnapGridMaxY = 3;
	
	int  m_snap_grid_cur_x = 0;
	int  m_snap_grid_cur_y = 0;
	
	bool  m_pressed = false;
	bool  m_draging = false;


	Vector2 m_drag_offset = Vector2.zero;
	Vector2 m_momentum = Vector2.zero;
	
	public int SnapGridCurX {
			get {
				return m_snap_grid_cur_x;
			}
			set {
				// Unlike MoveTo, these setters jump the Target to the cell at once, with no glide
				// or sound.
				m_snap_grid_cur_x = Mathf.Clamp(value,SnapGridMinX,SnapGridMaxX);
				Vector3 cur_pos = Target.localPosition;
				cur_pos.x = m_snap_grid_cur_x * SnapGridSize.x;
				Target.localPosition = cur_pos;
			}
	}

	public int SnapGridCurY {
		get {
			return m_snap_grid_cur_y;
		}
		set {
			m_snap_grid_cur_y = Mathf.Clamp(value,SnapGridMinY,SnapGridMaxY);
			Vector3 cur_pos = Target.localPosition;
			cur_pos.y = m_snap_grid_cur_y * SnapGridSize.y;
			Target.localPosition = cur_pos;
		}
	}
	
	Vector2 Momentum
	{
		get { return m_momentum; }
		set
		{
			m_momentum = value;
			m_momentum.Scale(Scale);
		}
	}
	
	public Vector2 RestrictTargetPosition(){
		Vector2 cur_pos = Target.localPosition;
		
		// Rounds the position to the nearest cell and clamps the index. For example, x=700 with
		// cell width 640 gives index 1, and the returned offset is -60, toward x=640.
		m_snap_grid_cur_x = Mathf.Clamp( (int)Mathf.Round(cur_pos.x / SnapGridSize.x),SnapGridMinX,SnapGridMaxX);
		m_snap_grid_cur_y = Mathf.Clamp( (int)Mathf.Round(cur_pos.y / SnapGridSize.y),SnapGridMinY,SnapGridMaxY);

		Vector2 res = new Vector2( m_snap_grid_cur_x * SnapGridSize.x, m_snap_grid_cur_y * SnapGridSize.y) - cur_pos;
				
		return res;
	}
	
	public void MoveTo(int idx_x,int idx_y){

		if(AudioClipChange!=null){
			// Compares the requested indices, before clamping, with the current ones.
			if(idx_x != m_snap_grid_cur_x || idx_y != m_snap_grid_cur_y){
				NGUITools.PlaySound(AudioClipChange);
			}
		}

		m_snap_grid_cur_x = Mathf.Clamp(idx_x,SnapGridMinX,SnapGridMaxX);
		m_snap_grid_cur_y = Mathf.Clamp(idx_y,SnapGridMinY,SnapGridMaxY);
		
		Vector2 delta = Vector2.zero;
		
		delta.x = ( m_snap_grid_cur_x) * SnapGridSize.x - Target.transform.localPosition.x;
		delta.y = ( m_snap_grid_cur_y) * SnapGridSize.y - Target.transform.localPosition.y;
		
		// The remaining distance becomes momentum, which LateUpdate consumes to glide into place.
		// Scale still applies, so an axis scaled to zero does not move.
		Momentum = delta; 
	}
	
	public override void OnPress (bool pressed)
	{
		if (enabled && NGUITools.GetActive(gameObject) && Target != null)
		{
			m_pressed = pressed;
			
			if (!pressed)
			{
				{

					// A drag totalling under 100 units does not change cell. Momentum is capped at
					// a fifth of the cell diagonal (about 231 for 640x960), and the Target later
					// settles on the nearest cell.
					if(m_drag_offset.magnitude < 100f){
						float mult = Mathf.Min(Momentum.magnitude , SnapGridSize.magnitude*0.2f);
						Momentum = Momentum.normalized * mult; 
					}else{
						
						// An axis with no drag offset keeps index 0, so MoveTo aims that axis at
						// cell 0.
						int idx_x = 0;
						if(m_drag_offset.x > 0){
							idx_x = SnapGridCurX + 1;
						}else if(m_drag_offset.x < 0){
							idx_x = SnapGridCurX - 1;
						}
						
						int idx_y = 0;
						if(m_drag_offset.y > 0){
							idx_y = SnapGridCurY + 1;
						}else if(m_drag_offset.y < 0){
							idx_y= SnapGridCurY - 1;
						}
						
						MoveTo(idx_x,idx_y);
						
					}
					
				}
				
				m_draging = false;
				// Cleared so the next press starts its drag total from zero.
				m_drag_offset = Vector2.zero;
			}
		}
	}
	
	public override void OnDrag (Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && Target != null)
		{
			UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

			UIRoot root = NGUITools.GetRoot(gameObject).GetComponent<UIRoot>();
			Vector2 delta_m = root.pixelSizeAdjustment * delta;

			// No overshoot damping here, so the Target follows the pointer freely until release.
			Momentum = delta_m;

			m_draging = true;

			// Adds the delta after Scale, so the total counts only the axes Scale lets through.
			m_drag_offset = m_drag_offset + Momentum;

		}
	}
	
	void LateUpdate ()
	{
		if (Target == null)
			return;

		if (m_pressed)
		{
			if(m_draging){
				Target.localPosition += new Vector3(Momentum.x, Momentum.y, 0f);
				Momentum = Vector2.zero;
			}
		}
		else
		{
			// Apply momentum
			float speed = Mathf.Max(10f, m_momentum.magnitude * MomentumAmount);
			float amount = Mathf.Min(m_momentum.magnitude, Time.deltaTime * speed);

			Target.localPosition += new Vector3(Momentum.x, Momentum.y, 0f).normalized * amount;
			Momentum -= Momentum.normalized * amount;

			// Below 10 units of momentum, the offset to the nearest cell center takes over and
			// draws the Target onto it.
			if (Momentum.magnitude < 10f){
				Momentum = RestrictTargetPosition();
			}
		}
	}
	
	public override void OnScroll (float delta)
	{
		if (enabled && NGUITools.GetActive(gameObject))
		{
		}
	}
}
