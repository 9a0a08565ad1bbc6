/*
 * Mirrors FightGenerator's rescue count: OnRescue sets RescueCount when the event fires, and
 * Update copies FightGenerator.Instance.RescueCount every frame. The setter updates the
 * remaining-count label. The first time the count reaches Ext.Param0, it shows the success mark,
 * its animation and the effect.
 */
using UnityEngine;



public class ExtRescue : ExtBase
{
  public GameObject RootSucc      ;

  public UISprite   UISpriteProg  ;
  public UILabel    UILabelCount  ;

  private int       m_rescue_count ;

  public int RescueCount
  {
    get {
      return m_rescue_count ;
    }

    set {
      m_rescue_count = value ;

      if (Ext.Param0 <= m_rescue_count)
      {
        UILabelCount.gameObject.SetActive(false) ;
      }
      else
      {
        UILabelCount.gameObject.SetActive(true) ;
        UILabelCount.text = (Ext.Param0 - m_rescue_count).ToString() ;
      }

      if (IsSucc() == true && RootSucc.activeSelf == false)
      {
        RootSucc.SetActive(true) ;

        UISpriteAnimation usa = GetComponentInChildren<UISpriteAnimation>() ;
        usa.Reset() ;
        usa.enabled = true ;

        Common.CreateObject(StarExt.Instance.PrefabFxFinish, this.gameObject) ;
      }
      else if (IsSucc() == false && RootSucc.activeSelf == true)
      {
        RootSucc.SetActive(false) ;
      }
    }
  }

  public override void Create(WorldDB.Ext ext)
  {
    // RescueCount is first set by the first Update, not here.
    base.Create(ext) ;

    FightGenerator.Instance.OnRescue += OnRescue ;
  }

  void OnDestroy()
  {
    if (FightGenerator.Instance != null)
    {
      FightGenerator.Instance.OnRescue -= OnRescue ;
    }
  }

  void Update()
  {
    // Runs the setter every frame; the RootSucc.activeSelf check keeps the effect from repeating.
    RescueCount = FightGenerator.Instance.RescueCount ;

    UISpriteProg.fillAmount = Mathf.Clamp01((float)RescueCount / (float)Ext.Param0) ;
  }

  public override bool IsSucc()
  {
    return RescueCount >= Ext.Param0 ;
  }

  void OnRescue(int count)
  {
    RescueCount = count ;
  }
}
