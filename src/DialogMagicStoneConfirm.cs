/*
 * Offers a one-time magic stone take that restores strength to its maximum. The take button shows
 * only while the take count is 0. Taking sets the count to 1, sets RemainStr to MaxStr and closes
 * the dialog. Once the count is 1, the message switches to the none-left text.
 */
using UnityEngine;

public class DialogMagicStoneConfirm : DialogBase
{
    public UILabel UILabelMsg;
    public UIButtonMessage UIBtnMsgTake, UIBtnMsgCancel;

    public void Create()
    {
        Enter(0.0f);
        UIBtnMsgTake.gameObject.SetActive(PlayerInfo.Instance.MagicStoneInfos.TakeCount == 0);
        UIBtnMsgTake.target = gameObject;
        UIBtnMsgTake.functionName = "OnClickTake";
        UIBtnMsgCancel.target = gameObject;
        UIBtnMsgCancel.functionName = "OnClickCancel";
        Refresh();
    }

    private void OnDestroy()
    {
    }

    public override void Update()
    {
        base.Update();
    }

    private void Refresh()
    {
        if (PlayerInfo.Instance.MagicStoneInfos.TakeCount == 1)
            UILabelMsg.text = Localization.instance.Get("UI_MagicStone_None");
        else
            UILabelMsg.text = Localization.instance.Get("UI_MagicStone_Confirm");
    }

    private void OnClickCancel()
    {
        Leave();
    }

    private void OnClickTake()
    {
        PlayerInfo.Instance.SetMagicStoneTakeCount(1);
        PlayerInfo.Instance.RemainStr = PlayerInfo.Instance.MaxStr;
        Refresh();
        Leave();
    }
}
