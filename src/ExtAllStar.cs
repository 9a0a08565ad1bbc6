/*
 * Tracks a goal where each equipped item ball must help with enough kills. Awake seeds a zero
 * count for each equipped type. Create sets up an icon, a progress bar and a hidden sign for each
 * equipped slot. Each qualifying kill raises the count of every active item-mode ball and then
 * refreshes all slots. IsSucc counts how many slots have reached Ext.Param0.
 */
using UnityEngine;

using System.Collections.Generic;


public class ExtAllStar : ExtBase
{
  public UISprite[]     UISpriteItems   ;
  public UISprite[]     UISpriteItemProg;
  public UISprite[]     UISpriteItemSign;

  private Dictionary<Ball.ItemBallType, int> m_infos = new Dictionary<Ball.ItemBallType, int>() ;
  /// <summary>
  /// Number of slots that have reached Ext.Param0; a slot adds at most one, because its sign must
  /// still be inactive.
  /// </summary>
  private int                                m_finish_counter;

  public Dictionary<Ball.ItemBallType, int> Infos
  {
    get {
      return m_infos ;
    }
  }

  void Awake()
  {
    // The zero seeds let OnKillCreature read Infos for every equipped type without a missing-key
    // exception.
    for (int i = 0; i < PlayerInfo.Instance.CurItemBalls.Count; ++i)
    {
      m_infos[PlayerInfo.Instance.CurItemBalls[i]] = 0 ;
    }
  }

  public override void Create(WorldDB.Ext ext)
  {
    base.Create(ext) ;

    Bullet.OnStaticKillCreature += OnKillCreature ;

    int counter = 0 ;
    // Slot index follows CurItemBalls order, so the three UI arrays need at least as many entries
    // as there are equipped balls.
    for (int i = 0; i < PlayerInfo.Instance.CurItemBalls.Count; ++i)
    {
      Ball.ItemBallType ibt = PlayerInfo.Instance.CurItemBalls[i] ;

      UISpriteItems   [counter].spriteName = ibt.ToString() ;
      UISpriteItems   [counter].MakePixelPerfect();
      UISpriteItems   [counter].transform.localScale = UISpriteItems[counter].transform.localScale * 0.6f ;
      UISpriteItemProg[counter].fillAmount = 0.0f ;
      UISpriteItemSign[counter].gameObject.SetActive(false) ;

      counter++ ;
    }
  }

  void OnDestroy()
  {
    Bullet.OnStaticKillCreature -= OnKillCreature ;
  }

  void Update()
  {
  }

  public override bool IsSucc()
  {
    // Succeeds only when exactly three slots have finished.
    return m_finish_counter == 3 ;
  }

  void OnKillCreature(Bullet blt, GameObject obj)
  {
    // Only kills of Monster-tagged objects in camp 0 count, and only by the vehicle's own bullets
    // with an empty ShooterFlag.
    if (blt.Shooter == Vehicle.Instance.gameObject && obj.tag == "Monster" && blt.ShooterFlag == string.Empty)
    {
      Creature crt = obj.GetComponent<Creature>() ;
      if (crt.Camp != 0 ) return ;

      for (int i = 0; i < Vehicle.Instance.ActiveBalls.Count; ++i)
      {
        Ball ball = Vehicle.Instance.ActiveBalls[i] ;

        if (ball.Mode == Ball.BallMode.Item)
        {
          // Ball types that are not equipped get an entry too, but no slot shows them.
          if (m_infos.ContainsKey((Ball.ItemBallType)ball.ModeSubType))
          {
            m_infos[(Ball.ItemBallType)ball.ModeSubType] ++ ;
          }
          else
          {
            m_infos[(Ball.ItemBallType)ball.ModeSubType] = 1 ;
          }

          for (int j = 0; j < PlayerInfo.Instance.CurItemBalls.Count; ++j)
          {
            Ball.ItemBallType ibt = PlayerInfo.Instance.CurItemBalls[j] ;

            // Example: Param0 = 5 and a count of 3 give a fill of 0.6, and counts above 5 stay at
            // 1.
            UISpriteItemProg[j].fillAmount = Mathf.Clamp01((float)Infos[ibt] / (float)Ext.Param0) ;

            if (Infos[ibt] >= Ext.Param0 && UISpriteItemSign[j].gameObject.activeSelf == false)
            {
              m_finish_counter++ ;

              UISpriteItemSign[j].gameObject.SetActive(true) ;
              UISpriteItemSign[j].spriteName = "success" ;

              Common.CreateObject(StarExt.Instance.PrefabFxFinish, UISpriteItemSign[j].transform.parent.gameObject) ;
          }
          }
        }
      }
    }
  }
}
