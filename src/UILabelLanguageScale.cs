/*
 * Scales, hides or restores every child UILabel according to the current language, and runs again
 * whenever the language changes. A positive per-language value sets the scale, a negative value
 * hides the labels, and 0 leaves them unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILabelLanguageScale : MonoBehaviour
{
    public int ScaleCn;
    public int ScaleTw;
    public int ScaleJp;
    public int ScaleKr;
    public int ScaleEn;

    /// <summary>
    /// Holds the labels hidden by a negative setting so that a later positive setting can show them
    /// again.
    /// </summary>
    private readonly List<UILabel> m_hidden_labels = new List<UILabel>();

    void Start()
    {
        Localization.OnLanguageChange += OnLanChange;

        FitScale();
    }

    void OnDestroy()
    {
        Localization.OnLanguageChange -= OnLanChange;
    }

    private void FitScale()
    {
        int sl = 0;

        // A language name not listed here leaves sl at 0, so nothing changes. Labels hidden
        // earlier stay hidden.
        if (Localization.instance.currentLanguage == "Chinese") 
        {
            sl = ScaleCn;
        }
        else if(Localization.instance.currentLanguage == "Tradition")
        {
            sl = ScaleTw;
        }
        else if (Localization.instance.currentLanguage == "Japanese")
        {
            sl = ScaleJp;
        }
        else if(Localization.instance.currentLanguage == "Korean")
        {
            sl = ScaleKr;
        }
        else if (Localization.instance.currentLanguage == "English")
        {
            sl = ScaleEn;
        }

        // 缩放
        if (sl > 0)
        {
            // Inactive labels must be reactivated first, because GetComponentsInChildren without
            // true skips inactive objects and would not rescale them.
            foreach (var h in m_hidden_labels)
            {
                if (h != null) h.gameObject.SetActive(true);
            }
            m_hidden_labels.Clear();
            foreach (var p in GetComponentsInChildren<UILabel>())
            {
                // The sign keeps any mirroring: with sl 2, a label at x scale -1 becomes -2. Z is
                // always set to 1.
                p.transform.localScale = new Vector3(sl * Mathf.Sign(p.transform.localScale.x), sl * Mathf.Sign(p.transform.localScale.y), 1);
            }
        }
        else if(sl < 0)
        {
            // Labels that are already hidden are inactive and not returned again, so hiding twice
            // does not add duplicates.
            foreach (var p in GetComponentsInChildren<UILabel>())
            {
                m_hidden_labels.Add(p);
                p.gameObject.SetActive(false);
            }
        }
    }

    void OnLanChange(string k)
    {
        FitScale();
    }

    void Update()
    {
    }
}
