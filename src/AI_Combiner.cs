using UnityEngine;

public class AI_Combiner : AI_Controller
{
  public override void Start()
  {
    base.Start();
    Destination = transform.localPosition + Vector3.down * 5000f;
  }
  void Update()
  {
    if (Pause) return;

    // Fighting takes priority; the unit marches only while no block is ahead, and stops once one
    // is.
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
      m_crt.Idle();
    }
  }

  public override void OnTriggerEnter(Collider cld)
  {
    base.OnTriggerEnter(cld);
    Creature crt = cld.gameObject.GetComponent<Creature>();
    if(crt!=null)
    {
      EffectCombin ec = crt.gameObject.GetComponentInChildren<EffectCombin>();
      if(ec!=null)
      {
        Creature self_crt = GetComponent<Creature>();
        EffectCombin comp = self_crt.gameObject.GetComponentInChildren<EffectCombin>();
        // Pairs only if both units are still unpaired and the two biases sum to exactly 100, e.g. 30
        // and 70. The unit that enters first links both, so the other side sees itself paired and
        // stays non-main.
        if(comp.OtherCreature==null&&ec.OtherCreature==null&&comp.CombinerBias+ec.CombinerBias==100)
        {
          comp.OtherCreature = crt;
          ec.OtherCreature = self_crt;
          comp.IsMain = true;
          // Both units are forced idle, then run action 1 with no target.
          self_crt.IdleForce();
          self_crt.Action(1, null);
          crt.IdleForce();
          crt.Action(1, null);
        }
      }
    }
  }
}
