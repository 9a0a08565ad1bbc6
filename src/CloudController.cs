/*
 * Moves a cloud sprite across the screen and back. Each pass runs for 60 to 79 seconds, because
 * integer Random.Range excludes its upper bound, and starts at a random height. It ends at x =
 * ±1000 on the side opposite its start, and the finish callback then starts the next pass from
 * that point.
 */
using UnityEngine;

public class CloudController : MonoBehaviour 
{
	//================================================================
	public	TweenPosition	TweenMove;

	//================================================================
	void Start () 
	{
		TweenMove.from.x = Random.Range( -1000, 1000 );
		TweenMove.from.y = Random.Range( -300, 300 );
		TweenMove.from.z = -10;

		// Aims for the opposite edge: a start of 350 gives a target of -1000, and a start of 0
		// also gives -1000 because Mathf.Sign(0) is 1.
		TweenMove.to.x = -Mathf.Sign( TweenMove.from.x ) * 1000;
		TweenMove.to.y = TweenMove.from.y;
		TweenMove.to.z = TweenMove.from.z;

		TweenMove.duration = Random.Range( 60, 80 );
		TweenMove.onFinished = OnMoveFinish;
		
		TweenMove.enabled = true;
		TweenMove.Reset();
		TweenMove.Play( true );

		GetComponent<UISprite>().FlipX = TweenMove.to.x > 0;
	}

	//================================================================
	// Update is called once per frame
	void Update () 
	{
	
	}

    //================================================================
    private void OnMoveFinish( UITweener tw )
    {
		// The new start is the old end at x = ±1000, so each later pass crosses the full width,
		// from one edge to the other.
		TweenMove.from = TweenMove.to;
		TweenMove.from.y = Random.Range( -300, 300 );

		TweenMove.to.x = -Mathf.Sign( TweenMove.from.x ) * 1000;
		TweenMove.to.y = TweenMove.from.y;
		TweenMove.to.z = TweenMove.from.z;
		
		TweenMove.duration = Random.Range( 60, 80 );

		TweenMove.enabled = true;
		TweenMove.Reset();
		TweenMove.Play( true );

		GetComponent<UISprite>().FlipX = TweenMove.to.x > 0;
    }
}
