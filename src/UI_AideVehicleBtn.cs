/*
 * Vehicle selector button. Create stores the key and the owning DialogAideBoost and sets the icon;
 * a click asks that dialog to switch to this vehicle, and Selected swaps the background sprite.
 */
using UnityEngine;


public class UI_AideVehicleBtn : MonoBehaviour
{
    public UISprite UISpriteIcon;
    public UISprite UISpriteBG;

    private DialogAideBoost m_dlg;

    private string m_key;
    public string Key { get { return m_key; } }

    private bool m_selected;
    public bool Selected
    {
        get { return m_selected; }
        set
        {
            m_selected = value;
            UISpriteBG.spriteName = m_selected ? "AideBG_2" : "AideBG_1";
        }
    }

    public void Create(DialogAideBoost dlg, string vk)
    {
        m_key = vk;
        m_dlg = dlg;
        UISpriteIcon.spriteName = "Icon_" + vk;
    }

    void Update()
    {
    }

    void OnClick()
    {
        m_dlg.SwitchVehicle(m_key);
    }
}
