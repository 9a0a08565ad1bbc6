// Replaces the NGUI 2.x UI kit: TweenAlpha, tweens the alpha of the object's panel or widget.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIPanel mPanel;
	UIWidget mWidget;

	internal override void OnUpdate(float factor, bool isFinished)
	{
		float a = from + (to - from) * factor;
		// The panel on the object itself, else the first widget on it or below it.
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		if (mPanel != null)
		{
			mPanel.alpha = a;
			return;
		}
		if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
		if (mWidget != null) mWidget.alpha = a;
	}
}
