// Replaces the NGUI 2.x UI kit: NGUIMath, the rectangle helpers.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>
	/// The offset that moves the rect (minRect..maxRect) so that it lies within the area (minArea..maxArea).
	/// A rect larger than the area on an axis must cover it instead: the area is widened on both sides by
	/// the excess, so the rect may slide only as far as its edges reach the area's edges.
	/// </summary>
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		float excessX = (maxRect.x - minRect.x) - (maxArea.x - minArea.x);
		float excessY = (maxRect.y - minRect.y) - (maxArea.y - minArea.y);

		if (excessX > 0f) { minArea.x -= excessX; maxArea.x += excessX; }
		if (excessY > 0f) { minArea.y -= excessY; maxArea.y += excessY; }

		Vector2 offset = Vector2.zero;
		if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
		if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
		if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
		if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
		return offset;
	}
}
