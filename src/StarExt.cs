/*
 * Builds the current level's side goals and reports which of them are met. Start walks
 * CurLevel.Exts in order and instantiates the prefab for each ExtType under the matching RootExt
 * slot. It then calls Create with that goal's settings and keeps the ExtBase in m_exts.
 * GetStarState turns each goal's IsSucc into one bit of its result. The static Instance lets goals
 * reach PrefabFxFinish.
 */
using UnityEngine;

using System.Collections.Generic;

public class StarExt : MonoBehaviour
{
  public static StarExt Instance ;

  /// <summary>
  /// One slot per goal, indexed like CurLevel.Exts, so it needs at least as many entries as the
  /// level has goals.
  /// </summary>
  public GameObject[] RootExt ;

  public GameObject PrefabFullHP          ;
  public GameObject PrefabQuickPass       ;
  public GameObject PrefabQuickKill       ;
  public GameObject PrefabQuickDoor       ;
  public GameObject PrefabAllStar         ;
  public GameObject PrefabAllKill         ;
  public GameObject PrefabAidKill         ;
  public GameObject PrefabReactionKill    ;
  public GameObject PrefabRescue          ;
  public GameObject PrefabGetMorale       ;
  public GameObject PrefabAllMorale       ;
  public GameObject PrefabCapture         ;
  public GameObject PrefabPass            ;
  public GameObject PrefabPerfect         ;

  public GameObject PrefabFxFinish        ;

  /// <summary>
  /// Kept in the same order as CurLevel.Exts, which fixes each goal's bit in GetStarState.
  /// </summary>
  List<ExtBase>     m_exts = new List<ExtBase>() ;

  void Awake()
  {
    Instance = this ;
  }

  void OnDestroy()
  {
    Instance = null ;
  }

  void Start()
  {
    for (int i = 0; i < PlayerInfo.Instance.CurLevel.Exts.Length; ++i)
    {
      WorldDB.Ext ext = PlayerInfo.Instance.CurLevel.Exts[i] ;
      GameObject go = null ;

      switch (ext.ET)
      {
      case WorldDB.ExtType.FullHP :
        go = Common.CreateObject(PrefabFullHP        , RootExt[i]) ;
        break ;

      case WorldDB.ExtType.QuickPass :
        go = Common.CreateObject(PrefabQuickPass     , RootExt[i]) ;
        break ;

      case WorldDB.ExtType.QuickKill :
        go = Common.CreateObject(PrefabQuickKill     , RootExt[i]) ;
        break ;

      case WorldDB.ExtType.QuickDoor :
        go = Common.CreateObject(PrefabQuickDoor     , RootExt[i]) ;
        break ;

      case WorldDB.ExtType.AllStar :
        go = Common.CreateObject(PrefabAllStar       , RootExt[i]) ;
        break ;

      case WorldDB.ExtType.AllKill :
        go = Common.CreateObject(PrefabAllKill       , RootExt[i]) ;
        break ;

      case WorldDB.ExtType.AidKill :
        go = Common.CreateObject(PrefabAidKill       , RootExt[i]) ;
        break ;

      case WorldDB.ExtType.ReactionKill :
        go = Common.CreateObject(PrefabReactionKill  , RootExt[i]) ;
        break ;

      case WorldDB.ExtType.Rescue :
        go = Common.CreateObject(PrefabRescue        , RootExt[i]) ;
        break ;

      case WorldDB.ExtType.Pass :
        go = Common.CreateObject(PrefabPass          , RootExt[i]) ;
        break ;

      case WorldDB.ExtType.GetMorale :
        go = Common.CreateObject(PrefabGetMorale     , RootExt[i]) ;
        break ;

      case WorldDB.ExtType.AllMorale :
        go = Common.CreateObject(PrefabAllMorale     , RootExt[i]) ;
        break ;

      case WorldDB.ExtType.Capture :
        go = Common.CreateObject(PrefabCapture       , RootExt[i]) ;
        break ;

      case WorldDB.ExtType.Perfect :
        go = Common.CreateObject(PrefabPerfect       , RootExt[i]) ;
        break ;
      }

      // Create must run before any IsSucc call, since most goals read Ext there.
      go.GetComponent<ExtBase>().Create(ext) ;

      m_exts.Add(go.GetComponent<ExtBase>()) ;
    }
  }

  void Update()
  {
  }

  public int GetStarState()
  {
    // Bit 0 is always set, and goal i sets bit i + 1. Example: with three goals where the first
    // and third are met, the result is 1 | 2 | 8 = 11.
    int ret = 1 ;

    for (int i = 0; i < m_exts.Count; ++i)
    {
      if (m_exts[i].IsSucc() == true)
      {
        // The & 31 keeps the shift within an int's 32 bits.
        ret |= 1 << ((i + 1) & 31) ;
      }
    }

    return ret ;
  }
}
