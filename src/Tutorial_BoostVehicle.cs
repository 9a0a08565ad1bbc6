/*
 * Walks the player through vehicle boosting after it unlocks. It highlights the vehicle button,
 * then masks an area of the next dialog with a lasting hint that closes when a further dialog
 * opens. After the first vehicle power-up it moves the highlight to the world button. Every step
 * unsubscribes itself, so the sequence runs once per unlock event.
 */
using UnityEngine;

public class Tutorial_BoostVehicle : TutorialBase
{
    private UI_MsgBox m_msg_box;

    public Tutorial_BoostVehicle()
    { }

	// Use this for initialization
	void Start ()
    {
        // There is no saved-progress check here, so the handler is registered every time the
        // component starts.
        PlayerInfo.OnVehicleBoostUnlock += new PlayerInfo.DgtVehicleBoostUnlock( OnBoostUnlock );
	}
	
    void OnDestroy()
    {
        // Only the unlock handler is removed here; handlers added later in the chain stay
        // registered if the object goes away midway.
        PlayerInfo.OnVehicleBoostUnlock -= new PlayerInfo.DgtVehicleBoostUnlock( OnBoostUnlock );
    }

    // Update is called once per frame
	void Update () {
	
	}

    void OnBoostUnlock()
    {
        Common.Instance.EnableMask( BottomColumn.Instance.UIBtnMsgVehicle.GetComponentInChildren<UIButton>(), Color.black, 0.5f, null );
        DialogBase.OnStaticEnter += OnDialogBoostEnter;
    }

    void OnDialogBoostEnter( DialogBase dlg )
    {
        DialogBase.OnStaticEnter -= OnDialogBoostEnter;
        Common.Instance.EnableMask( new Vector3( 0, 25, 0 ), new Vector3( 640, 700 ), Color.black, 0, false, null );
        // Stays open until OnDialogBoostConfirmEnter closes it.
        m_msg_box = Common.Instance.MsgBox( Localization.instance.Get( "Tutorial_SelectBoostVehicle" ), float.MaxValue );
        DialogBase.OnStaticEnter += OnDialogBoostConfirmEnter;

        PlayerInfo.OnVehiclePowerup += OnVehiclePowerup;
    }

    void OnDialogBoostConfirmEnter( DialogBase dlg )
    {
        DialogBase.OnStaticEnter -= OnDialogBoostConfirmEnter;
        if ( m_msg_box != null )
        {
            m_msg_box.GetComponent<UI_MsgBox>().Leave();
            m_msg_box = null;
        }
    }

    void OnVehiclePowerup( string key, int idx, float prev, float curt )
    {
        PlayerInfo.OnVehiclePowerup -= OnVehiclePowerup;
        // Drops the dialog-area mask before highlighting the world button.
        Common.Instance.DisableMask();
        Common.Instance.EnableMask( BottomColumn.Instance.UIBtnMsgWorld.GetComponent<UIButton>(), Color.black, 0.5f, null );
    }
}
