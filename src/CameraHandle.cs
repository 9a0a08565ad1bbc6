/*
 * Singleton camera helper that converts world points into the camera's local space and plays
 * preset shake tweens.
 */
using UnityEngine;

public class CameraHandle : MonoBehaviour
{
    public static CameraHandle Instance;

    [SerializeField]
    public TweenPosition[] TweenShocks;

    void Awake()
    {
        Instance = this;

        return ;
    }

    void OnDestroy()
    {
        Instance = null;

        return ;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public Vector3 ToLocalPointFromWorld(Vector3 v_world)
    {
        return transform.InverseTransformPoint(v_world);
    }

    /// <summary>
    /// idx must be a valid index into TweenShocks. Reset before Play(true) restarts the tween from
    /// its start after the given delay.
    /// </summary>
    public void Shock(int idx, float delay = 0f)
    {
        TweenShocks[idx].enabled = true;
        TweenShocks[idx].delay = delay;
        TweenShocks[idx].Reset();
        TweenShocks[idx].Play(true);

        return ;
    }
}
