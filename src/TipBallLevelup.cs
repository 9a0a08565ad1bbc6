/*
 * Shows a ball level-up message built from the localized name of the ball's partner hero and the
 * ball's new level. It is placed over the vehicle's dial in GUI-anchor space, with z set to 0.
 */
using UnityEngine;

public class TipBallLevelup : MonoBehaviour {
    public UILabel UILabelMsg;

    public void Create(Ball ball) {
        var hero_name = Localization.instance.Get("Hero_Ball_" + PartnerDB.Instance.FindPartnerByBall(ball.ModeSubTypeString).Key);
        UILabelMsg.text = StringHelper.ParseKeyString(Localization.instance.Get("UI_BallLevelup"), hero_name, ball.Level.ToString());
        
        Vector3 vp = GUILayerAnchor.Instance.transform.InverseTransformPoint(Vehicle.Instance.DialHandle.transform.position);
        transform.localPosition = new Vector3(vp.x, vp.y, 0);
    }

    void Update() {
    }
}
