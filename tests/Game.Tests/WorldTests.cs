// World map, cities and levels: the city flow's screens, reached by taps from the world map.
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
  public class WorldTests
  {
    /// <summary>A new player (Play: PlayerInfo.Init, the intro) with the clears that fights would have
    /// written ("THD/01", or "THD/*" for the whole city, one star each), relaunched: Play loads the
    /// save onto the world map.</summary>
    static void OnMap(params string[] cleared)
    {
      Boot.NewSave();
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay", "wait 1");
      foreach (string c in cleared)
        Clear(c.Split('/')[0], c.Split('/')[1], 1);
      PlayerInfo.Instance.CacheSave();
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay");
      Until(() => SceneWorld.Instance != null && SceneWorld.Instance.CurContent != null);
    }

    /// <summary>Runs frames until the condition holds (at most 10 s).</summary>
    static void Until(Func<bool> done)
    {
      for (int i = 0; i < 300 && !done(); i++)
        Boot.Run("wait 0.03");
      Assert.True(done());
    }

    static void Clear(string city, string level, int mask)
    {
      WorldDB.CityInfo ci = WorldDB.Instance.FindCityByKey(city);
      foreach (WorldDB.LevelInfo li in ci.Levels)
        if (level == "*" || li.Key == level)
          PlayerInfo.Instance.AddLevelClearInfo(city, li.Key, mask);
    }

    /// <summary>What the fight does on a win: the clear written, the level
    /// noted as just cleared, and the World scene loaded through the translator.</summary>
    static void WinAndReturn(string city, string level, int mask)
    {
      PlayerInfo.Instance.CurCity = WorldDB.Instance.FindCityByKey(city);
      PlayerInfo.Instance.CurLevel = WorldDB.Instance.FindLevelByKey(PlayerInfo.Instance.CurCity, level);
      PlayerInfo.Instance.AddLevelClearInfo(city, level, mask);
      PlayerInfo.Instance.JustClearLevel = PlayerInfo.Instance.CurLevel;
      PlayerInfo.Instance.IsJustWin = true;
      ReturnToWorld();
    }

    static void ReturnToWorld()
    {
      SceneWorld old = SceneWorld.Instance;
      Common.Instance.LoadSceneTranslate("World");
      Until(() => SceneWorld.Instance != null && SceneWorld.Instance != old && SceneWorld.Instance.CurContent != null);
    }

    /// <summary>Taps the city on the map and then its idx-th level (1-based). The city's walk may end in
    /// a story or in the ready dialog of the open level (Tutorial_HeroDialog): that one is closed first.</summary>
    static void OpenLevel(string city, int idx)
    {
      Boot.Run("tap UIBtnMsgCity#" + (WorldDB.Instance.FindCityIndexByKey(city) + 1), "wait 2");
      if (SceneWorld.Instance.CurContent.GetComponent<DialogReadyConfirm>() != null)
        Boot.Run("tap UIBtnMsgClose", "wait 0.5");
      Boot.Run("tap ItemLevel(Clone)#" + idx, "wait 1");
    }

    static T Find<T>(string name) where T : Component
    {
      GameObject go = Boot.Find(name);
      Assert.True(go != null, name);
      return go.GetComponent<T>();
    }

    // ---- 1. the world map ----

    [Fact]
    public void MapMarksTheOpenCityAndAClearedCityPlaysItsClearThenTheFootstepMovesOn()
    {
      OnMap();
      Assert.Equal(ItemCity.State.Active, DialogWorld.Instance.FindItemCity("THD").CurState);
      Assert.Equal(ItemCity.State.Lock, DialogWorld.Instance.FindItemCity("DJS").CurState);

      OnMap("THD/*");
      Assert.Equal("THD", PlayerInfo.Instance.FootStepCity.Key);   // the clear waits for the map's entry
      Boot.Run("wait 3");
      Assert.Equal(ItemCity.State.Pass, DialogWorld.Instance.FindItemCity("THD").CurState);
      Assert.Equal(ItemCity.State.Active, DialogWorld.Instance.FindItemCity("DJS").CurState);
      Assert.Equal("DJS", PlayerInfo.Instance.FootStepCity.Key);
    }

    [Fact]
    public void CityClearFinishesOnceWhenItsTweenEnds()
    {
      int finished = 0;
      OnMap("THD/*");
      ItemCity.OnStaticClearFinish += ic => finished++;
      Boot.Run("wait 1.2");   // the clear has started (a second after the map entered), its tween runs
      Assert.Equal("THD", PlayerInfo.Instance.FootStepCity.Key);
      Assert.Equal(0, finished);
      Boot.Run("wait 2");
      Assert.Equal("DJS", PlayerInfo.Instance.FootStepCity.Key);
      Assert.Equal(1, finished);
    }

    // ---- 2. unlocking a city ----

    [Fact]
    public void KeysUnlockTheNextCityAndItsScreenOpens()
    {
      OnMap("THD/*");
      PlayerInfo.Instance.MagicKey = 7;
      Boot.Run("tap UIBtnMsgCity#2", "wait 0.5");
      Assert.Equal("X5", Find<UILabel>("UILabelExpendKey").text);
      Boot.Run("tap UIBtnMsgUnlockKey", "wait 2");
      Assert.Equal(2, PlayerInfo.Instance.MagicKey);
      Assert.False(PlayerInfo.Instance.IsCityLock("DJS"));
      Assert.Equal("DJS", DialogCity.Instance.Info.Key);
    }

    [Fact]
    public void TooFewKeysForTheCitysPriceOpenTheShortageWhoseBuyOpensTheKeyStore()
    {
      OnMap("THD/*", "DJS/*");
      PlayerInfo.Instance.MagicKey = 5;
      Boot.Run("tap UIBtnMsgCity#3", "wait 0.5");   // Xiliang, the third city: 10 keys
      Assert.Equal("X" + WorldDB.UnlockCityTableKey[2], Find<UILabel>("UILabelExpendKey").text);
      Assert.Null(Boot.Find("UIBtnMsgUnlockKey"));
      Boot.Find("DialogCityLocker(Clone)").SendMessage("OnClickUnlockKey", SendMessageOptions.RequireReceiver);
      Assert.Equal(5, PlayerInfo.Instance.MagicKey);
      Boot.Run("tap UIBtnMsgBuy", "wait 0.5");
      Assert.Equal("KEY", SceneWorld.Instance.CurContent.GetComponent<DialogStore>().m_cate);
    }

    // ---- 3. the city screen ----

    [Fact]
    public void AfterAWinTheCityShowsTheStarsAndTheManWalksToTheNewlyOpenLevel()
    {
      OnMap();
      WinAndReturn("THD", "01", 5);   // stars 1 and 3 of the mask
      Assert.NotNull(DialogCity.Instance);
      Assert.Equal(ItemLevel.State.Pass, DialogCity.Instance.FindItemLevel("01").CurState);
      Assert.Equal("Star3", DialogCity.Instance.FindItemLevel("01").UISpriteStars[1].spriteName);
      Assert.NotEqual("Star3", DialogCity.Instance.FindItemLevel("01").UISpriteStars[2].spriteName);
      Assert.Equal(ItemLevel.State.Active, DialogCity.Instance.FindItemLevel("02").CurState);
      Assert.Equal(ItemLevel.State.Lock, DialogCity.Instance.FindItemLevel("03").CurState);
      Boot.Run("wait 1.5");
      Assert.Equal("02", PlayerInfo.Instance.FootStepLevel.Key);
    }

    [Fact]
    public void TheBossWinTalliesTheCityStarsAndTheMaskTapPaysTheirGP()
    {
      OnMap("THD/01", "THD/02", "THD/03", "THD/04", "THD/05", "THD/06", "THD/07", "THD/08");
      WinAndReturn("THD", "Boss", 1);
      Boot.Run("wait 4");
      int gp = PlayerInfo.Instance.GP;
      Boot.Run("tap Mask", "wait 1");
      Assert.Equal(gp + LocalDataProvoider.RewardPassCity[0] * 9, PlayerInfo.Instance.GP);
      Assert.NotNull(DialogWorld.Instance);
    }

    // ---- 4. the city star ranking ----

    /// <summary>A player whose Peach Garden is cleared and its pass reward taken, on its screen: the
    /// ranking's reward is waiting, so the screen opens on the ranking.</summary>
    static void OnRankingOfPeachGarden()
    {
      OnMap("THD/*");
      PlayerInfo.Instance.TakeRewardPassCity("THD");
      Boot.Run("tap UIBtnMsgCity#1", "wait 1");
    }

    [Fact]
    public void TheRankingShowsTheServersGroupAndItsRewardIsTakenOnce()
    {
      OnRankingOfPeachGarden();
      Assert.True(DialogCity.Instance.RootCSG.activeSelf);
      Assert.Equal("9", Find<UILabel>("ItemCSG(Clone)/UILabelStarCount").text);   // the one player the server knows
      int gp = PlayerInfo.Instance.GP;
      Boot.Run("tap UIBtnMsgSwitch");
      Assert.Equal(gp + LocalDataProvoider.RewardCSGTable[0], PlayerInfo.Instance.GP);
      Assert.Equal(0, PlayerInfo.Instance.GetRewardCSG("THD"));
      Boot.Run("tap UIBtnMsgSwitch", "wait 1.5");
      Assert.True(DialogCity.Instance.RootLevel.activeSelf);
      Assert.Equal(gp + LocalDataProvoider.RewardCSGTable[0], PlayerInfo.Instance.GP);
    }

    [Fact]
    public void TheLevelManKeepsItsFacingAcrossRefreshes()
    {
      OnRankingOfPeachGarden();   // the footstep still at the city's start: the man faces left (-1)
      Boot.Run("tap UIBtnMsgSwitch", "tap UIBtnMsgSwitch", "wait 1.5", "tap UIBtnMsgSwitch", "wait 1.5", "tap UIBtnMsgSwitch", "wait 1.5");
      Assert.True(DialogCity.Instance.RootLevel.activeSelf);   // the levels shown twice: LevelMan.Refresh twice
      Assert.True(DialogCity.Instance.Man.UITextureHero.transform.localScale.x < 0);
    }

    // ---- 5. the fight-ready dialog ----

    static DialogReadyConfirm Ready()
    {
      DialogReadyConfirm d = SceneWorld.Instance.CurContent.GetComponent<DialogReadyConfirm>();
      Assert.NotNull(d);
      return d;
    }

    [Fact]
    public void ReadyDialogShowsTheLevelAndSwapsTwoBallsByTapsBeforeTheFight()
    {
      OnMap("THD/01", "THD/02", "THD/03");
      OpenLevel("THD", 4);
      WorldDB.LevelInfo li = PlayerInfo.Instance.CurLevel;
      Assert.Equal("04", li.Key);
      Assert.Equal(WorldDB.GetExtTextDescrib(li.Exts[0]), Find<UILabel>("UILableExt1").text);
      Assert.Equal(6, Ready().Balls.Count);
      Assert.Equal((int)li.ItemBalls[1], Ready().Balls[2].BallSubType);

      Boot.Run("tap ReadyBall(Clone)#1", "tap ReadyBall(Clone)#3");   // two item balls: swapped
      Assert.Equal((int)li.ItemBalls[1], Ready().Balls[0].BallSubType);
      Assert.Equal((int)li.ItemBalls[0], Ready().Balls[2].BallSubType);

      Boot.Run("tap UIBtnMsgStart");
      Assert.Equal(new[] { li.ItemBalls[1], li.ItemBalls[0], li.ItemBalls[2] }, PlayerInfo.Instance.CurItemBalls);
      Assert.Equal(1, PlayerPrefs.GetInt("CacheBalls_THD_04"));
    }

    [Fact]
    public void ABallPickedAndPutBackBeforeItsChoicesShowLeavesNoChoices()
    {
      OnMap("THD/01", "THD/02", "THD/03");
      PlayerInfo.Instance.IsBoostHeroUnlock = true;   // a tap on a ball shows the balls it may become
      Common.Instance.DisableMask();
      OpenLevel("THD", 4);
      Boot.Run("tap ReadyBall(Clone)#1", "tap ReadyBall(Clone)#1", "wait 1");   // the choices shown and put away
      Boot.Run("tap ReadyBall(Clone)#1", "tap ReadyBall(Clone)#1", "wait 1");   // picked and put back before they show
      Assert.Equal(6, Ready().GetComponentsInChildren<ReadyBall>().Length);
      Assert.Equal(0, Player.Program.EngineExceptions());
    }

    [Fact]
    public void ABallDroppedOnAnotherOfItsKindSwapsWithIt()
    {
      OnMap("THD/01");
      for (int i = 0; i < 5 && Boot.Find("UI_HeroDialog(Clone)") != null; i++)
        Boot.Run("wait 1.1", "tap Mask");   // the overture read: no story's mask over the screen
      OpenLevel("THD", 2);
      WorldDB.LevelInfo li = PlayerInfo.Instance.CurLevel;
      Boot.Run("drag ReadyBall(Clone)#3 -180 -104");   // the second item ball (120, 0) onto the third (-60, -104)
      Assert.Equal((int)li.ItemBalls[2], Ready().Balls[2].BallSubType);
      Assert.Equal((int)li.ItemBalls[1], Ready().Balls[4].BallSubType);
      Boot.Run("drag ReadyBall(Clone)#3 0 104");   // onto an effect ball (60, 104): no swap
      Assert.Equal((int)li.ItemBalls[2], Ready().Balls[2].BallSubType);
    }

    [Fact]
    public void StartWithTooLittleStrengthOpensTheStrengthShortageAndSpendsNothing()
    {
      OnMap("THD/01");
      OpenLevel("THD", 2);
      PlayerInfo.Instance.RemainStr = 5;
      Boot.Run("tap UIBtnMsgStart");
      Assert.NotNull(Boot.Find("DialogStrLeak(Clone)"));
      Assert.Equal(5, PlayerInfo.Instance.RemainStr);
      Assert.Empty(PlayerInfo.Instance.CurItemBalls);   // no fight set up
    }

    [Fact]
    public void StrengthRefillChargesTheCPItChecks()
    {
      OnMap("THD/01");
      OpenLevel("THD", 2);
      PlayerInfo.Instance.RemainStr = 5;
      Boot.Run("tap UIBtnMsgStart");
      PlayerInfo.Instance.StrFillTimes = 2;   // this refill costs 100 CP
      PlayerInfo.Instance.CP = 60;
      Assert.Equal(100, LocalDataProvoider.GetStrFillSpend());
      Boot.Find("DialogStrLeak(Clone)").SendMessage("OnFill", SendMessageOptions.RequireReceiver);   // its Fill button is hidden when CP is short
      Assert.Equal(60, PlayerInfo.Instance.CP);
      Assert.Equal(5, PlayerInfo.Instance.RemainStr);
    }

    [Fact]
    public void ALevelAboveTheBallsScoreAsksFirstAndOKStartsTheFight()
    {
      OnMap("THD/01", "THD/02", "THD/03", "THD/04", "THD/05", "THD/06");
      OpenLevel("THD", 7);
      Assert.True(Ready().GetScoreCurt() < PlayerInfo.Instance.CurLevel.RefScore);
      Boot.Run("tap UIBtnMsgStart");
      Assert.NotNull(Boot.Find("DialogBallLowConfirm(Clone)"));
      Assert.Empty(PlayerInfo.Instance.CurItemBalls);
      Boot.Run("tap UIBtnMsgOK");
      Assert.Equal(3, PlayerInfo.Instance.CurItemBalls.Count);
      Assert.Equal(1, PlayerPrefs.GetInt("BallLowConfirm_THD"));
    }

    [Fact]
    public void ABossPastItsDayClearsAsksCPToResetThenFights()
    {
      OnMap("THD/*");
      Boot.Run("wait 2");   // past the day's reset of the clear counts (Common.Update, a second after the load)
      for (int i = 0; i < WorldDB.BossDayClears; i++)
        Clear("THD", "Boss", 1);   // the boss cleared three times today
      PlayerInfo.Instance.TakeRewardPassCity("THD");
      PlayerInfo.Instance.TakeRewardCSG("THD");
      OpenLevel("THD", 9);
      Boot.Run("tap UIBtnMsgFightForClear");
      Assert.Equal("20", Find<UILabel>("UILabelSpendValue").text);
      Boot.Run("tap UIBtnMsgConfirm");   // no CP: the shortage popup, nothing reset
      Assert.NotNull(Boot.Find("DialogSomeLeak(Clone)"));
      Assert.Equal(3, PlayerInfo.Instance.GetLevelClearCount("THD", "Boss"));

      PlayerInfo.Instance.CP = 30;
      Boot.Run("tap DialogSomeLeak(Clone)/UIBtnMsgCancel", "tap UIBtnMsgConfirm");
      Assert.Equal(10, PlayerInfo.Instance.CP);
      Assert.Equal(0, PlayerInfo.Instance.GetLevelClearCount("THD", "Boss"));
      Assert.Equal(1, PlayerInfo.Instance.GetLevelClearResetCount("THD", "Boss"));
    }

    // ---- 6. sweeping a cleared level ----

    [Fact]
    public void SweepingAThreeStarLevelSpendsStrengthAndPaysAKeyGPAndStuff()
    {
      OnMap();
      Clear("THD", "01", 7);
      OpenLevel("THD", 1);
      int gp = PlayerInfo.Instance.GP, str = PlayerInfo.Instance.RemainStr;
      Boot.Run("tap UIBtnMsgClearForClear", "wait 3");
      Assert.Equal(str - 8, PlayerInfo.Instance.RemainStr);
      Assert.Equal(1, PlayerInfo.Instance.MagicKey);
      Assert.Equal(gp + 200, PlayerInfo.Instance.GP);   // LootGP_Value 100 times Random.Range(2, 3)
      Assert.Equal(1, PlayerInfo.Instance.ClearTimes);
      Assert.Equal("200", Find<UI_PointUnit>("UI_PointUnit(Clone)#2").UILabelCount.text);

      Boot.Run("tap UIBtnMsgAgain", "wait 3");
      Assert.Equal(str - 16, PlayerInfo.Instance.RemainStr);
      Assert.Equal(2, PlayerInfo.Instance.MagicKey);
    }

    [Fact]
    public void ASweepCostsACPForEachMissingStarAndStopsAtTheDayLimit()
    {
      OnMap();
      Clear("THD", "01", 1);
      OpenLevel("THD", 1);
      PlayerInfo.Instance.CP = 10;
      Boot.Run("tap UIBtnMsgClearForClear");
      Assert.Equal("2", Find<UILabel>("UILabelSpendValue").text);   // one star of three
      Boot.Run("tap UIBtnMsgConfirm", "wait 3");
      Assert.Equal(8, PlayerInfo.Instance.CP);
      Assert.Equal(1, PlayerInfo.Instance.MagicKey);

      PlayerInfo.Instance.ClearTimes = WorldDB.DayClearTimes;
      Boot.Run("tap UIBtnMsgAgain");
      Assert.NotNull(Boot.Find("DialogChargeForClear(Clone)"));
      Assert.Equal(1, PlayerInfo.Instance.MagicKey);
    }

    // ---- 7. the sky tower ----

    [Fact]
    public void TheTowerGoesUpAFloorWithItsStarsAndShowsTheNewTitle()
    {
      OnMap("JT/Boss");
      Boot.Run("tap UIBtnMsgTower", "wait 1");
      Assert.Equal(WorldDB.LevelMode.Tower, PlayerInfo.Instance.CurLevel.Mode);
      Assert.Null(Boot.Find("UIBtnMsgGoUp"));   // no stars yet

      WinAndReturn("Secret", "Tower", 7);   // a tower fight won with three stars: back on the tower
      Assert.NotNull(Ready());
      Assert.Equal(3, PlayerInfo.Instance.TowerInfos.StarCount);
      Boot.Run("tap UIBtnMsgGoUp");
      Assert.Equal("New title: Tower Guard I!", Find<UILabel>("DialogConfirmTitleUp(Clone)/UILabelTitle").text);
      Assert.Equal(1, PlayerInfo.Instance.TowerInfos.TowerLevel);
      Assert.Equal(1, PlayerInfo.Instance.TowerInfos.TowerLevelMax);
      Assert.Equal(0, PlayerInfo.Instance.TowerInfos.StarCount);

      Boot.Run("tap DialogConfirmTitleUp(Clone)", "tap UIBtnMsgGoDown");
      Assert.Equal(0, PlayerInfo.Instance.TowerInfos.TowerLevel);
      Assert.Equal(1, PlayerInfo.Instance.TowerInfos.TowerLevelMax);
    }

    [Fact]
    public void TheTowerRankingListsTheServersGroupAndReturnsToTheTower()
    {
      OnMap("JT/Boss");
      Boot.Run("tap UIBtnMsgTower", "wait 1", "tap UIBtnMsgTowerRanking", "wait 0.5");
      Assert.Single(SceneWorld.Instance.CurContent.GetComponentsInChildren<ItemCSG>());
      Boot.Run("tap UIBtnMsgReturn", "wait 0.5");
      Assert.Equal("Tower", PlayerInfo.Instance.CurLevel.Key);
      Assert.NotNull(Ready());
    }

    [Fact]
    public void WithNoFreeTriesLeftTheTowerIsFoughtForCPAndALargerLoot()
    {
      OnMap("JT/Boss");
      Boot.Run("wait 2");   // past the day's reset (three free tries)
      PlayerInfo.Instance.SetTowerFreeCount(0);
      PlayerInfo.Instance.SetTowerForceCount(2);
      Boot.Run("tap UIBtnMsgTower", "wait 1", "tap UIBtnMsgForceTower");
      Assert.NotNull(Boot.Find("DialogSomeLeak(Clone)"));   // no CP
      Assert.Empty(PlayerInfo.Instance.CurItemBalls);

      PlayerInfo.Instance.CP = WorldCfg.Inst.GetForceTowerSpend();
      Boot.Run("tap UIBtnMsgForceTower");
      Assert.Equal(3, PlayerInfo.Instance.TowerLootBias);   // the third paid try
      Assert.Equal(3, PlayerInfo.Instance.CurItemBalls.Count);   // the fight set up
    }

    // ---- 8. secret entrances ----

    [Fact]
    public void ASponsorsStoryLeadsToItsSecretLevel()
    {
      OnMap("DJS/Boss", "YC/Boss");
      Boot.Run("tap UIBtnMsgEtt#1", "wait 1.1");   // the Dragon Cart's entrance (opened by Ye City)
      Assert.Equal(1, PlayerPrefs.GetInt("Secret_Dialog_DL"));
      for (int i = 0; i < 5 && SceneWorld.Instance.CurContent.GetComponent<DialogReadyConfirm>() == null; i++)
        Boot.Run("tap Mask", "wait 1.1");   // through the stories on show
      Assert.Equal("Secret", PlayerInfo.Instance.CurCity.Key);
      Assert.Equal("DL", PlayerInfo.Instance.CurLevel.Key);
      Assert.NotNull(Ready());
    }

    // ---- 9. the pet ----

    [Fact]
    public void ThePetIsFedForGPUnlockedForCPAndThenFetchesTheRankingRewards()
    {
      OnMap("XL/Boss");
      PlayerInfo.Instance.CP = 50;
      int gp = PlayerInfo.Instance.GP;
      Boot.Run("tap WorldPet(Clone)", "tap UIBtnMsgFeed");
      Assert.Equal(gp - 1000, PlayerInfo.Instance.GP);
      Assert.Equal(1, PlayerInfo.Instance.PetFeedCount);
      Assert.Null(Boot.Find("UIBtnMsgFeed"));   // one feed a cooldown
      Boot.Run("tap UIBtnMsgUnlock");
      Assert.True(PlayerInfo.Instance.PetUnlock);
      Assert.Equal(0, PlayerInfo.Instance.CP);

      int reward = PlayerInfo.Instance.GetRewardCSG("XL");
      Assert.True(reward > 0);
      Boot.Run("tap UI_UnlockPet(Clone)/UIBtnMsgClose", "tap WorldPet(Clone)", "wait 0.1", "tap WorldPet(Clone)");
      Assert.Equal(reward, PlayerInfo.Instance.GetRewardCSG("XL"));   // a tap on the way takes nothing before it arrives
      Boot.Run("wait 10");
      Assert.Equal(0, PlayerInfo.Instance.GetRewardCSG("XL"));
      Assert.True(PlayerInfo.Instance.GP >= gp - 1000 + reward);
    }

    [Fact]
    public void UnlockingThePetShortOfCPOpensTheCPStore()
    {
      OnMap("XL/Boss");
      Boot.Run("tap WorldPet(Clone)", "tap UIBtnMsgUnlock", "wait 0.5");
      Assert.False(PlayerInfo.Instance.PetUnlock);
      Assert.Equal("CP", SceneWorld.Instance.CurContent.GetComponent<DialogStore>().m_cate);
    }

    // ---- 9b. the stories that end on a map item (Tutorial_HeroDialog) ----

    /// <summary>Relaunches the player named and past the overture (no naming dialog, no overture's
    /// mask): on the map, the footstep's walk and its story alone.</summary>
    static void Relaunch()
    {
      PlayerInfo.Instance.Username = "Tester";
      PlayerPrefs.SetInt("Turtorial_Overture", 1);
      PlayerInfo.Instance.CacheSave();
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay", "wait 5");
    }

    [Fact]
    public void TheDragonsAndAHiddenChariotsStoriesEndOnTheirItemWhoseTapFreesTheBackKey()
    {
      OnMap("THD/*", "DJS/*", "XL/*");
      Relaunch();   // the footstep walks to Ye City: the dragon's story
      Boot.Run("tap UI_HeroDialog(Clone)", "tap WorldPet(Clone)");   // its mask on the pet, whose tap opens its feeding
      Assert.NotNull(Boot.Find("UI_UnlockPet(Clone)"));
      Boot.Run("tap UI_UnlockPet(Clone)/UIBtnMsgClose", "key escape");
      Assert.NotNull(DialogQuit.Instance);

      OnMap("THD/*", "DJS/*", "XL/*", "YC/*");
      Relaunch();   // to Jieting: the Dragon Cart's hidden chariot
      Boot.Run("tap UI_HeroDialog(Clone)", "tap UIBtnMsgEtt#1", "wait 1.1");   // its mask on the entrance, whose tap tells its story
      Assert.Equal(1, PlayerPrefs.GetInt("Secret_Dialog_DL"));
      Boot.Run("tap UI_HeroDialog(Clone)", "wait 0.5", "key escape", "wait 0.5", "key escape");   // the ready dialog, back to the map, the quit dialog
      Assert.NotNull(DialogQuit.Instance);
    }

    // ---- 10. shortage popups and the spend confirm ----

    [Fact]
    public void TheSpendConfirmChargesItsCurrencyBeforeConfirmingOrOpensItsShortage()
    {
      OnMap();
      Boot.Run("wait 2");   // past the day's strength refill
      PlayerInfo p = PlayerInfo.Instance;
      p.GP = 10; p.CP = 10; p.MagicKey = 10; p.RemainStr = 10;
      foreach (string k in new[] { "GP", "CP", "Key", "Str" })
      {
        int confirmed = 0;
        SceneWorld.Instance.PupopSpendConfirm("", k, 4, SceneWorld.Instance.CurContent).OnConfirm = () => confirmed++;
        Boot.Run("tap UIBtnMsgConfirm");
        Assert.Equal(1, confirmed);
      }
      Assert.Equal(new[] { 6, 6, 6, 6 }, new[] { p.GP, p.CP, p.MagicKey, p.RemainStr });

      SceneWorld.Instance.PupopSpendConfirm("", "Key", 7, SceneWorld.Instance.CurContent);
      Boot.Run("tap UIBtnMsgConfirm");
      Assert.NotNull(Boot.Find("DialogSomeLeak(Clone)"));
      Assert.Equal(6, p.MagicKey);
    }

    // ---- 11. scene transition and routing ----

    [Fact]
    public void TheWorldSceneReopensTheScreenThatTheFightWasStartedFrom()
    {
      OnMap();
      OpenLevel("THD", 1);
      ReturnToWorld();   // a fight not won: nothing cleared
      Assert.Equal("THD", DialogCity.Instance.Info.Key);

      PlayerInfo.Instance.CurCity = null;
      ReturnToWorld();
      Assert.NotNull(DialogWorld.Instance);
    }

    [Fact]
    public void EndingIsShownOnceWhenAskedAgain()
    {
      OnMap();
      SceneWorld.Instance.ShowEnding();
      GameObject ending = SceneWorld.Instance.CurContent;
      SceneWorld.Instance.ShowEnding();
      Assert.Same(ending, SceneWorld.Instance.CurContent);
    }
  }
}
