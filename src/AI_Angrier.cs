/*
 * Moves a unit toward a point far below its start; when the blocker it touches is the vehicle, it
 * raises both arrival callbacks and destroys its own creature object.
 */
using UnityEngine;

public class AI_Angrier : AI_Controller
{
  public delegate void DgtArrive(AI_Angrier ai);
  public DgtArrive OnArrive;
  public static DgtArrive OnStaticArrive;
  public override void Start()
  {
    base.Start();
    Destination = transform.localPosition + Vector3.down * 5000f;
  }
  void Update()
  {
    if (Pause) return;

    // Checked before movement so that arrival ends the frame as soon as the object is destroyed.
    if (CurContactBlock == Vehicle.Instance.gameObject)
    {
      if (OnArrive != null) OnArrive(this);
      if (OnStaticArrive != null) OnStaticArrive(this);
      Destroy(m_crt.gameObject);
      return;
    }

    float dis = Vector3.Distance(Destination, transform.localPosition);
    if (dis > float.Epsilon)
    {
      if (m_crt.CurState != Creature.State.Moving)
      {
        m_crt.MoveTo(Destination);
      }
    }
    else
    {
      m_crt.Idle();
    }
  }
}
