/*
 * Drives the fight's pause button. A click shows or hides the pause dialog depending on whether it
 * exists, and the icon reads "Play" while time is stopped.
 */
using UnityEngine;

public class ProgressControl : MonoBehaviour {
    public static ProgressControl Instance;

    public UIButtonMessage UIBtnMsgPause;
    public UISprite UISpritePause;

    void Awake() {
        Instance = this;
    }

    void OnDestroy() {
        Instance = null;
    }

    void Start() {
        UIBtnMsgPause.target = gameObject;
        // UIButtonMessage calls the method by this name, so renaming OnPauseClick breaks the
        // button.
        UIBtnMsgPause.functionName = "OnPauseClick";
    }

    void Update() {
        UISpritePause.spriteName = (Time.timeScale == 0 ? "Play" : "Pause");
    }

    void OnPauseClick() {
        if (FightGenerator.Instance.MsgBoxPause == null)
        {
            FightGenerator.Instance.ShowDialogPause();
        } else {
            FightGenerator.Instance.HideDialogPause();
        }
    }
}
