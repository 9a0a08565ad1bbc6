/*
 * Shows one wheel head as an icon, background and rank star, and stores the aide and scale that
 * the wheel reads back. Leave plays exit tweens and destroys the object when the first one's
 * duration ends.
 */
using UnityEngine;


public class DialogAideGainHead : MonoBehaviour
{
    public UISprite UISpriteIcon;
    public UISprite UISpriteBG;
    public GameObject[] RootStar;

    public UITweener[] TweenEnter;
    public UITweener[] TweenLeave;
    
    private AideDB.Aide m_aide;
    public AideDB.Aide Aide
    {
        get { return m_aide; }
    }

    private int m_scale;
    public int Scale
    {
        get { return m_scale; }
    }

    public void Create(AideDB.Aide aide, int scale)
    {
        m_aide = aide;
        m_scale = scale;
        // 根据超能的贴图名设置图标
        UISpriteIcon.spriteName = aide.TextureKey;
        UISpriteIcon.MakePixelPerfect();

        UISpriteBG.spriteName = "AideBG_0";
        UISpriteBG.MakePixelPerfect();
        for (int i = 0; i < RootStar.Length; ++i)
        {
            // Exactly one star is shown, at index Rank - 1. Rank 1 lights the first star, and rank
            // 0 lights none.
            RootStar[i].SetActive(i == aide.Rank - 1);
        }
    }

    void Update()
    {

    }

    public void Enter()
    {
        foreach (UITweener tw in TweenEnter)
        {
            tw.Play(true);
            tw.Reset();
        }
    }

    public void Leave()
    {
        foreach (UITweener tw in TweenLeave)
        {
            tw.Play(true);
            tw.Reset();
        }

        GameObject.DestroyObject(this.gameObject, TweenLeave[0].duration);
    }
}
