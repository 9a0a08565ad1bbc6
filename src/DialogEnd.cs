/*
 * End-screen dialog that rewrites its time label every frame with the current real time. Its
 * evaluate button is wired to open the user board, but it is deactivated in Create.
 */
using UnityEngine;

public class DialogEnd : DialogBase
{
    public UILabel UILabelCurDateTime;
    public UIButtonMessage UIBtnMsgEvaluate;

    public void Create()
    {
        UIBtnMsgEvaluate.gameObject.SetActive(false);
        UIBtnMsgEvaluate.target = gameObject;
        UIBtnMsgEvaluate.functionName = "OnClickEvaluate";
    }

    private void OnDestroy()
    {
    }

    public override void Update()
    {
        UILabelCurDateTime.text = Common.Instance.CurRealTime;
        base.Update();
    }

    private void OnClickEvaluate()
    {
        HTTPServer.Instance.OpenUserBBS();
    }
}
