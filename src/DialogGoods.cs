/*
 * Shows the goods shop as a grid of item widgets, one per entry in the player's goods list, with
 * the prefab picked by goods type. Create wires the close and refresh buttons, runs the goods
 * refresh check and builds the grid. A forced refresh goes through a spend confirmation. On
 * confirm, it raises the refresh count, regenerates the goods and rebuilds the grid from scratch.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogGoods : DialogBase
{
    public GameObject PrefabConfirm, PrefabItemBallStuff, PrefabItemVehicleBuff, PrefabItemExchange,
        RootItem;
    public UILabel UILabelNextMsg;
    public UIButtonMessage UIBtnMsgClose, UIBtnMsgRefresh;

    /// <summary>
    /// Column and row spacing of the grid in local units.
    /// </summary>
    public int ItemX = 150;
    public int ItemY = 150;
    
    private List<ItemGoods> m_items = new List<ItemGoods>();

    public void Create()
    {
        Enter(0.0f);
        UIBtnMsgClose.target = gameObject;
        UIBtnMsgClose.functionName = "OnClickClose";
        UIBtnMsgRefresh.target = gameObject;
        UIBtnMsgRefresh.functionName = "OnClickForceRefresh";

        PlayerInfo.Instance.CheckRefreshGoods();
        Refresh();
    }

    private void OnDestroy()
    {
    }

    public override void Update()
    {
        base.Update();
        UILabelNextMsg.text = Localization.instance.Get("UI_RefreshTime_Goods");
    }

    private void Refresh()
    {
        // Old widgets are destroyed and the list cleared before rebuilding, so repeated refreshes
        // do not stack items.
        for (int i = 0; i < m_items.Count; i++)
            DestroyObject(m_items[i].gameObject);
        m_items.Clear();
        for (int i = 0; i < PlayerInfo.Instance.GoodsInfos.Items.Count; i++)
        {
            PlayerInfo.GoodsItem item = PlayerInfo.Instance.GoodsInfos.Items[i];
            GameObject PG = null;
            // A goods type other than these three leaves PG null, and that null is passed on to
            // CreateObject.
            switch (item.GT)
            {
                case PlayerInfo.GoodsType.BallStuff:
                    PG = PrefabItemBallStuff;
                    break;

                case PlayerInfo.GoodsType.VehicleBuff:
                    PG = PrefabItemVehicleBuff;
                    break;

                case PlayerInfo.GoodsType.Exchange:
                    PG = PrefabItemExchange;
                    break;
            }
            GameObject go = Common.CreateObject(PG, RootItem);
            // Items fill rows of three going downward. Index 4 lands in column 1 of row 1, at
            // (150, -150) with the default spacing.
            go.transform.localPosition = new Vector3((i % 3) * ItemX, (-(i / 3)) * ItemY, 0f);
            go.GetComponent<ItemGoods>().Create(item, i, this);
            m_items.Add(go.GetComponent<ItemGoods>());
        }
    }

    private int GetSpendRefresh()
    {
        return LocalDataProvoider.GetSecretRefreshSpend();
    }

    private void OnClickClose()
    {
        Leave();
    }

    private void OnClickForceRefresh()
    {
        // The number shown is the refreshes left, clamped at 0. A limit of 3 with 1 used shows 2,
        // and a limit of 0 with 1 used shows 0 rather than -1.
        string SpendConfirm = StringHelper.ParseKeyString(Localization.instance.Get("UI_Goods_RefConfirm"), Mathf.Max(0, PlayerInfo.Instance.GoodsRefreshCount - PlayerInfo.Instance.GoodsInfos.RefreshCount).ToString());
        GameObject dlg = Common.CreateObject(PrefabConfirm, gameObject);
        dlg.GetComponent<UI_SpendConfirm>().Create(SpendConfirm, "CP", GetSpendRefresh());
        dlg.GetComponent<UI_SpendConfirm>().OnConfirm = OnRefreshConfirm;
    }

    private void OnRefreshConfirm()
    {
        // The count is raised before the goods are regenerated, and Refresh then rebuilds the grid
        // from the new list.
        PlayerInfo.Instance.SetGoodsRefreshCount(PlayerInfo.Instance.GoodsInfos.RefreshCount + 1);
        PlayerInfo.Instance.RefreshGoods();
        Refresh();
    }
}
