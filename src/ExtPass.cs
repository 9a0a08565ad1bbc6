/*
 * Goal that is always met: IsSucc returns true and keeps no state.
 */
using UnityEngine;



public class ExtPass : ExtBase
{
  public override void Create(WorldDB.Ext ext)
  {
    base.Create(ext) ;
  }

  void OnDestroy()
  {
  }

  void Update()
  {
  }

  public override bool IsSucc()
  {
    return true ;
  }
}
