/*
 * Base for unit AI. Trigger-enter events sort touching creatures on the same space layer, skipping
 * ghosts, into friend, enemy and block lists; trigger-exit removes them. Subclasses call base
 * Start to fetch the Creature, then read the CurContact properties each frame to choose between
 * acting, moving and idling.
 */
using System.Collections.Generic;
using UnityEngine;

public class AI_Controller : MonoBehaviour
{
  private Vector3 m_destination;
  private bool m_pause;
  public int EnemyCamp = 1;
  protected Creature m_crt;
  private List<GameObject> m_cur_contact_enemy = new List<GameObject>();
  private List<GameObject> m_cur_contact_friend = new List<GameObject>();
  private List<GameObject> m_cur_contact_block = new List<GameObject>();

  public Creature Crt { get { return m_crt; } }

  public virtual void Start()
  {
    m_crt = GetComponent<Creature>();
  }

  void Update()
  {
    // Removes at most one null entry per frame.
    m_cur_contact_enemy.Remove(null);
  }

  public bool Pause { get { return m_pause; } set { m_pause = value; } }

  /// <summary>
  /// 取得当前接触的敌对对象
  /// </summary>
  public GameObject CurContactEnemy
  {
    get
    {
      foreach (var i in m_cur_contact_enemy)
      {
        if (i == null) continue;
        Creature crt = i.GetComponent<Creature>();
        if (crt == null || crt.CurState == Creature.State.Dead) continue;
        // A contact at the same position passes. Otherwise only contacts within 90 degrees of
        // straight down count; one directly to the side is at exactly 90 and is skipped.
        if (Vector3.Distance(i.transform.localPosition, this.transform.localPosition) >= float.Epsilon)
        {
          Vector3 sub_axis = Vector3.down;
          Vector3 obj_subtract = i.transform.localPosition - this.transform.localPosition;
          if (Vector3.Angle(sub_axis, obj_subtract.normalized) >= 90f) continue;
        }
        return i;
      }
      return null;
    }
  }
  /// <summary>
  /// 获得当前接触的友方对象
  /// </summary>
  public GameObject CurContactFriend
  {
    get
    {
      foreach (var i in m_cur_contact_friend)
      {
        if (i != null) return i;
      }
      return null;
    }
  }
  /// <summary>
  /// 获得当前接触的物理阻挡物体
  /// </summary>
  public GameObject CurContactBlock
  {
    get
    {
      foreach (var i in m_cur_contact_block)
      {
        if (i != null)
        {
          // Only a live blocker lower on y than this unit counts, so blockers above or level never
          // halt downward movement.
          if (i.transform.localPosition.y < transform.localPosition.y
            && i.GetComponent<Creature>().CurState != Creature.State.Dead)
          {
            return i;
          }
        }
      }
      return null;
    }
  }

  /// <summary>
  /// 检测网中是否没有敌方和友方目标
  /// </summary>
  public bool HasContact { get { return CurContactEnemy == null && CurContactFriend == null; } }

  /// <summary>
  /// 目标方位
  /// </summary>
  public Vector3 Destination { get { return m_destination; } set { m_destination = value; } }

  public virtual void OnTriggerEnter(Collider cld)
  {
    Creature crt = cld.gameObject.GetComponent<Creature>();
    if (crt != null && crt.SpaceLayer == m_crt.SpaceLayer && !crt.IsGhost)
    {
      // Same camp means friend, but enemy requires a camp equal to EnemyCamp, so other camps are
      // recorded only as blocks.
      if (crt.Camp == m_crt.Camp)
      {
        m_cur_contact_friend.Add(cld.gameObject);
      }
      else if (crt.Camp == EnemyCamp)
      {
        m_cur_contact_enemy.Add(cld.gameObject);
      }

      if (crt.IsBlock)
      {
        m_cur_contact_block.Add(cld.gameObject);
      }
    }
  }

  /// <summary>
  /// Removes from all three lists, whichever ones it was added to.
  /// </summary>
  void OnTriggerExit(Collider cld)
  {
    m_cur_contact_enemy.Remove(cld.gameObject);
    m_cur_contact_friend.Remove(cld.gameObject);
    m_cur_contact_block.Remove(cld.gameObject);
  }
}
