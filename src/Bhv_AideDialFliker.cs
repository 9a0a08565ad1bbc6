/*
 * Plays its tweeners each time the aide dial's arrow sweeps past this marker. Start records the
 * marker's direction from the arrow's pivot as an angle, and Update compares each new arrow angle
 * with the last one seen.
 */
using UnityEngine;

public class Bhv_AideDialFliker : MonoBehaviour 
{
	//===============================================================
	public	UITweener[]		Tweeners;

	//===============================================================
	private	float			m_angle_self = 0;
	private	float			m_angle_prev = 0;
	
	//=============================================================
	void Start ()
	{
		Vector3 v = (transform.position - DialogAideGain.Instance.RootArrow.transform.position).normalized;
		// Vector3.Angle gives 0 to 180 measured from the left, so the upper half is mirrored to
		// cover 0 to 360: a marker straight below the pivot gets 90, and one straight above gets
		// 360 - 90 = 270.
		m_angle_self = Vector3.Angle( Vector3.left, v );
		if( v.y > 0 )
		{
			m_angle_self = 360.0f - m_angle_self;
		}
	}

	//=============================================================
	void Update () 
	{
		if( DialogAideGain.Instance == null )
		{
			return;
		}

		if( Mathf.Abs( DialogAideGain.Instance.RootArrow.transform.localEulerAngles.z - m_angle_prev ) > float.Epsilon )
		{
			// A change of sign between the two signed deltas, near the marker, means the marker's angle
			// lies between the previous and current arrow angles; opposite it, the sign flips too.
			float prev_to_self = Mathf.DeltaAngle( m_angle_prev, m_angle_self );
			if( Mathf.Sign( prev_to_self ) != Mathf.Sign( Mathf.DeltaAngle( DialogAideGain.Instance.RootArrow.transform.localEulerAngles.z, m_angle_self ) )
				&& Mathf.Abs( prev_to_self ) < 90f )
			{
				for( int i = 0; i < Tweeners.Length; ++i )
				{
					Tweeners[i].Play( true );
					Tweeners[i].Reset();
				}
			}

			// Stored only when the angle has moved, so the next check compares against the last
			// distinct arrow angle.
			m_angle_prev = DialogAideGain.Instance.RootArrow.transform.localEulerAngles.z;
		}
	}

    //=========================================================================
    private void OnFinish(UITweener tw)
    {
		GameObject.DestroyObject( gameObject );
    }
}
