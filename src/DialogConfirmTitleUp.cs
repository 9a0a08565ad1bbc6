/*
 * Announces a new title rank. The title text fills the rank's localized name into a localized
 * template, the icon uses the sprite Title_ plus the rank, and an OnClick message to this object
 * closes the dialog.
 */
using UnityEngine;

public class DialogConfirmTitleUp : DialogBase
{
    public UILabel UILabelTitle;
    public UISprite UISpriteIcon;

    public void Create(int rank)
    {
        UILabelTitle.text = StringHelper.ParseKeyString(Localization.instance.Get("UI_TitleUp"), Localization.instance.Get("Title_" + rank));
        UISpriteIcon.spriteName = "Title_" + rank;
        UISpriteIcon.MakePixelPerfect();
        Enter(0f);
    }

    public override void Update()
    {
        base.Update();
    }

    private void OnClick()
    {
        Leave();
    }
}
