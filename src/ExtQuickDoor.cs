/*
 * Goal of destroying Ext.Param1 spawn doors within SumProid seconds. Each SpawnDoor death is
 * logged with the time elapsed. UpdateMaxKilled counts the logged deaths inside the trailing
 * window into CurKilled and keeps the best window seen in MaxKilled, which decides IsSucc and the
 * success mark. Update recounts every second so the window drains as time passes.
 */
using UnityEngine;

using System.Collections.Generic;


public class ExtQuickDoor : ExtBase
{
  public GameObject RootSucc      ;

  public UISprite UISpriteProg    ;
  public UILabel  UILabelCount    ;

  /// <summary>
  /// Length of the sliding window, in seconds.
  /// </summary>
  public float  SumProid = 10.0f  ;

  private float m_time_counter    ;
  private float m_refresh_counter ;
  private int   m_cur_killed      ;
  private int   m_max_kiiled      ;

  private List<Node> m_nodes = new List<Node>() ;

  public int CurKilled
  {
    get {
      return m_cur_killed ;
    }

    set {
      m_cur_killed = value ;

      UILabelCount.text = (Ext.Param1 - m_cur_killed).ToString() ;
    }
  }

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

    Creature.OnStaticDead += OnCreatureDead ;

    RootSucc.SetActive(false) ;

    // Assigns MaxKilled first, then CurKilled; both setters read Ext, so base.Create must come
    // before this.
    CurKilled = MaxKilled = 0 ;
  }

  void OnDestroy()
  {
    Creature.OnStaticDead -= OnCreatureDead ;
  }

  void Update()
  {
    m_time_counter    += Time.deltaTime ;
    m_refresh_counter += Time.deltaTime ;

    // Recounting once a second lets CurKilled fall as old deaths leave the window.
    if (m_refresh_counter > 1.0f)
    {
      UpdateMaxKilled() ;

      m_refresh_counter = 0.0f ;
    }

    if (IsSucc() == true)
    {
      UISpriteProg.fillAmount = 1.0f ;
    }
    else
    {
      UISpriteProg.fillAmount = Mathf.Clamp01((float)CurKilled / (float)Ext.Param1) ;
    }	
  }

  public override bool IsSucc()
  {
    return MaxKilled >= Ext.Param1 ;
  }

  void OnCreatureDead(Creature crt)
  {
    if (crt.tag == "SpawnDoor")
    {
      m_nodes.Add(new Node(m_time_counter, crt.name)) ;

      UpdateMaxKilled() ;
    }
  }

  void UpdateMaxKilled()
  {
    CurKilled = 0 ;

    // Nodes are appended in time order, so scanning from the newest and stopping at the first one
    // outside the window counts exactly the recent deaths. Example: SumProid 10, deaths at 2, 8
    // and 11, time 13: the deaths at 11 and 8 count, the one at 2 stops the scan, and CurKilled =
    // 2.
    for (int i = m_nodes.Count - 1; i >= 0; --i)
    {
      if (m_time_counter - m_nodes[i].Sec < SumProid)
      {
        CurKilled++ ;
      }
      else
      {
        break ;
      }
    }

    if (CurKilled > MaxKilled)
    {
      MaxKilled = CurKilled ;
    }
  }

  private class Node
  {
    public float  Sec ;
    public string Name ;

    public Node(float sec, string name)
    {
      Sec = sec ;
      Name = name ;
    }
  }
}
