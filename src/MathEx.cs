/*
 * Signed degrees from up to direction v0→v1; rightward (x > 0) is negative.
 */
using UnityEngine;

public class MathEx
{
  public static float GetAngleCw( Vector3 v0, Vector3 v1 )
  {
    Vector3 v = ( v1 - v0 ).normalized;
    float f = Vector3.Angle( v, Vector3.up );
    if( v.x > 0 )
      f = -f;

    return f;
  }
}
