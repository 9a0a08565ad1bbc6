// Replaces the NGUI 2.x UI kit: UISlider, a progress bar / slider with a value from 0 to 1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	[SerializeField] Transform foreground;
	[HideInInspector][SerializeField] float rawValue = 1f;
	[HideInInspector][SerializeField] Vector2 mSize = Vector2.zero;

	bool mInit;

	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			rawValue = Mathf.Clamp01(value);
			UpdateForeground();
		}
	}

	void Start()
	{
		UpdateForeground();
	}

	// Shows the value on the foreground: a filled sprite's fill, or the foreground's width.
	void UpdateForeground()
	{
		if (foreground == null) return;
		UISprite sp = foreground.GetComponent<UISprite>();
		if (sp != null && sp.type == UISprite.Type.Filled)
		{
			sp.fillAmount = rawValue;
			return;
		}
		if (!mInit)
		{
			mInit = true;
			if (mSize.x == 0f) mSize = new Vector2(foreground.localScale.x, foreground.localScale.y);
		}
		Vector3 s = foreground.localScale;
		s.x = mSize.x * rawValue;
		foreground.localScale = s;
	}
}
