/*
 * Fight start banner. Start shows the requirement text and logo for the current level mode, then
 * calls Enter. Update counts up from 0 and calls Leave once after 2 seconds.
 */
using UnityEngine;

public class UI_MsgFightStart : DialogBase {

	private float m_counter_life;

	public UILabel UILabelRQ;
	public UISprite UISpriteLogo;

	// Use this for initialization
	void Start () {

		string RQ_text = Localization.instance.Get("Fight_RQ_"+PlayerInfo.Instance.CurLevel.Mode);
		UILabelRQ.text = RQ_text;

		UISpriteLogo.spriteName = "Logo"+PlayerInfo.Instance.CurLevel.Mode;
		UISpriteLogo.MakePixelPerfect ();

		Enter();
	}
	
	// Update is called once per frame
	public override void Update () {

		base.Update ();

		if (m_counter_life >= 0) {

			m_counter_life += Time.deltaTime;
			if (m_counter_life > 2f){

				// A negative value stops the timer check, so Leave is called exactly once.
				m_counter_life = -1;
				

				Leave();

			}

		}

	}


}
