using UnityEngine;

/// <summary>
/// Counts the monsters that the aides kill against the Param0 goal.
/// </summary>
public class ExtAidKill : ExtAllKill
{
  // Aide bullets carry the ShooterFlag "aide" plus the aide's index (Aide.OnShoot).
  protected override bool Counts(Bullet blt)
  {
    return blt.ShooterFlag.Contains("aide") ;
  }
}
