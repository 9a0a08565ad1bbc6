/*
 * Time-limit goal: while the round is Fighting, Update adds the elapsed time, counts the label
 * down from Ext.Param0 and fills the bar. After Param0 plus two seconds it shows the failed mark
 * and freezes both. A won round that reaches PreOver within that limit shows the success mark.
 */
using UnityEngine;



public class ExtQuickPass : ExtBase
{
  public GameObject RootSucc      ;
  public GameObject RootFailed    ;

  public UISprite   UISpriteProg  ;
  public UILabel    UILabelTimer  ;

  private float     m_counter     ;

  public override void Create(WorldDB.Ext ext)
  {
    base.Create(ext) ;

    FightGenerator.Instance.OnStateChange += OnRoundStateChange ;

    RootSucc  .SetActive(false) ;
    RootFailed.SetActive(false) ;

    UILabelTimer.text = Ext.Param0.ToString() + "\"" ;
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
    if (FightGenerator.Instance.CurState == FightGenerator.State.Fighting)
    {
      m_counter += Time.deltaTime ;

      if (m_counter > Ext.Param0 + 2 && RootFailed.activeSelf == false)
      {
        RootFailed.SetActive(true) ;
      }

      if (RootFailed.activeSelf == false)
      {
        // Shows whole seconds left, truncated and never negative; for example, Param0 = 60 at 12.7
        // seconds shows 47".
        UILabelTimer.text = Mathf.Max(0, (int)(Ext.Param0 - m_counter)).ToString() + "\"" ;

        UISpriteProg.fillAmount = Mathf.Clamp01(m_counter / Ext.Param0) ;
      }
    }
  }

  public override bool IsSucc()
  {
    // The two extra seconds match the failure check in Update.
    return m_counter <= Ext.Param0 + 2 ;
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
