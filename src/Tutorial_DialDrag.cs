/*
 * Drives drag hints on level "01" under parent "THD". Batches at index 1 and 2 each set a trigger,
 * saved under its own PlayerPrefs key. Four seconds later Update checks the main gun's ball item;
 * if it is not the wanted one (CurveMulti for the second batch, CurveArea for the third), it
 * pauses and spawns a left or right hint prefab under the GUI anchor. OnBallActive closes a hint
 * and lifts its pause once the wanted item is activated. After the third batch's item is in place,
 * ShowSelect pauses and masks the first "Doctor01" monster, and Update lifts that pause once the
 * gun targets it.
 */
using UnityEngine;

public class Tutorial_DialDrag : TutorialBase
{
    public GameObject PrefabDialogL;
    public GameObject PrefabDialogR;
    private GameObject m_obj_hint_batch_2;
    private bool m_trigger_batch_2;
    private GameObject m_obj_hint_batch_3;
    private bool m_trigger_batch_3;
    private bool m_trigger_select;
    /// <summary>
    /// Both batch timers share this counter, and each firing resets it to 0 for the next.
    /// </summary>
    private float m_counter_trigger = 0;
    private UI_MsgBox m_obj_msgbox;

    public Tutorial_DialDrag()
    {}

	// Use this for initialization
	void Start () 
    {
        // Runs while either batch's hint has not been shown yet.
        if ( PlayerPrefs.GetInt( "Tutorial_DialDrag_B2", 0 ) == 0 || 
             PlayerPrefs.GetInt( "Tutorial_DialDrag_B3", 0 ) == 0 )
        {
            SpawnPoint.OnStaticBatchStart += new SpawnPoint.DgtBatchStart( OnBatchStart );
            Vehicle.OnStaticBallActive += new Vehicle.DgtBallActive( OnBallActive );
        }
        else
        {
            this.gameObject.SetActive( false );
        }
	}
	
    void OnDestroy()
    {
        SpawnPoint.OnStaticBatchStart -= new SpawnPoint.DgtBatchStart( OnBatchStart );
        Vehicle.OnStaticBallActive -= new Vehicle.DgtBallActive( OnBallActive );
    }

    // Update is called once per frame
	void Update () 
    {
        // The else-if chain gives the second batch's timer priority, and the doctor check runs
        // only while neither timer is active.
        if ( m_trigger_batch_2 )
        {
            m_counter_trigger += Time.deltaTime;
            if ( m_counter_trigger >= 4.0f )
            {
                m_counter_trigger = 0;
                m_trigger_batch_2 = false;
                // If the gun already holds CurveMulti, no hint is created and the game is not
                // paused.
                if ( Vehicle.Instance.GunMain.BallItem != Ball.ItemBallType.CurveMulti )
                {
                    Common.Instance.PauseCounter++;
                    // The prefab depends only on the current item: CurveArea picks PrefabDialogL,
                    // and anything else picks PrefabDialogR.
                    if ( Vehicle.Instance.GunMain.BallItem == Ball.ItemBallType.CurveArea )
                    {
                        m_obj_hint_batch_2 = Common.CreateObject( PrefabDialogL, GUILayerAnchor.Instance.gameObject );
                    }
                    else
                    {
                        m_obj_hint_batch_2 = Common.CreateObject( PrefabDialogR, GUILayerAnchor.Instance.gameObject );
                    }
                }
            }
        }
        else if ( m_trigger_batch_3 )
        {
            m_counter_trigger += Time.deltaTime;
            if ( m_counter_trigger >= 4.0f )
            {
                m_counter_trigger = 0;
                m_trigger_batch_3 = false;
                if ( Vehicle.Instance.GunMain.BallItem != Ball.ItemBallType.CurveArea )
                {
                    Common.Instance.PauseCounter++;
                    if ( Vehicle.Instance.GunMain.BallItem == Ball.ItemBallType.LineMulti )
                    {
                        m_obj_hint_batch_3 = Common.CreateObject( PrefabDialogL, GUILayerAnchor.Instance.gameObject );
                    }
                    else
                    {
                        m_obj_hint_batch_3 = Common.CreateObject( PrefabDialogR, GUILayerAnchor.Instance.gameObject );
                    }

                    // The third batch adds a message box, which OnBallActive closes when CurveArea
                    // is activated.
                    m_obj_msgbox = Common.Instance.MsgBox( Localization.instance.Get( "Tutorial_DragPause" ), -1 );
                }
                else
                {
                    // If CurveArea is already held, target selection follows at once. If no doctor
                    // exists, ShowSelect returns false and there is no retry.
                    ShowSelect();
                }
            }
        }
        else if ( m_trigger_select )
        {
            // Checked every frame. Reaching a target whose Monster proto key is "Doctor01" clears
            // the mask and releases the pause taken in ShowSelect.
            Monster monster = Vehicle.Instance.GunMain.GetTargetCreature().transform.gameObject.GetComponent<Monster>();
            if ( monster != null && monster.Proto.Key == "Doctor01" )
            {
                m_trigger_select = false;
                Common.Instance.DisableMask();
                Common.Instance.PauseCounter--;
            }
        }
	}
    /// <summary>
    /// Takes the first Monster under the camera handle with key "Doctor01". If one is found, it
    /// sets the select trigger, raises the pause and masks a 150 by 150 area at the monster's local
    /// position, then returns true. If none is found, it returns false and changes nothing.
    /// </summary>
    bool ShowSelect()
    {
        Monster doctor = null;
        foreach (Monster ob in CameraHandle.Instance.GetComponentsInChildren<Monster>())
        {
            if ( ob.Proto.Key == "Doctor01" )
            {
                doctor = ob;
                break;
            }
        }
        if ( doctor != null )
        {
            m_trigger_select = true;
            Common.Instance.PauseCounter++;
            Common.Instance.EnableMask( doctor.transform.localPosition, new Vector2( 150, 150 ), Color.black, 0.5f, true, Localization.instance.Get( "Tutorial_FirstKill" ) );
            return true;
        }
        return false;
    }

    void OnBatchStart( SpawnBatch sb )
    {
        if ( PlayerInfo.Instance.CurLevel.Parent.Key == "THD" && PlayerInfo.Instance.CurLevel.Key == "01" )
        {
            // The flags are saved when the batch starts, so the hints are not repeated in later
            // sessions even if the player leaves before four seconds pass.
            if ( SpawnPoint.Instance.Batches.IndexOf( sb ) == 1 && PlayerPrefs.GetInt( "Tutorial_DialDrag_B2", 0 ) == 0 )
            {
                m_trigger_batch_2 = true;
                PlayerPrefs.SetInt( "Tutorial_DialDrag_B2", 1 );
            }
            if ( SpawnPoint.Instance.Batches.IndexOf( sb ) == 2 && PlayerPrefs.GetInt( "Tutorial_DialDrag_B3", 0 ) == 0 )
            {
                m_trigger_batch_3 = true;
                PlayerPrefs.SetInt( "Tutorial_DialDrag_B3", 1 );
            }
        }
    }

    void OnBallActive(Ball.ItemBallType item, Ball.EffectBallType effect)
    {
        // A hint object exists only after Update paused for it, so this decrement balances that
        // increment.
        if ( m_obj_hint_batch_2 != null && item == Ball.ItemBallType.CurveMulti )
        {
            Vehicle.Instance.DragOver();
            Common.Instance.PauseCounter--;
            GameObject.DestroyObject( m_obj_hint_batch_2 );
        }
        if ( m_obj_hint_batch_3 != null && item == Ball.ItemBallType.CurveArea )
        {
            Vehicle.Instance.DragOver();
            Common.Instance.PauseCounter--;
            GameObject.DestroyObject( m_obj_hint_batch_3 );

            if ( m_obj_msgbox != null )
            {
                m_obj_msgbox.GetComponent<UI_MsgBox>().Leave();
            }

            // Target selection waits for the ball position fix event rather than appearing right
            // after activation.
            Vehicle.OnStaticBallPositionFix += new Vehicle.DgtBallPositionFix(OnBallPosFix);
        }
    }

    void OnBallPosFix( Vehicle vehicle )
    {
        Vehicle.OnStaticBallPositionFix -= new Vehicle.DgtBallPositionFix(OnBallPosFix);

        // Its return value is ignored, so with no doctor present the tutorial simply ends here.
        ShowSelect();
    }
}
