using UnityEngine;

/// <summary>
/// An aiming arrow rotated to the given angle.
/// </summary>
public class Arrow : MonoBehaviour
{
    public float ArrowAngle;

	// Use this for initialization
	void Start()
    {
	
	}
	
	// Update is called once per frame
	void Update()
    {
	
	}

    public void Create(float angle)
    {
        ArrowAngle = angle;
        // The angle is negated because the rotation runs the other way around the Z axis.
        transform.localEulerAngles = new Vector3(0f, 0f, -ArrowAngle);
    }

    public void SetBlendColor(Ball.BallColor bc)
    {
    }
}
