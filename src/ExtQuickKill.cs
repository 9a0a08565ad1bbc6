/*
 * Goal of reaching Ext.Param1 in CtlQuickKill's kill count. Until the goal is met, Update copies
 * CtlQuickKill.Instance.CurKilled into MaxKilled each frame, so MaxKilled can also fall. Once met,
 * Update pins it at Param1 so the goal stays met. The setter shows the kills still needed, and on
 * first success the mark, its animation and the effect.
 */
using UnityEngine;



public class ExtQuickKill : ExtBase
{
  public GameObject RootSucc      ;

  public UISprite   UISpriteProg  ;
  public UILabel    UILabelCount  ;

  private int        m_max_kiiled ;

  public int MaxKilled
  {
    get {
      return m_max_kiiled ;
    }

    set {
      m_max_kiiled = value ;

      if (Ext.Param1 <= m_max_kiiled)
      {
        UILabelCount.gameObject.SetActive(false) ;
      }
      else
      {
        UILabelCount.gameObject.SetActive(true) ;
        // Example: Param1 = 5 and 3 kills show "2".
        UILabelCount.text = (Ext.Param1 - m_max_kiiled).ToString() ;
      }

      if (IsSucc() == true && RootSucc.activeSelf == false)
      {
        RootSucc.SetActive(true) ;

        UISpriteAnimation usa = GetComponentInChildren<UISpriteAnimation>() ;
        usa.Reset() ;
        usa.enabled = true ;

        Common.CreateObject(StarExt.Instance.PrefabFxFinish, this.gameObject) ;
      }
      else if (IsSucc() == false && RootSucc.activeSelf)
      {
        RootSucc.SetActive(false) ;
      }
    }
  }

  public override void Create(WorldDB.Ext ext)
  {
    base.Create(ext) ;

    RootSucc.SetActive(false) ;

    MaxKilled = 0 ;
  }

  void OnDestroy()
  {
  }

  void Update()
  {
    if (IsSucc() == true)
    {
      MaxKilled = Ext.Param1 ;

      UISpriteProg.fillAmount = 1.0f ;
    }
    else
    {
      MaxKilled = CtlQuickKill.Instance.CurKilled ;

      UISpriteProg.fillAmount = Mathf.Clamp01((float)CtlQuickKill.Instance.CurKilled/ (float)Ext.Param1) ;
    }
  }

  public override bool IsSucc()
  {
    return MaxKilled >= Ext.Param1 ;
  }
}
