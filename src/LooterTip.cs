/*
 * Fills a loot pop-up. GP types show the "Gold" sprite and CP types the "CP" sprite, and the label
 * shows the value with a plus sign, so 50 becomes "+50".
 */
using UnityEngine;

public class LooterTip : MonoBehaviour {
    public UISprite UISpriteIcon;
    public UILabel UILabelValue;

    public void Create(LooterSign.LootType lt, int v) {
        // Other loot types keep whatever icon the sprite already has.
        switch (lt) {
            case LooterSign.LootType.GP_1:
            case LooterSign.LootType.GP_2:
            case LooterSign.LootType.GP_3:
                if (UISpriteIcon != null) {
                    UISpriteIcon.spriteName = "Gold";
                }
            break;
            case LooterSign.LootType.CP_1:
            case LooterSign.LootType.CP_2:
            case LooterSign.LootType.CP_3:

                if (UISpriteIcon != null) {
                    UISpriteIcon.spriteName = "CP";
                }
                break;
        }
        UILabelValue.text = "+" + v;
    }

    void Update()
    {
    }

}
