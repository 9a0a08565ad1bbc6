/*
 * Sends a unit downward until a blocker stops it. When it touches the vehicle as an enemy, it
 * deals contact damage once, scaled by difficulty, and kills itself. If it dies any other way, it
 * drops a bomb whose damage is scaled the same way.
 */
using UnityEngine;

public class AI_Bomber : AI_Controller
{
  public GameObject PrefabBomb;
  private bool m_is_exp_self;
  public float ContractDamage = 100f;
  public override void Start()
  {
    base.Start();
    Destination = transform.localPosition + Vector3.down * 5000f;
    m_crt.OnDead += OnDead;
  }
  void Update()
  {
    if (Pause) return;
    if (CurContactEnemy == Vehicle.Instance.gameObject && !m_is_exp_self)
    {
      // Set before Dead() so that OnDead sees it and skips spawning a bomb.
      m_is_exp_self = true;
      Vehicle.Instance.Crt.TakeDamage(m_crt, null, ContractDamage * FightGenerator.Instance.DifficultRate);
      m_crt.Dead();
      return;
    }

    float dis = Vector3.Distance(Destination, transform.localPosition);
    if (dis > float.Epsilon && CurContactBlock == null)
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

  private void OnDead(Creature crt)
  {
    // No bomb is dropped after self-destruction, or when DeadStayTime is zero or less.
    if (m_is_exp_self || m_crt.DeadStayTime <= 0f) return;

    GameObject bomb = Common.CreateObject(PrefabBomb, GhostLayer.Instance.gameObject);
    bomb.transform.localPosition = m_crt.transform.localPosition;
    LootBomb lb = bomb.GetComponent<LootBomb>();
    lb.DamageValue *= FightGenerator.Instance.DifficultRate;
  }
}
