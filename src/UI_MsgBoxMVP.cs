/*
 * Shows a hero portrait together with a ball's back and icon sprites. Create loads the portrait
 * from Resources under "Hero/" using the partner key matched to the ball's subtype, and plays the
 * entry clip. When UITweenLife finishes, OnLeave is raised with this instance so the owner can
 * respond.
 */
using UnityEngine;

public class UI_MsgBoxMVP : MonoBehaviour {

	public delegate void DgtLeave(UI_MsgBoxMVP self);

	public DgtLeave OnLeave;

	public UITexture UITextureHero;
	public UISprite UISpriteBallBG;
	public UISprite UISpriteBallIcon;

	public AudioClip AudioClipEnter;

	public UITweener UITweenLife;
	
	public void Create (Ball ball) {
		
		UITextureHero.mainTexture = (Texture)Resources.Load ("Hero/"+PartnerDB.Instance.FindPartnerByBall (ball.ModeSubTypeString).Key);
		UISpriteBallBG.spriteName = ball.UISpriteBack.spriteName;
		UISpriteBallBG.MakePixelPerfect ();
		UISpriteBallIcon.spriteName = ball.UISpriteIcon.spriteName;
		UISpriteBallIcon.MakePixelPerfect ();
		
		// Must be set before the tween ends, otherwise OnLeaveFinish is never called and OnLeave
		// never fires.
		UITweenLife.onFinished = OnLeaveFinish;
		
		if (AudioClipEnter != null)
			AudioManager.Instance.Play (AudioClipEnter);
		
	}

	void OnDestroy () {
	
	}

	void OnLeaveFinish (UITweener tw) {
		
		if (OnLeave != null)
			OnLeave (this);
		
	}

	// Update is called once per frame
	void Update () {
		

	
	}
}
