using UnityEngine;

/// <summary>
/// Counts the monsters that the player kills by any of the vehicle's bullets (main gun, aides and
/// reaction attack) against the Param0 goal.
/// </summary>
public class ExtAllKill : ExtBase
{
  public GameObject RootSucc      ;

  public UISprite   UISpriteProg  ;
  public UILabel    UILabelCount  ;

  private int       m_kill_count ;

  public int KillCount
  {
    get {
      return m_kill_count ;
    }

    set {
      m_kill_count = value ;

      // The label shows how many are still needed and hides once the goal is met.
      if (Ext.Param0 <= m_kill_count)
      {
        UILabelCount.gameObject.SetActive(false) ;
      }
      else
      {
        UILabelCount.gameObject.SetActive(true) ;
        UILabelCount.text = (Ext.Param0 - m_kill_count).ToString() ;
      }

      // The finish effect plays only on the change from not met to met.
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
    base.Create(ext) ;

    Bullet.OnStaticKillCreature += OnKillCreature ;

    RootSucc.SetActive(false) ;

    KillCount = 0 ;
  }

  void OnDestroy()
  {
    Bullet.OnStaticKillCreature -= OnKillCreature ;
  }

  void Update()
  {
    UISpriteProg.fillAmount = Mathf.Clamp01((float)KillCount / (float)Ext.Param0) ;
  }

  public override bool IsSucc()
  {
    return KillCount >= Ext.Param0 ;
  }

  void OnKillCreature(Bullet blt, GameObject obj)
  {
    if (Vehicle.Instance != null && blt.Shooter == Vehicle.Instance.gameObject && obj.GetComponent<Monster>() != null && Counts(blt))
    {
      KillCount++ ;
    }
  }

  // Which of the vehicle's bullets count: all of them here.
  protected virtual bool Counts(Bullet blt)
  {
    return true ;
  }
}
