/*
 * Counts captures: each AI_Angrier arrival whose creature is in camp 2 adds one. The CaptureCount
 * setter updates the remaining-count label. The first time the count reaches Ext.Param0, it shows
 * the success mark, its animation and the effect.
 */
using UnityEngine;



public class ExtCapture : ExtBase
{
  public GameObject RootSucc      ;

  public UISprite   UISpriteProg  ;
  public UILabel    UILabelCount  ;

  private int       m_capture_count ;

  public int CaptureCount
  {
    get {
      return m_capture_count ;
    }

    set {
      m_capture_count = value ;

      // Example: Param0 = 4 and a count of 1 show "3"; at 4 or more the label hides.
      if (Ext.Param0 <= m_capture_count)
      {
        UILabelCount.gameObject.SetActive(false) ;
      }
      else
      {
        UILabelCount.gameObject.SetActive(true) ;
        UILabelCount.text = (Ext.Param0 - m_capture_count).ToString() ;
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
    // Must run first, because the CaptureCount setter below reads Ext.
    base.Create(ext) ;

    AI_Angrier.OnStaticArrive += OnCapture ;

    RootSucc.SetActive(false) ;

    CaptureCount = 0 ;
  }

  void OnDestroy()
  {
    AI_Angrier.OnStaticArrive -= OnCapture ;
  }

  void Update()
  {
    UISpriteProg.fillAmount = Mathf.Clamp01((float)CaptureCount / (float)Ext.Param0) ;
  }

  public override bool IsSucc()
  {
    return CaptureCount >= Ext.Param0 ;
  }

  void OnCapture(AI_Angrier ai)
  {
    if (ai.Crt.Camp == 2)
    {
      CaptureCount++ ;
    }
  }
}
