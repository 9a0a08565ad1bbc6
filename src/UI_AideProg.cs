/*
 * Progress widget: ProgValue is clamped to 0–1 and copied into the sprite fill, and Title selects
 * the sprite named Title_ followed by the number.
 */
using UnityEngine;


public class UI_AideProg : MonoBehaviour
{
    public UISprite UISpriteProgValue;
    public UISprite UISpriteTitle;

    private float m_prog_value;
    private int m_title;

    public void Create(Aide aide)
    {
    }

    public float ProgValue { get { return m_prog_value; } set { m_prog_value = Mathf.Clamp01(value); UISpriteProgValue.fillAmount = m_prog_value; } }
    public int Title { get { return m_title; } set { m_title = value; UISpriteTitle.spriteName = "Title_" + m_title.ToString(); UISpriteTitle.MakePixelPerfect(); } }

}
