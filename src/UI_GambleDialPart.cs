/*
 * Stores one dial segment's vehicle key and multiplier, and shows them as that key's skill sprite
 * and an "X n" label.
 */
using UnityEngine;

public class UI_GambleDialPart : MonoBehaviour
{
    public UISprite UISpriteIcon;
    public UILabel UILabelBias;

    public string Key;
    public int Bias;

    public void Create(string k, int b)
    {
        Key = k;
        Bias = b;

        UISpriteIcon.spriteName = "Skill_" + k;
        UISpriteIcon.MakePixelPerfect();

        UILabelBias.text = "X " + b;
    }

	void Update()
    {

    }
}
