/*
 * Each frame, attacks the first enemy contact with action 0 when allowed; otherwise it walks
 * toward a point 5000 units below its start until a blocker stops it.
 */
using UnityEngine;

public class AI_DefaultSoldier : AI_Controller
{
  private float m_counter_state;

  public override void Start()
  {
    base.Start();
    Destination = transform.localPosition + Vector3.down * 5000f;
  }
  void Update()
  {
    if (Pause) return;

    m_counter_state += Time.deltaTime;

    if (CurContactEnemy != null && m_crt.CanAction(0, CurContactEnemy))
    {
      m_crt.Action(0, CurContactEnemy);
    }
    else if (Vector3.Distance(Destination, transform.localPosition) > float.Epsilon
      && CurContactBlock == null)
    {
      if (m_crt.CurState != Creature.State.Moving)
      {
        m_crt.MoveTo(Destination);
      }
    }
    else if (CurContactBlock != null && m_crt.CurState == Creature.State.Moving)
    {
      // Idles only while moving, so a blocked unit is not reset every frame.
      m_crt.Idle();
    }
  }
}
