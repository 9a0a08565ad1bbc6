/*
 * Drags a Target transform in local space with rubber-band limits and momentum after release.
 * OnDrag stores each scaled drag delta as Momentum, and LateUpdate applies it directly while the
 * press is held. After release, LateUpdate glides the Target along the remaining momentum. It then
 * swaps the momentum for the correction from RestrictTargetPosition, so the Target eases back
 * inside the custom panel rectangle. Both dragging and release damp motion by how far the Target
 * already lies outside that rectangle.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Drag Object Ex")]
public class UIDragObjectEx : UIDragObjectBase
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
	/// The restrict rectangle is centered on the Target's current local position plus this offset,
	/// while the panel rectangle stays fixed.
	/// </summary>
	public Vector2 CustomRestrictCenter = new Vector2(0,0);
	public Vector2 CustomRestrictSize 	= new Vector2(640,960);
	public Vector2 CustomRestrictPanelCenter = new Vector2(0,0);
	public Vector2 CustomRestrictPanelSize 	= new Vector2(640,960);
	
	/// <summary>
	/// How much momentum gets applied when the press is released after dragging.
	/// </summary>

	public float MomentumAmount = 4f;

	bool  m_pressed = false;
	bool  m_draging = false;
	
	Bounds m_bounds;
	Vector2 m_momentum = Vector2.zero;
	
	Vector2 Momentum
	{
		get { return m_momentum; }
		set
		{
			m_momentum = value;
			m_momentum.Scale(Scale);
		}
	}
	
	/// <summary>
	/// Returns the offset NGUIMath.ConstrainRect gives to bring the moving rectangle inside the
	/// panel rectangle, or zero when it is already inside. With default values both are 640x960, so
	/// a Target at x=100 yields an offset of -100 on x.
	/// </summary>
	public Vector2 RestrictTargetPosition(){
		Vector2 cur_pos = Target.localPosition;
		Vector2 res = Vector2.zero;
		
		Vector2 rect_min = CustomRestrictCenter + cur_pos - (CustomRestrictSize / 2f);
		Vector2 rect_max = CustomRestrictCenter + cur_pos + (CustomRestrictSize / 2f);
		
		Vector2 panel_min = CustomRestrictPanelCenter - (CustomRestrictPanelSize / 2f);
		Vector2 panel_max = CustomRestrictPanelCenter + (CustomRestrictPanelSize / 2f);

		res = NGUIMath.ConstrainRect(rect_min,rect_max,panel_min,panel_max);
				
		return res;
	}
	
	public override void OnPress (bool pressed)
	{
		if (enabled && NGUITools.GetActive(gameObject) && Target != null)
		{
			m_pressed = pressed;

			if (!pressed)
			{
				m_draging = false;

				// Overshoot damps the release boost, since mult is 2^(overshoot/10): 20 units
				// outside gives mult 4. The boost adds at most 10 units along the current
				// direction.
				float mult = Mathf.Pow(2, RestrictTargetPosition().magnitude / 10f);
				Momentum += Momentum.normalized * Mathf.Min(Momentum.magnitude * 10f, 10f) / mult;
			}
		}
	}
	
	public override void OnDrag (Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && Target != null)
		{
			// BasedOnDelta lets NGUI suppress the click once the touch has moved far enough to
			// count as a drag.
			UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

			// pixelSizeAdjustment converts the screen-pixel delta into UI units under the root.
			UIRoot root = NGUITools.GetRoot(gameObject).GetComponent<UIRoot>();
			Vector2 delta_m = root.pixelSizeAdjustment * delta;

			// Uses the same rubber-band factor as on release, so the farther outside the
			// rectangle, the less the Target follows the pointer.
			float mult = Mathf.Pow(2, RestrictTargetPosition().magnitude / 10f);
			Momentum = delta_m/mult;

			m_draging = true;
		}
	}

	void LateUpdate(){
		if (Target == null)
			return;

		if (m_pressed)
		{
			if(m_draging){
				// While held, the stored delta is applied in full and cleared, so each drag event
				// moves the Target once.
				Target.localPosition += new Vector3(Momentum.x, Momentum.y, 0f);
				Momentum = Vector2.zero;
			}
		}
		else
		{
			// Apply momentum
			float speed = Mathf.Max(10f, m_momentum.magnitude * MomentumAmount);
			// For example, momentum 50 with MomentumAmount 4 gives 200 units per second, about 3.2
			// units in a 16 ms frame, and never more than the momentum left.
			float amount = Mathf.Min(m_momentum.magnitude, Time.deltaTime * speed);

			Target.localPosition += new Vector3(Momentum.x, Momentum.y, 0f).normalized * amount;
			Momentum -= Momentum.normalized * amount;

			// Once momentum falls under 10 units, it is replaced each frame by the restrict
			// offset, which pulls an outside Target back and is zero when the Target is inside.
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
