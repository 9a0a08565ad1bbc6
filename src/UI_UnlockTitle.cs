/*
 * Shows the title sprite for the player's current tower level, then leaves after about four
 * seconds of frame time. After that, the counter is reset to float.MinValue so it never passes 4
 * again.
 */
using UnityEngine;

public class UI_UnlockTitle : DialogBase {

	public UISprite UISpriteTitle;

	float m_counter;

	public void Create () {
		
		UISpriteTitle.spriteName = "Title_" + PlayerInfo.Instance.TowerInfos.TowerLevel.ToString ();
		UISpriteTitle.MakePixelPerfect ();

		Enter (0f);
	}

	public override void Update () {
		base.Update ();

		m_counter += Time.deltaTime;
		if (m_counter > 4f) {
			m_counter = float.MinValue;
			Leave();
		}
	}

}
