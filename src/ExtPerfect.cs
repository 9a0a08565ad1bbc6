/*
 * Goal of never losing HP during the fight. The first frame the vehicle's remaining HP falls below
 * its current HP, Update latches failure and shows the failed mark and an empty bar. A won round
 * that reaches PreOver while still perfect shows the success mark.
 */
using UnityEngine;



public class ExtPerfect : ExtBase
{
  public GameObject RootSucc      ;
  public GameObject RootFailed    ;

  public UISprite   UISpriteProg  ;

  /// <summary>
  /// Once false it never becomes true again, even if HP is restored; ExtFullHP, by contrast,
  /// recovers.
  /// </summary>
  private bool      m_perfect = true ;

  public override void Create(WorldDB.Ext ext)
  {
    RootSucc.SetActive(false) ;

    FightGenerator.Instance.OnStateChange += OnRoundStateChange ;
  }

  void OnDestroy()
  {
    if (FightGenerator.Instance != null)
    {
      FightGenerator.Instance.OnStateChange -= OnRoundStateChange ;
    }
  }

  void Update()
  {
    if (Vehicle.Instance.Crt.CurHP > Vehicle.Instance.Crt.RemainHP)
    {
      m_perfect = false ;
    }

    if (IsSucc() == false && RootFailed.activeSelf == false)
    {
      RootFailed.SetActive(true) ;
    }
    else if (IsSucc() == true && RootFailed.activeSelf == true)
    {
      RootFailed.SetActive(false) ;
    }

    UISpriteProg.fillAmount = IsSucc() ? 1 : 0 ;
  }

  public override bool IsSucc()
  {
    return m_perfect ;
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
