/*
 * Runs the entry point to the combine screen and flashes a hint while a combine is available. The
 * hint, the tap and the availability check all depend on the "DJS" city's "Boss" level being
 * cleared. The hint is refreshed at start and again on each stuff update whose key contains the
 * boost stuff string, until the object is destroyed.
 */
using UnityEngine;
using System;

public class ItemMagicStore : MonoBehaviour
{
    public GameObject PrefabConfirm;
    public UITweener[] TweenFlash;
    public GameObject RootHint;

    #region MB
    void Start()
    {
        // The entry is hidden until that boss level is cleared. Refresh and the stuff-update
        // subscription still run.
        if (PlayerInfo.Instance.GetLevelClearMask("DJS", "Boss") == 0) {
            gameObject.SetActive(false);
        }

        Refresh();

        PlayerInfo.OnStuffUpdate += OnStuffUpdate;
    }

    /// <summary>
    /// The handler is removed here so the static event keeps no reference to a destroyed object.
    /// </summary>
    void OnDestroy()
    {
        PlayerInfo.OnStuffUpdate -= OnStuffUpdate;
    }

    void Update()
    {

    }
    #endregion

    #region Event
    void Refresh()
    {
        bool hasMagic = HasMagic;
        if (RootHint != null) RootHint.SetActive(hasMagic);
        foreach (UITweener tw in TweenFlash) tw.enabled = hasMagic;
    }

    void OnClick()
    {
        if (PlayerInfo.Instance.GetLevelClearMask("DJS", "Boss") != 0) {
            int cid = GetCombinMinRank();
            // When no rank qualifies, the screen opens at rank 2.
            if (cid <= 0) cid = 2; //至少2

            SceneWorld.Instance.ShowCombin(cid);
        }
        else {
            // The message is filled with the opening city's one-based position and its localized
            // name, and it stays up for 3 seconds.
            string msg = StringHelper.ParseKeyString(Localization.instance.Get("UI_NoOpen_Tower"), (WorldDB.Instance.FindCityIndexByKey(WorldDB.CombinOpenCity) + 1).ToString(), Localization.instance.Get("City_" + WorldDB.CombinOpenCity));
            Common.Instance.MsgBox(msg, 3);
        }
    }

    void OnStuffUpdate(string key)
    {
        if (key.Contains(PartnerDB.BoostStuffStr)) {
            Refresh();
        }
    }
    #endregion

    #region Util
    /// <summary>
    /// Returns a one-based rank for the first boost stuff index, below the lowest owned ball rank,
    /// that has at least 3 items. Otherwise it returns -1. For example, ranks {3, 5} give a minimum
    /// of 3, so indices 0 to 2 are checked, and a count of 4 at index 1 returns 2.
    /// </summary>
    int GetCombinMinRank()
    {
        int min_rank = int.MaxValue;
        foreach (int rank in PlayerInfo.Instance.ItemBallRanks) min_rank = Mathf.Min(rank, min_rank);
        foreach (int rank in PlayerInfo.Instance.EffectBallRanks) min_rank = Mathf.Min(rank, min_rank);

        for (int i = 0; i < min_rank; ++i) {
            if (PlayerInfo.Instance.GetStuffCount(PartnerDB.BoostStuffStr, i) >= 3) {
                return i + 1;
            }
        }

        return -1;
    }

    bool HasMagic {
        get {
            if (PlayerInfo.Instance.GetLevelClearMask("DJS", "Boss") == 0) return false;
            if (GetCombinMinRank() > 0) return true;
            return false;
        }
    }
    #endregion
}
