using UnityEngine;

/// <summary>
/// Met while every Morale loot dropped so far has been picked up; one that lies unpicked, or ran
/// out its LifeTime, leaves it unmet. With no Morale dropped it is met.
/// </summary>
public class ExtAllMorale : ExtBase
{
  public GameObject RootSucc      ;
  public GameObject RootFailed    ;

  public UISprite   UISpriteProg  ;

  private int       m_morale_created ;
  private int       m_morale_picked ;

  public int MoraleCreated
  {
    get {
      return m_morale_created ;
    }
  }

  public int MoralePicked
  {
    get {
      return m_morale_picked ;
    }
  }

  public override void Create(WorldDB.Ext ext)
  {
    base.Create(ext) ;

    LootItem.OnStaticCreate += OnMoraleCreate ;
    LootItem.OnStaticFly    += OnMoraleFly ;

    RootSucc.SetActive(false) ;

    FightGenerator.Instance.OnStateChange += OnRoundStateChange ;
  }

  void OnDestroy()
  {
    LootItem.OnStaticCreate -= OnMoraleCreate ;
    LootItem.OnStaticFly    -= OnMoraleFly ;

    if (FightGenerator.Instance != null)
    {
      FightGenerator.Instance.OnStateChange -= OnRoundStateChange ;
    }
  }

  void Update()
  {
    if (IsSucc() == false && RootFailed.activeSelf == false)
    {
      RootFailed.SetActive(true) ;
    }
    else if (IsSucc() == true && RootFailed.activeSelf == true)
    {
      RootFailed.SetActive(false) ;
    }

    UISpriteProg.fillAmount = m_morale_created == 0 ? 1.0f : Mathf.Clamp01((float)m_morale_picked / (float)m_morale_created) ;
  }

  public override bool IsSucc()
  {
    return m_morale_picked >= m_morale_created ;
  }

  void OnMoraleCreate(LootItem li)
  {
    if (li.Loot == LooterSign.LootType.Morale)
    {
      m_morale_created++ ;
    }
  }

  void OnMoraleFly(LootItem li)
  {
    if (li.Loot == LooterSign.LootType.Morale)
    {
      m_morale_picked++ ;
    }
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
