/*
 * Timed message box. Create sets the text and duration and makes the previous instance leave, so
 * the static m_inst_prev allows one box at a time. Update counts time and calls Leave once the
 * duration passes; a negative duration turns off the automatic close.
 */
using UnityEngine;

public class UI_MsgBox : DialogBase
{
	public UILabel UILabelMsg;
	public GameObject RootOffset;	// ~y
	public int RootOffsetUnit;

	static UI_MsgBox m_inst_prev = null;

	float m_time;
	float m_counter;

	public void Create(string key, float t = 3.0f)
	{
		m_time = t;
		if (m_inst_prev != null)
		{
			m_inst_prev.Leave();
		}
		m_inst_prev = this;
		UILabelMsg.text = key;
	}

	void OnDestroy()
	{

	}

	public override void Update()
	{
		base.Update();
		if (m_time >= 0)
		{
			m_counter += Time.deltaTime;
			if (m_counter >= m_time)
			{
				if (!IsDoingLeave)
				{
					Leave();
				}
				// Setting -1 stops the check after the first time it fires.
				m_time = -1f;
			}
		}
	}

	public override float Leave()
	{
		return base.Leave();
	}
}
