/*
 * Leads the player through getting and boosting an aide after aide boost unlocks. It highlights
 * the aide button, masks the active button in the gain dialog, then points to the aide list after
 * a fetch. In the boost dialog it masks the boost button and waits for a PlayerInfo fetch and an
 * inject-finish event. A final full mask with a message opens the THD city on click. Each handler
 * unsubscribes itself before subscribing the next, so the chain moves only forward.
 */
using UnityEngine;

public class Tutorial_FetchAide : TutorialBase
{
    private GameObject m_msg_box;

    public Tutorial_FetchAide()
    { }

	// Use this for initialization
	void Start ()
    {
        // There is no saved-progress check, so the chain can start on any aide boost unlock event.
        PlayerInfo.OnAideBoostUnlock  += new PlayerInfo.DgtAideBoostUnlock( OnAideBoostUnlock );
	}
	
    void OnDestroy()
    {
        PlayerInfo.OnAideBoostUnlock -= new PlayerInfo.DgtAideBoostUnlock( OnAideBoostUnlock );
    }

    // Update is called once per frame
	void Update () 
    {
	
	}

    void OnAideBoostUnlock()
    {
        Common.Instance.EnableMask( BottomColumn.Instance.UIBtnMsgAide.GetComponentInChildren<UIButton>(), Color.black, 0.5f, null );
        DialogBase.OnStaticEnter += new DialogBase.DgtEnter( OnDialogAideGainEnter );
    }

    void OnDialogAideGainEnter( DialogBase dlg )
    {
        // The handler unsubscribes before the type check, so if another kind of dialog opens first
        // the sequence ends here.
        DialogBase.OnStaticEnter -= OnDialogAideGainEnter;

        DialogAideGain dlg_aide = dlg as DialogAideGain;
        if ( dlg_aide == null )
        {
            return;
        }
        Common.Instance.EnableMask( dlg_aide.UIBtnMsgActive.GetComponentInChildren<UIButton>(), Color.black, 0.5f, Localization.instance.Get( "Tutorial_AideSearch" ) );

        dlg_aide.OnPreClickActive += new DialogAideGain.DgtPreClickActive( OnPreClickActive );
    }

    void OnPreClickActive( DialogAideGain dlg )
    {
        dlg.OnPreClickActive -= OnPreClickActive;

        // The mask is dropped so the activation itself can run; the next step waits for the fetch
        // event on the same dialog.
        Common.Instance.DisableMask();
        dlg.OnAideFetch += new DialogAideGain.DgtAideFetch( OnAideFetch );
    }

    void OnAideFetch( DialogAideGain dlg )
    {
        // This overload takes a DialogAideGain and handles the dialog's own event; the string
        // overload below answers PlayerInfo.
        dlg.OnAideFetch -= OnAideFetch;
        Common.Instance.EnableMask( dlg.UIBtnMsgAideList.GetComponentInChildren<UIButton>(), Color.black, 0.5f, Localization.instance.Get( "Tutorial_GoAideList" ) );
        DialogBase.OnStaticEnter += new DialogBase.DgtEnter( OnAideBoostEnter );
    }

    void OnAideBoostEnter( DialogBase dlg )
    {
        DialogBase.OnStaticEnter -= OnAideBoostEnter;
        DialogAideBoost dlg_boost = dlg as DialogAideBoost;
        if ( dlg_boost == null )
        {
            return;
        }
        Common.Instance.DisableMask();
        Common.Instance.EnableMask( dlg_boost.UIBtnMsgBoost.GetComponentInChildren<UIButton>(), Color.black, 0.5f, Localization.instance.Get( "Tutorial_UnlockAide" ) );
        // The delegate type DgtAideFetch selects the OnAideFetch(string) overload.
        PlayerInfo.OnAideFetch += new PlayerInfo.DgtAideFetch( OnAideFetch );
    }

    void OnAideFetch( string k )
    {
        PlayerInfo.OnAideFetch -= OnAideFetch;
        UI_AideCardInVehicle.OnStaticInjectFinish += new UI_AideCardInVehicle.DgtOnInjectFinish( OnInjectFinish );
    }

    void OnInjectFinish( UI_AideCardInVehicle card )
    {
        UI_AideCardInVehicle.OnStaticInjectFinish -= OnInjectFinish;
        // The full-screen mask carries only the message, and a click on it moves on to the city.
        Common.Instance.EnableMask( Color.black, 0, Localization.instance.Get( "Tutorial_GoAideFight" ) );
        MaskUI.OnStaticClick += OnClickGoAideFight;
    }

    void OnClickGoAideFight()
    {
        MaskUI.OnStaticClick -= OnClickGoAideFight;
        Common.Instance.DisableMask();
        // Looks the city up by the same "THD" key that the level tutorials check as a parent key.
        SceneWorld.Instance.ShowCity( WorldDB.Instance.FindCityByKey( "THD" ) );
    }
}
