/*
 * The goal is met while the vehicle's remaining HP equals its current HP. Update refreshes the
 * failed mark and the HP bar every frame. When a won round reaches PreOver with HP still full, the
 * success mark and its animation play.
 */
using UnityEngine;



public class ExtFullHP : ExtBase
{
  public GameObject RootSucc      ;
  public GameObject RootFailed    ;

  public UISprite   UISpriteProg  ;

  /// <summary>
  /// Does not call base.Create, so Ext stays unset; nothing in this class reads it.
  /// </summary>
  public override void Create(WorldDB.Ext ext)
  {
    RootSucc.SetActive(false) ;

    FightGenerator.Instance.OnStateChange += OnRoundStateChange ;
  }

  void OnDestroy()
  {
    // Skips unsubscribing when FightGenerator.Instance is already gone.
    if (FightGenerator.Instance != null)
    {
      FightGenerator.Instance.OnStateChange -= OnRoundStateChange ;
    }
  }

  void Update()
  {
    if (IsSucc() == false && RootFailed.activeSelf == false)
    {
      RootFailed.SetActive(true) ;
    }
    else if (IsSucc() == true && RootFailed.activeSelf == true)
    {
      RootFailed.SetActive(false) ;
    }

    UISpriteProg.fillAmount = Vehicle.Instance.Crt.RemainHP / Vehicle.Instance.Crt.CurHP ;
  }

  public override bool IsSucc()
  {
    return Vehicle.Instance.Crt.CurHP == Vehicle.Instance.Crt.RemainHP ;
  }

  void OnRoundStateChange(FightGenerator.State state)
  {
    if (state == FightGenerator.State.PreOver && IsSucc() == true && FightGenerator.Instance.RoundResult == FightGenerator.Result.Win)
    {
      RootSucc.SetActive(true) ;

      UISpriteAnimation usa = GetComponentInChildren<UISpriteAnimation>() ;
      usa.Reset() ;
      usa.enabled = true ;
    }
  }
}
