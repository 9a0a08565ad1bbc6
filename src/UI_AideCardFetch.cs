/*
 * Shows a card for one aide, looked up by key in Create, and offers it either as a new aide or, if
 * the player already owns it, as a sole gain. Refresh fills the portrait, name, texts and rank
 * stars, then shows either the sale or the fetch panel. A click applies the matching reward and
 * leaves.
 */
using UnityEngine;

public class UI_AideCardFetch : DialogBase
{
    public UITexture UITexAide;
    public UILabel UILabelAideName;
    public UILabel UILabelAideDesc;
    public UILabel UILabelAideSkill;
    public GameObject[] RootStars;

    public GameObject RootFetch;
    public GameObject RootSale;
    public UILabel UILabelSaleSole;
    public UILabel UILabelSaleMsg;
    public UILabel UILabelFetchMsg;
    AideDB.Aide m_aide = null;
    public AideDB.Aide Aide { get { return m_aide; } }
    public void Create(string k)
    {
        m_aide = AideDB.Instance.GetAide(k);

        Refresh();
        Enter(0);
    }
    public override void Update()
    {
        base.Update();
    }
    public void Refresh()
    {
        UITexAide.mainTexture = (Texture)Resources.Load("Aide/" + Aide.TextureKey);
        UITexAide.MakePixelPerfect();

        UILabelAideName.text = Localization.instance.Get("Aide_" + Aide.Key);
        // The colour tables are indexed by Rank + 1, so a rank-1 aide uses entry 2.
        UILabelAideName.color = Common.ColorQA[Aide.Rank + 1];

        // The description and skill labels are filled only when they are assigned on this dialog.
        if (UILabelAideDesc != null)
        {
            UILabelAideDesc.text = Localization.instance.Get("Aide_Desc_" + Aide.Key);
        }
        if (UILabelAideSkill != null)
        {
            UILabelAideSkill.text = Localization.instance.Get("Aide_Skill_" + Aide.Key);
        }
        // Only one star root is shown, at index Rank - 1; for rank 3 that is RootStars[2].
        for(int i = 0; i < RootStars.Length; ++i)
        {
            RootStars[i].gameObject.SetActive(i == Aide.Rank-1);
        }

        // OnClick branches on the same ownership test, so the panel shown matches the reward a
        // click gives as long as ownership does not change in between.
        if(PlayerInfo.Instance.AideInfos.ContainsKey(m_aide.Key))
        {
            RootSale.SetActive(true);
            RootFetch.SetActive(false);

            UILabelSaleSole.text = Common.ColorStrQA[m_aide.Rank+1] + StringHelper.ParseKeyString(Localization.instance.Get("Aide_Gain_SoleValue"),AideCfg.Inst.AideFetchGainSole.ToString()) + "[-]";
            UILabelSaleMsg.text = Localization.instance.Get("Aide_Gain_Sale");
        }
        else
        {
            RootSale.SetActive(false);
            RootFetch.SetActive(true);

            UILabelFetchMsg.text = StringHelper.ParseKeyString(Localization.instance.Get("Aide_Gain_Rank_2"),Common.ColorStrQA[m_aide.Rank+1] + Localization.instance.Get("Aide_"+m_aide.Key) + "[-]");
        }
    }
    void OnClick()
    {
        if(PlayerInfo.Instance.AideInfos.ContainsKey(m_aide.Key))
        {
            // An owned aide adds the configured AideFetchGainSole amount instead of being added
            // again.
            PlayerInfo.Instance.IncreAideSole(m_aide.Key,AideCfg.Inst.AideFetchGainSole);
        }
        else
        {
            PlayerInfo.Instance.AddAide(m_aide.Key);
        }

        Leave();
    }
}
