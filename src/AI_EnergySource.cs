/*
 * Stationary unit AI: it sets no destination and issues no orders.
 */
using UnityEngine;

public class AI_EnergySource : AI_Controller
{
  public override void Start()
  {
    base.Start();
  }
  void Update()
  {
    if (Pause) return;
  }
}
