/*
 * Dialog announcing a helper shard reward. Create stores the helper and the shard count, fills the
 * card and enters; a click grants that many shards to the player and leaves.
 */
using UnityEngine;

public class UI_AideSoleFetch : DialogBase
{
    public UISprite UISpriteAide;
    public UILabel UILabelAideName;
    public UILabel UILabelAideDesc;
    public UILabel UILabelAideSkill;
    public GameObject[] RootStars;
    public UILabel UILabelFetchMsg;

    private AideDB.Aide m_aide;

    int m_scale = 1;

    public AideDB.Aide Aide { get { return m_aide; } }

    public void Create(string k, int scale)
    {
        m_scale = scale;
        m_aide = AideDB.Instance.GetAide(k);

        Refresh();
        Enter(0f);
    }

    override public void Update()
    {
        base.Update();
    }

    public void Refresh()
    {
        UISpriteAide.spriteName = Aide.TextureKey;
        UISpriteAide.MakePixelPerfect();
        
        UILabelAideName.text = Localization.instance.Get("Aide_" + Aide.Key);
        UILabelAideName.color = Common.ColorQA[1];

        if (UILabelAideDesc != null)
            UILabelAideDesc.text = Localization.instance.Get("Aide_Desc_" + Aide.Key);
        if (UILabelAideSkill != null)
            UILabelAideSkill.text = Localization.instance.Get("Aide_Skill_" + Aide.Key);

        for (int i = 0; i < RootStars.Length; i++)
            RootStars[i].gameObject.SetActive(i == m_aide.Rank - 1);

        // Reuses the name label's text, so the name must be set first. The message receives the
        // localized name and the shard count.
        UILabelFetchMsg.text = StringHelper.ParseKeyString(Localization.instance.Get("UI_SoleFetch"), UILabelAideName.text, m_scale.ToString());

    }

    void OnClick()
    {
        // Clicks while the dialog is already leaving are ignored and grant nothing.
        if (IsDoingLeave)
            return;

        PlayerInfo.Instance.IncreAideSole(m_aide.Key, m_scale);

        Leave();
    }
}
