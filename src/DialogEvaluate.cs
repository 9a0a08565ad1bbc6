/*
 * Asks the player to evaluate the game and keeps the live instance in a static field between Awake
 * and OnDestroy. Yes hides the world view, opens the user board and stores a version-keyed flag.
 * No only hides the world view.
 */
using UnityEngine;

public class DialogEvaluate : DialogBase
{
    public static DialogEvaluate Instance;

    public UIButtonMessage UIBtnMsgYes;
    public UIButtonMessage UIBtnMsgNo;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void Create()
    {
        UIBtnMsgYes.target = gameObject;
        UIBtnMsgYes.functionName = "OnClickYes";
        UIBtnMsgNo.target = gameObject;
        UIBtnMsgNo.functionName = "OnClickNo";
    }

    public override void Update()
    {
        base.Update();
    }

    void OnClickYes()
    {
        SceneWorld.Instance.ShowWorld(false);
        HTTPServer.Instance.OpenUserBBS();
        // The flag key includes the game version, so each version has its own stored value.
        PlayerPrefs.SetInt("Eva_" + HTTPServer.GAME_VERSION, 1);
    }

    void OnClickNo()
    {
        SceneWorld.Instance.ShowWorld(false);
    }
}
