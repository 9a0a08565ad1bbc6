/*
 * Base for level goals: Create stores the goal's settings, read through Ext, and each subclass
 * implements IsSucc.
 */
using UnityEngine;


public abstract class ExtBase : MonoBehaviour
{
  public abstract bool IsSucc() ;

  private WorldDB.Ext m_ext ;

  public WorldDB.Ext Ext
  {
    get {
      return m_ext ;
    }
  }

  public virtual void Create(WorldDB.Ext ext)
  {
    m_ext = ext ;
  }

  void Update()
  {
  }
}
