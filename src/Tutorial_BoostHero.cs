/*
 * Walks the player through hero boosting once it unlocks. It highlights the hero button, then
 * masks an area of the next dialog with a lasting hint. It closes that hint when another dialog
 * opens, and after the first ball power change it moves the highlight to the world button. Each
 * handler unsubscribes itself before or after subscribing the next, so the steps fire only in this
 * order. OnDestroy removes every handler in case the chain stops midway.
 */
using UnityEngine;

public class Tutorial_BoostHero : TutorialBase
{
    private UI_MsgBox m_msg_box;

    public Tutorial_BoostHero()
    { }

	// Use this for initialization
	void Start ()
    {
        // Players who already have the unlock skip the tutorial, because the object disables
        // itself.
        if ( !PlayerInfo.Instance.IsBoostHeroUnlock )
        {
            PlayerInfo.OnHeroBoostUnlock += new PlayerInfo.DgtHeroBoostUnlock( OnBoostUnlock );
        }
        else
        {
            this.gameObject.SetActive( false );
        }
	}
	
    void OnDestroy()
    {
        PlayerInfo.OnHeroBoostUnlock -= new PlayerInfo.DgtHeroBoostUnlock( OnBoostUnlock );
        DialogBase.OnStaticEnter -= OnDialogGrowEnter;
        DialogBase.OnStaticEnter -= OnDialogGrowConfirmEnter;
        PlayerInfo.OnBallPower -= OnBallPower;
    }

    // Update is called once per frame
	void Update () {
	
	}

    void OnBoostUnlock()
    {
        Common.Instance.EnableMask( BottomColumn.Instance.UIBtnMsgHero.GetComponentInChildren<UIButton>(), Color.black, 0.5f, null );
        DialogBase.OnStaticEnter += OnDialogGrowEnter;
    }

    void OnDialogGrowEnter( DialogBase dlg )
    {
        DialogBase.OnStaticEnter -= OnDialogGrowEnter;
        Common.Instance.EnableMask( new Vector3( 0, 25, 0 ), new Vector3( 640, 700 ), Color.black, 0, false, null );
        // The float.MaxValue duration keeps the hint up until OnDialogGrowConfirmEnter calls Leave
        // on it.
        m_msg_box = Common.Instance.MsgBox( Localization.instance.Get( "Tutorial_SelectBoostHero" ), float.MaxValue );
        DialogBase.OnStaticEnter += OnDialogGrowConfirmEnter;

        // Subscribed here rather than at unlock, so only a power change made after the dialog
        // opened ends the tutorial.
        PlayerInfo.OnBallPower += OnBallPower;
    }

    void OnDialogGrowConfirmEnter( DialogBase dlg )
    {
        DialogBase.OnStaticEnter -= OnDialogGrowConfirmEnter;
        if ( m_msg_box != null )
        {
            m_msg_box.GetComponent<UI_MsgBox>().Leave();
            m_msg_box = null;
        }
    }

    void OnBallPower( Ball.BallMode bm, int idx, float prev, float curt )
    {
        PlayerInfo.OnBallPower -= OnBallPower;
        Common.Instance.DisableMask();
        Common.Instance.EnableMask( BottomColumn.Instance.UIBtnMsgWorld.GetComponent<UIButton>(), Color.black, 0.5f, null );
    }
}
