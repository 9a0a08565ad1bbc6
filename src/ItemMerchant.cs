/*
 * Shows the merchant entry once the "THD" city's "Boss" level is cleared. It flashes a hint when
 * the goods refresh timer has run out, and a tap opens the goods dialog.
 */
using UnityEngine;

public class ItemMerchant : MonoBehaviour
{
    public GameObject PrefabGoods;
    public UITweener[] TweenFlash;
    public GameObject RootHint;

    #region MB
    void Start()
    {
        if (PlayerInfo.Instance.GetLevelClearMask("THD", "Boss") == 0) {
            gameObject.SetActive(false);
        }
        else {
            Refresh();
        }
    }

    void Update()
    {

    }
    #endregion

    #region Event
    void Refresh()
    {
        bool hasNewGoods = HasNewGoods;
        if (RootHint != null) RootHint.SetActive(hasNewGoods);
        foreach (UITweener tw in TweenFlash) tw.enabled = hasNewGoods;
    }

    void OnClick()
    {
        Refresh();
        // This stores the "MerchantNew" preference as 1 before the dialog opens.
        PlayerPrefs.SetInt("MerchantNew", 1);
        ShowGoods();
    }
    #endregion

    #region Util
    void ShowGoods()
    {
        // The dialog is placed under the world scene's current content, then initialized with
        // Create.
        GameObject obj = Common.CreateObject(PrefabGoods, SceneWorld.Instance.CurContent.gameObject);
        obj.GetComponent<DialogGoods>().Create();
    }

    bool HasNewGoods {
        get {
            return (PlayerInfo.Instance.GoodsInfos.RefreshRemainSec <= 0);
        }
    }
    #endregion
}
