/*
 * Collects an exchange number from a text input and submits it to the server. The dialog wires its
 * buttons and enters in Start rather than in a Create call.
 */
using UnityEngine;

public class DialogExNum : DialogBase
{
    public UIInput UIInputExNum;
    public UIButtonMessage UIBtnMsgYes;
    public UIButtonMessage UIBtnMsgNo;

    private void Start()
    {
        UIBtnMsgYes.target = gameObject;
        UIBtnMsgYes.functionName = "OnClickYes";
        UIBtnMsgNo.target = gameObject;
        UIBtnMsgNo.functionName = "OnClickNo";
        Enter(0.0f);
    }

    public override void Update()
    {
        base.Update();
    }

    private void OnClickYes()
    {
        // An empty input sends nothing and keeps the dialog open.
        if (UIInputExNum.text == string.Empty)
            return;
        HTTPServer.Instance.SubmitExchangeNum(UIInputExNum.text);
        Leave();
    }

    private void OnClickNo()
    {
        Leave();
    }
}
