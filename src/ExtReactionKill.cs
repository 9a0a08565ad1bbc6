/*
 * Counts kills by the vehicle's bullets on objects that carry a Monster component, if Counts
 * accepts the bullet. The KillCount setter updates the remaining-count label. The first time the
 * count reaches Ext.Param0, it shows the success mark, its animation and the effect.
 */
using UnityEngine;



public class ExtReactionKill : ExtBase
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

      if (Ext.Param0 <= m_kill_count)
      {
        UILabelCount.gameObject.SetActive(false) ;
      }
      else
      {
        UILabelCount.gameObject.SetActive(true) ;
        UILabelCount.text = (Ext.Param0 - m_kill_count).ToString() ;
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
    base.Create(ext) ;

    Bullet.OnStaticKillCreature += OnKillCreatrue ;

    // RootSucc is not hidden here; the setter hides it if it was active and Param0 is above zero.
    KillCount = 0 ;
  }

  void OnDestroy()
  {
    Bullet.OnStaticKillCreature -= OnKillCreatrue ;
  }

  void Update()
  {
    UISpriteProg.fillAmount = Mathf.Clamp01((float)KillCount / (float)Ext.Param0) ;
  }

  public override bool IsSucc()
  {
    return KillCount >= Ext.Param0 ;
  }

  void OnKillCreatrue(Bullet blt, GameObject obj)
  {
    if (blt.Shooter == Vehicle.Instance.gameObject)
    {
      if (obj.GetComponent<Monster>() != null)
      {
        if (Counts(blt))
        {
          KillCount++ ;
        }
      }
    }
  }

  // Which of the vehicle's bullets count: here the reaction attack's (ExtAllKill and ExtAidKill
  // count others).
  protected virtual bool Counts(Bullet blt)
  {
    // Accepts bullets whose name contains the fight-bullet prefab's name; with no such prefab, no
    // kill counts.
    if (Vehicle.Instance.PrefabBulletFight != null)
    {
      return blt.name.Contains(Vehicle.Instance.PrefabBulletFight.name) ;
    }
    return false ;
  }
}
