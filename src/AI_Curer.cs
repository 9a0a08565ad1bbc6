/*
 * Soldier AI that also heals. Every 0.4 seconds it searches for a low-HP creature of its own camp
 * within 200 units. While such a target is set, it uses action 1 on its own object, after
 * attacking a touching enemy and before moving downward.
 */
using UnityEngine;

public class AI_Curer : AI_Controller
{
  private GameObject m_cur_target_friend;
  private float m_counter_check;

  public override void Start()
  {
    base.Start();
    Destination = transform.localPosition + Vector3.down * 5000f;
  }
  void Update()
  {
    if (Pause) return;

    m_counter_check += Time.deltaTime;
    if (m_counter_check > 0.4f)
    {
      GameObject crt = Field.Instance.FindCreature_LowHP(1 << m_crt.GetComponent<Creature>().Camp, m_crt.gameObject.transform.localPosition, 200f);
      // Keeps the found creature as the target only when its RemainHP is below its CurHP.
      if (crt != null && crt.GetComponent<Creature>().RemainHP < crt.GetComponent<Creature>().CurHP)
      {
        m_cur_target_friend = crt;
      }
      m_counter_check = 0f;
    }

    if (CurContactEnemy != null && m_crt.CanAction(0, CurContactEnemy))
    {
      m_crt.Action(0, CurContactEnemy);
    }
    else if (m_cur_target_friend != null && m_crt.CanAction(1, this.gameObject))
    {
      m_crt.Action(1, this.gameObject);
      // Cleared after one use, so the next heal waits for a fresh search.
      m_cur_target_friend = null;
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
      m_crt.Idle();
    }
  }
}
