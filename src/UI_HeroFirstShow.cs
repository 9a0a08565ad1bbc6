/*
 * Shows an introduction card for a partner: portrait, hero name, ball name, ask text, and ball
 * sprites that depend on the ball mode. Create stores the partner, fills the UI, enters, enables
 * the mask and hooks OnClick. OnClick undoes the hook and the mask, leaves, and calls
 * SceneWorld.ShowFightReady(false).
 */
using UnityEngine;

public class UI_HeroFirstShow : DialogBase
{
	PartnerDB.Partner Partner;

	public UILabel UILabelHeroName;
	public UILabel UILabelBallName;
	public UILabel UILabelAsk;
	public UISprite UISpriteBallBG;
	public UISprite UISpriteBallIcon;

	public UITexture UITextureHero;

	public void Create(PartnerDB.Partner partner)
	{
		Partner = partner;

		UpdateState();
		Enter(0f);

		Common.Instance.EnableMask();
		MaskUI.OnStaticClick += OnClick;
	}

	void UpdateState()
	{
		// UI
		UITextureHero.mainTexture = Resources.Load("Hero/" + Partner.Key) as Texture;
		UITextureHero.MakePixelPerfect();
		UILabelAsk.text = Partner.GrowBallDialog;

		// Sprite
		if (Partner.BMode == Ball.BallMode.Item)
		{
			// The background sprite name ends with the player's rank for that ball, so rank 2
			// gives "ball_red_rank2". The icon uses the enum name. Other ball modes leave both
			// sprites unchanged.
			UISpriteBallBG.spriteName = ("ball_red_rank" + PlayerInfo.Instance.ItemBallRanks[(int)Partner.ItemBall]);
			UISpriteBallBG.MakePixelPerfect();
			UISpriteBallIcon.spriteName = Partner.ItemBall.ToString();
			UISpriteBallIcon.MakePixelPerfect();
		}
		else if (Partner.BMode == Ball.BallMode.Effect)
		{
			UISpriteBallBG.spriteName = ("ball_blue_rank" + PlayerInfo.Instance.EffectBallRanks[(int)Partner.EffectBall]);
			UISpriteBallBG.MakePixelPerfect();
			UISpriteBallIcon.spriteName = Partner.EffectBall.ToString();
			UISpriteBallIcon.MakePixelPerfect();
		}

		// Lab
		UILabelHeroName.text = Localization.instance.Get("Hero_" + Partner.Key);
		UILabelBallName.text = Localization.instance.Get("Hero_Ball_" + Partner.Key);
	}

	void OnClick()
	{
		// Unhooking first means one click is handled only once.
		MaskUI.OnStaticClick -= OnClick;
		Common.Instance.DisableMask();

		Leave();
		SceneWorld.Instance.ShowFightReady(false);
	}
}
