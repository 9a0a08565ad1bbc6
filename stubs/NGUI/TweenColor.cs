// Replaces the NGUI 2.x UI kit: TweenColor, tweens the colour of the object's widget.
using UnityEngine;

public class TweenColor : UITweener
{
	[SerializeField] Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;

	internal override void OnUpdate(float factor, bool isFinished)
	{
		Color c = new Color(
			from.r + (to.r - from.r) * factor,
			from.g + (to.g - from.g) * factor,
			from.b + (to.b - from.b) * factor,
			from.a + (to.a - from.a) * factor);
		if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
		if (mWidget != null) mWidget.color = c;
	}
}
