/*
 * Scripts a crit-skill lesson for level "01" under parent "THD". The first batch turns the crit
 * skill off. The fifth batch fills morale to 100 and starts a timer, and 2.5 seconds later Update
 * pauses the game and masks the crit button. Using the skill during that pause lifts the pause and
 * disables the tutorial. Until the lesson's flag is saved, every fight on other levels sets the
 * vehicle's morale gain to zero.
 */
using UnityEngine;

public class Tutorial_Crit : TutorialBase
{
    public Tutorial_Crit()
    {}

    private bool m_is_trigger = false;
    /// <summary>
    /// Seconds since the fifth batch began. It is set to float.MinValue once it fires, so the
    /// 2.5-second test cannot pass again.
    /// </summary>
    private float m_counter_trigger = 0;

	// Use this for initialization
	void Start () 
    {
        if ( PlayerPrefs.GetInt( "Tutorial_Crit", 0 ) == 0 )
        {
            SpawnPoint.OnStaticBatchStart += new SpawnPoint.DgtBatchStart( OnBatchStart );
            Vehicle.OnStaticActCritSkill += new Vehicle.DgtActCritSkill( OnActCritSkill );
            Vehicle.OnStaticFight += new Vehicle.DgtFight( OnVehicleFight );
        }
        else
        {
            this.gameObject.SetActive( false );
        }
	}
	
    void OnDestroy()
    {
        SpawnPoint.OnStaticBatchStart -= new SpawnPoint.DgtBatchStart( OnBatchStart );
        Vehicle.OnStaticActCritSkill -= new Vehicle.DgtActCritSkill( OnActCritSkill );
        Vehicle.OnStaticFight -= new Vehicle.DgtFight( OnVehicleFight );
    }

    // Update is called once per frame
	void Update () 
    {
	    if ( m_is_trigger )
        {
            m_counter_trigger += Time.deltaTime;
        }

        if ( m_is_trigger && m_counter_trigger > 2.5f )
        {
            m_counter_trigger = float.MinValue;
            // If morale has dropped below 100 by now, nothing is shown, and with the counter at
            // float.MinValue there is no retry.
            if ( Vehicle.Instance.Morale >= 100 )
            {
                Common.Instance.PauseCounter++;
                Common.Instance.EnableMask( Vehicle.Instance.UIBtnMsgActCritSkill.gameObject.GetComponent<UIButton>(), Color.black, 0.5f, Localization.instance.Get( "Tutorial_Crit" ) );
                Vehicle.Instance.DisableCritSkill = false;
                SpawnPoint.OnStaticBatchStart -= new SpawnPoint.DgtBatchStart( OnBatchStart );
                // The flag is saved when the mask appears, not when the skill is used, so a later
                // session skips the lesson either way.
                PlayerPrefs.SetInt( "Tutorial_Crit", 1 );
            }
        }
	}

    void OnBatchStart( SpawnBatch sb )
    {
        if ( PlayerInfo.Instance.CurLevel.Parent.Key == "THD" && PlayerInfo.Instance.CurLevel.Key == "01" )
        {
            // The batches are compared by reference: index 0 is the first batch and index 4 the
            // fifth.
            if ( sb == SpawnPoint.Instance.Batches[0] )
            {
                Vehicle.Instance.DisableCritSkill = true;
            }
            else if ( sb == SpawnPoint.Instance.Batches[4] )
            {
                m_is_trigger = true;
                Vehicle.Instance.Morale = 100;
            }
        }
    }

    void OnEnergyUpdate( Vehicle vehicle )
    {
    }

    void OnActCritSkill( Vehicle vehicle )
    {
        // Requiring a positive PauseCounter limits this to activations made while the tutorial
        // mask holds the game paused.
        if ( m_is_trigger && Common.Instance.PauseCounter > 0 )
        {
            Common.Instance.PauseCounter--;
            m_is_trigger = false;
            this.gameObject.SetActive( false );
            Vehicle.OnStaticActCritSkill -= new Vehicle.DgtActCritSkill(OnActCritSkill);
        }
    }

    void OnVehicleFight( Vehicle vehicle )
    {
        if ( PlayerInfo.Instance.CurLevel.Parent.Key == "THD" && PlayerInfo.Instance.CurLevel.Key == "01" )
        {
            return;
        }

        if ( PlayerPrefs.GetInt( "Tutorial_Crit", 0 ) == 0 )
        {
            // Reached only on levels other than THD/01 while the flag is 0.
            vehicle.MorialIncreSpeed = 0;
        }
    }
}
