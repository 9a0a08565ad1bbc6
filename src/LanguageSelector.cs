/*
 * Fills the popup with the names of the language assets, selects the current language, and sets
 * Localization's language when the popup reports a choice.
 */
using UnityEngine;

/// <summary>
/// Language selection script -- put this on the UIPopupList object.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
public class LanguageSelector : MonoBehaviour
{
    UIPopupList mList;

    void Start ()
    {
        mList = GetComponent<UIPopupList>();
        UpdateList();
        mList.eventReceiver = gameObject;
        mList.functionName = "OnLanguageSelection";
    }

    void UpdateList()
    {
        if (Localization.instance != null && Localization.instance.languages != null)
        {
            // The items are cleared first so the list is rebuilt rather than extended, and null
            // assets are skipped.
            mList.items.Clear();

            for (int i = 0, imax = Localization.instance.languages.Length; i < imax; ++i)
            {
                TextAsset asset = Localization.instance.languages[i];
                if (asset != null) mList.items.Add(asset.name);
            }
            mList.selection = Localization.instance.currentLanguage;
        }
    }

    void OnLanguageSelection (string language)
    {
        if (Localization.instance != null) Localization.instance.currentLanguage = language;
    }
}
