// Replaces the NGUI 2.x UI kit: UIButtonColor, names the object that shows a button's state (its tween target).
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	/// <summary>
	/// The object whose widget shows the button's state; the button's own object unless set.
	/// </summary>
	public GameObject tweenTarget;

	void Awake()
	{
		if (tweenTarget == null) tweenTarget = gameObject;
	}

	void Start()
	{
		if (tweenTarget == null) tweenTarget = gameObject;
	}
}
