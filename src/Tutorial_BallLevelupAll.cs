/*
 * Runs a one-time pop-up whenever the lowest level among all of a vehicle's balls goes up. It
 * pauses the game behind a clickable mask, and the click lifts the pause. The highest minimum
 * already shown is saved under the same PlayerPrefs key, so each new minimum appears at most once,
 * across sessions as well.
 */
using UnityEngine;

public class Tutorial_BallLevelupAll : TutorialBase
{
    public Tutorial_BallLevelupAll()
    { }

	// Use this for initialization
	void Start () 
    {
	    // Once the saved minimum reaches 5 the component disables itself and never subscribes.
	    if ( PlayerPrefs.GetInt( "Tutorial_BallLevelupAll", 0 ) < 5 )
        {
            Vehicle.OnStaticBallLevelup += new Vehicle.DgtBallLevelup( OnBallLevelup );
        }
        else
        {
            this.gameObject.SetActive( false );
        }
	}
	
    void OnDestroy()
    {
        Vehicle.OnStaticBallLevelup -= new Vehicle.DgtBallLevelup( OnBallLevelup );
    }

    // Update is called once per frame
	void Update () {
	}

    void OnBallLevelup( Vehicle vehicle, Ball ball )
    {
        // Starting at int.MaxValue lets the loop keep the smallest level; for example, levels 3, 2
        // and 4 give 2.
        int level = int.MaxValue;

        foreach ( Ball ob in vehicle.Balls )
        {
            level = Mathf.Min( level, ob.Level );
        }
        if ( level > 1 &&  PlayerPrefs.GetInt( "Tutorial_BallLevelupAll", 0 ) < level )
        {
            MaskUI.OnStaticClick += OnMaskClick;
            // The text gets the level and (level - 1) * 10; for example, level 3 gives "3" and
            // "20".
            string msg = StringHelper.ParseKeyString( Localization.instance.Get( "Tutorial_BallLevelupAll" ), level.ToString(), ( ( level - 1 ) * 10 ).ToString() );
            Common.Instance.EnableMask( Color.black, 0.2f, msg ); ;
            // This increment is undone only in OnMaskClick, so every shown mask must end with a
            // click.
            Common.Instance.PauseCounter++;
            PlayerPrefs.SetInt( "Tutorial_BallLevelupAll", level);
        }
    }

    void OnMaskClick()
    {
        Common.Instance.PauseCounter--;
        MaskUI.OnStaticClick -= OnMaskClick;
        Common.Instance.DisableMask();
    }
}
