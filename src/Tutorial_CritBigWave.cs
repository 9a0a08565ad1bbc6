/*
 * Scripts a crit-skill lesson for level "05" under parent "THD". The first batch there with spawn
 * mode RandomOnce starts a three-second timer. When the timer expires, Update either ends the
 * tutorial if the crit skill is already casting, or fills morale, pauses the game and masks the
 * crit button. Activating the skill during that pause lowers the pause count, disables the object
 * and saves the flag.
 */
using UnityEngine;

public class Tutorial_CritBigWave : TutorialBase
{
    public Tutorial_CritBigWave()
    { }

    private bool m_is_trigger = false;
    private float m_counter_trigger = 0;

	// Use this for initialization
	void Start () 
    {
        if ( PlayerPrefs.GetInt( "Tutorial_CritBigWave", 0 ) == 0 )
        {
            SpawnPoint.OnStaticBatchStart  += new SpawnPoint.DgtBatchStart( OnBatchStart );
            Vehicle.OnStaticActCritSkill += new Vehicle.DgtActCritSkill( OnActCritSkill );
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
    }

    // Update is called once per frame
	void Update () 
    {
        if ( m_is_trigger )
        {
            m_counter_trigger += Time.deltaTime;
            // Setting the counter to float.MinValue after this test makes the timer fire only once
            // per trigger.
            if ( m_counter_trigger >= 3.0f )
            {
                m_counter_trigger = float.MinValue;
                if ( Vehicle.Instance.IsCritSkillCasting )
                {
                    // A player who is already casting has done the lesson, so it is marked
                    // complete without pausing.
                    m_is_trigger = false;
                    this.gameObject.SetActive( false );
                    Vehicle.OnStaticActCritSkill -= new Vehicle.DgtActCritSkill( OnActCritSkill );
                    PlayerPrefs.SetInt( "Tutorial_CritBigWave", 1 );
                }
                else
                {
                    // Morale is forced to 100 so the button the mask points at can actually be
                    // used.
                    Vehicle.Instance.Morale = 100;
                    Common.Instance.PauseCounter++;
                    Common.Instance.EnableMask( Vehicle.Instance.UIBtnMsgActCritSkill.gameObject.GetComponent<UIButton>(), Color.black, 0.5f, Localization.instance.Get( "Tutorial_CritBigWave" ) );
                }
            }
        }
	}

    void OnBatchStart( SpawnBatch sb )
    {
        m_is_trigger = false;
        // After a matching batch the handler unsubscribes, so later batches can no longer clear
        // the trigger set here.
        if ( PlayerInfo.Instance.CurLevel.Parent.Key == "THD" && PlayerInfo.Instance.CurLevel.Key == "05" && sb.Spawn == SpawnBatch.SpawnMode.RandomOnce )
        {
            m_is_trigger = true;
            SpawnPoint.OnStaticBatchStart -= OnBatchStart;
        }
    }

    void OnActCritSkill( Vehicle vehicle )
    {
        // Only an activation made while the game is paused counts, which pairs this decrement with
        // the increment in Update.
        if ( m_is_trigger && Common.Instance.PauseCounter > 0 )
        {
            Common.Instance.PauseCounter--;
            m_is_trigger = false;
            this.gameObject.SetActive( false );
            Vehicle.OnStaticActCritSkill -= new Vehicle.DgtActCritSkill( OnActCritSkill );
            PlayerPrefs.SetInt( "Tutorial_CritBigWave", 1 );
        }
    }
}
