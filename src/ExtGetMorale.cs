/*
 * Counts morale pickups: each LootItem fly event carrying Morale loot adds one. The MoraleCount
 * setter updates the remaining-count label. The first time the count reaches Ext.Param0, it shows
 * the success mark, its animation and the effect.
 */
using UnityEngine;



public class ExtGetMorale : ExtBase
{
  public GameObject RootSucc      ;

  public UISprite   UISpriteProg  ;
  public UILabel    UILabelCount  ;

  private int       m_morale_count ;

  public int MoraleCount
  {
    get {
      return m_morale_count ;
    }

    set {
      m_morale_count = value ;

      if (Ext.Param0 <= m_morale_count)
      {
        UILabelCount.gameObject.SetActive(false) ;
      }
      else
      {
        UILabelCount.gameObject.SetActive(true) ;
        UILabelCount.text = (Ext.Param0 - m_morale_count).ToString() ;
      }

      // The activeSelf check keeps the effect from spawning again on later increments.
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
    // Must run before MoraleCount = 0, because that setter reads Ext.
    base.Create(ext) ;

    LootItem.OnStaticFly += OnMoraleFly ;

    RootSucc.SetActive(false) ;

    MoraleCount = 0 ;
  }

  void OnDestroy()
  {
    LootItem.OnStaticFly -= OnMoraleFly ;
  }

  void Update()
  {
    UISpriteProg.fillAmount = Mathf.Clamp01((float)MoraleCount / (float)Ext.Param0) ;
  }

  public override bool IsSucc()
  {
    return MoraleCount >= Ext.Param0 ;
  }

  void OnMoraleFly(LootItem li)
  {
    if (li.Loot == LooterSign.LootType.Morale)
    {
      MoraleCount++ ;
    }
  }
}
