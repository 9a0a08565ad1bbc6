/*
 * Plays its position tween from the current local position and destroys the object when the tween
 * finishes.
 */
using UnityEngine;

public class FlyTo : MonoBehaviour {

	public TweenPosition	TP;

	void Start () {
		TP.from			= transform.localPosition;

		TP.Reset();
		TP.Play(true);
		TP.onFinished	= OnFinish;
	}
	
	void Update () {
	}

	void OnFinish(UITweener tw)
	{
		DestroyObject(gameObject);
	}
}
