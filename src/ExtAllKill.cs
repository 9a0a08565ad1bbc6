using UnityEngine;

/// <summary>
/// Counts the monsters that the player kills by any of the vehicle's bullets (main gun, aides and
/// reaction attack) against the Param0 goal: ExtReactionKill with every bullet counted.
/// </summary>
public class ExtAllKill : ExtReactionKill
{
  public override void Create(WorldDB.Ext ext)
  {
    RootSucc.SetActive(false) ;

    base.Create(ext) ;
  }

  protected override bool Counts(Bullet blt)
  {
    return true ;
  }
}
