/*
 * A pop-up that shows a vehicle's skill icon and description. Create fills it in, points both
 * buttons at the close handler and plays the enter tweens. Closing plays the leave tweens and
 * destroys the pop-up when the first leave tween's duration has passed.
 */
using UnityEngine;

public class VehicleSkillConfirm : MonoBehaviour
{
#region Events
    public delegate void DgtGrowUp();
    public DgtGrowUp OnGrowUp;
#endregion

    VehicleDB.Vehicle VehicleProto;
    public UISprite UISpriteSkillIcon;
    public UILabel UILabelDescHead;
    public UILabel UILabelDescBody;
    public UIButtonMessage UIBtnMsgGrowYes;
    public UIButtonMessage UIBtnMsgGrowClose;
    public UITweener[] TweenEnter;
    public UITweener[] TweenLeave;

    // Use this for initialization
    public void Create(VehicleDB.Vehicle vehicle)
    {
        VehicleProto = vehicle;

        UpdateState();

        UIBtnMsgGrowYes.target = this.gameObject;
        // The confirm button only closes the pop-up as well, so this dialog changes no state.
        UIBtnMsgGrowYes.functionName = "OnClickClose";
        UIBtnMsgGrowClose.target = this.gameObject;
        UIBtnMsgGrowClose.functionName = "OnClickClose";

        foreach ( var tw in TweenEnter )
        {
            tw.enabled = true;
            tw.Reset();
            tw.Play(true);
        }
    }
	
	// Update is called once per frame
	void Update()
    {
	
	}

    void UpdateState()
    {
        var desc = VehicleDB.GetSkillDescrib(VehicleProto);
        UILabelDescBody.text = desc;               

        UISpriteSkillIcon.spriteName = "Skill_" + VehicleProto.Key;
    }

    void OnClickClose()
    {
        foreach ( var tw in TweenLeave )
        {
            tw.enabled = true;
            tw.Reset();
            tw.Play(true);
        }
        // This needs at least one leave tween, whose duration sets when the object is destroyed.
        DestroyObject(this.gameObject, TweenLeave[0].duration);
    }
}
