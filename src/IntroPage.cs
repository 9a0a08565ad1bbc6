/*
 * Shows a page that leaves after StayTime seconds or on click, counting only while no enter or
 * leave animation runs.
 */
using UnityEngine;

public class IntroPage : DialogBase {

	public float	StayTime	= 4.0f;

	private float	m_counter	= 0.0f;

	void Start () {
		Enter(0.0f);
	}

	public override void Update()
	{
		base.Update();

		if(IsDoingEnter == false && IsDoingLeave == false)
		{
			m_counter	+= Time.deltaTime;
			if(m_counter > StayTime)
			{
				m_counter	= 0.0f;
				Leave();
			}
		}
	}

	void OnClick()
	{
		if(IsDoingEnter == false && IsDoingLeave == false)
		{
			Leave();
		}
	}
}
