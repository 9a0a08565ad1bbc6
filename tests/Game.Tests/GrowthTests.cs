// Heroes, vehicles and aides: each growth screen reached by taps from the world map, and the rules
// under them.
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
  /// <summary>
  /// Drives the growth screens through scripted taps and waits, then checks the result twice: on
  /// the live PlayerInfo.Instance through P, and on the save as reread by Save. Every test first
  /// builds its player with SavedPlayer. SavedPlayer writes the player to the save and reboots, so
  /// the state under test is loaded by the game's own load path. Steps passed to Boot.Run run in
  /// order, and the waits give animations and per-second timers time to finish before the asserts.
  /// Numbers in the asserts start from a new player's defaults, such as 10000 GP and HX as the
  /// current vehicle.
  /// </summary>
  public class GrowthTests
  {
    /// <summary>A saved player who has cleared Peach Garden's levels 01..06 (they open the hero,
    /// vehicle and aide screens) and the given "CITY/LEVEL"s, named and past the overture as such a
    /// player is, who has played today (the day's reset done), changed by setup; then Play loads it
    /// onto the world map.</summary>
    static void SavedPlayer(Action<PlayerInfo> setup = null, params string[] cleared)
    {
      // Each test starts from a new save, so GP, CP and stuff counts begin at a new player's
      // values. Asserts such as 10000 - 1500 = 8500 GP depend on that.
      Boot.NewSave();
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay", "wait 1");   // a new player: PlayerInfo.Init, the save written
      PlayerInfo p = PlayerInfo.Instance;
      foreach (string lv in new[] { "01", "02", "03", "04", "05", "06" })
        p.AddLevelClearInfo("THD", lv, 1);
      // Each entry must have the form "CITY/LEVEL". An entry without '/' makes the second Split
      // index throw.
      foreach (string cl in cleared)
        p.AddLevelClearInfo(cl.Split('/')[0], cl.Split('/')[1], 1);
      p.Username = "Tester";
      // The overture flag is kept in PlayerPrefs rather than in the PlayerInfo save, so it is set
      // there directly.
      PlayerPrefs.SetInt("Turtorial_Overture", 1);
      p.ResetRevStrTime();
      // Without this CacheSave, the next Boot.Start would load the player as it was first written,
      // with none of the clears or the name.
      p.CacheSave();
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay", "wait 2");   // PlayerInfo.Load: the map; the day's first second resets the day
      // Setup changes the loaded player, which is then saved and booted once more. This way, rules
      // applied on load see the change, for example the life and strength counters rebuilt from
      // time stamps.
      if (setup != null)
      {
        setup(PlayerInfo.Instance);
        PlayerInfo.Instance.CacheSave();
        Boot.Start();
        Boot.Run("tap UIBtnMsgPlay", "wait 2");
      }
    }

    /// <summary>The save file as written (its keys, read without loading them into the game).</summary>
    static PlayerInfo Save()
    {
      PlayerInfo back = new PlayerInfo();
      back.Cache();
      return back;
    }

    /// <summary>
    /// Rereads PlayerInfo.Instance on every use instead of holding it, so it follows the instance
    /// after each reboot in SavedPlayer.
    /// </summary>
    static PlayerInfo P { get { return PlayerInfo.Instance; } }

    /// <summary>
    /// Fails with the object's name when it is not on screen, instead of throwing a null reference
    /// on GetComponent.
    /// </summary>
    static string Text(string name)
    {
      GameObject go = Boot.Find(name);
      Assert.True(go != null, "no " + name + " on screen");
      return go.GetComponent<UILabel>().text;
    }

    // ---- 1. hero (ball) grow

    [Fact]
    public void HeroPowerUpSpendsTheBallsStuffAndRaisesItsPower()
    {
      SavedPlayer();   // Huang Zhong's CurveArea ball: rank 2, power 10, six CurveArea stuff of rank 0
      Boot.Run("tap UIBtnMsgHero", "tap AnchorGEN_3/BallGrowNode(Clone)", "tap UIBtnMsgPower", "wait 3");

      // five slots, 1000 XP each: levels 10..13 cost 1100+1200+1300+1400
      Assert.Equal(14f, P.GetBallPower("CurveArea"));
      // Six stuff less the five placed leaves one. Its save key joins the ball key and the stuff
      // rank: Stuff_CurveArea_0.
      Assert.Equal(1, P.GetStuffCount("CurveArea", 0));
      // The 15 is the cap for rank 2. The cap test below reaches exactly that.
      Assert.Equal("Lv.14/15", Text("UILabelLevel"));
      Assert.Equal(14f, Save().CacheGetFloat("CurveArea_PW", 0f));
      Assert.Equal(1, Save().CacheGetInt("Stuff_CurveArea_0", -1));
    }

    [Fact]
    public void HeroBoostAtThePowerCapSpendsMBAndRaisesTheRank()
    {
      // Power 15 is the cap for rank 2, so Boost rather than Power is offered. Six rank-2 MB are
      // enough for the cost of 5.
      SavedPlayer(p => { p.SetItemBallPower(Ball.ItemBallType.CurveArea, 15f); p.SetStuffCount("MB", 2, 6); });
      Boot.Run("tap UIBtnMsgHero", "tap AnchorGEN_3/BallGrowNode(Clone)", "tap UIBtnMsgBoost", "wait 1");

      Assert.Equal(3, P.GetBallRank("CurveArea"));
      Assert.Equal(1, P.GetStuffCount("MB", 2));   // rank 2 -> 3 costs BallBoostSpend[1] = 5
      Assert.NotNull(Boot.Find("DialogConfirmBoost(Clone)"));
      // The rank is saved under the bare ball key, and the power under the key with _PW.
      Assert.Equal(3, Save().CacheGetInt("CurveArea", 0));
    }

    [Fact]
    public void HeroPowerUpWithoutStuffPointsToTheLevelThatDropsIt()
    {
      SavedPlayer(p => p.SetStuffCount("CurveArea", 0, 0));
      Boot.Run("tap UIBtnMsgHero", "tap AnchorGEN_3/BallGrowNode(Clone)", "tap UIBtnMsgPower");
      Assert.NotNull(Boot.Find("UI_StuffDesc(Clone)"));

      // Collect moves CurCity and CurLevel to a level whose loot holds the missing stuff.
      Boot.Run("tap UIBtnMsgCollect", "wait 1");
      Assert.Equal("THD", P.CurCity.Key);        // the cleared level whose loot has the stuff
      Assert.Equal("04", P.CurLevel.Key);
    }

    [Fact]
    public void AFirstHerosPowerUpWithoutTokensPointsToALevelRightAfterPeachGarden03()
    {
      SavedPlayer(p => p.SetStuffCount("CurveMulti", 0, 0));
      // Only THD 01..03 stay cleared. CompareOrdinal orders these zero-padded two-digit keys as
      // numbers, so "04".."06" compare greater than "03" and are removed.
      P.ClearInfos.RemoveAll(c => c.CityKey == "THD" && string.CompareOrdinal(c.LevelKey, "03") > 0);   // just past 03
      Boot.Run("tap UIBtnMsgHero", "tap AnchorGEN_4/BallGrowNode(Clone)", "tap UIBtnMsgPower", "tap UIBtnMsgCollect", "wait 1");   // Ma Chao
      Assert.Equal("THD", P.CurCity.Key);
      // Levels up to 04 are allowed, which covers the first level past the cleared ones.
      Assert.True(string.CompareOrdinal(P.CurLevel.Key, "04") <= 0, P.CurLevel.Key);
    }

    [Fact]
    public void EveryHerosTokensDropByTheLevelThatGivesTheHero()
    {
      SavedPlayer();
      // The world's levels are cleared one at a time in order. Each check therefore runs with only
      // the levels so far, so a hero's stuff must be findable as soon as the level that gives the
      // hero is cleared.
      P.ClearInfos.Clear();
      foreach (WorldDB.CityInfo city in WorldDB.Instance.Cities)
        foreach (WorldDB.LevelInfo level in city.Levels)
        {
          P.AddLevelClearInfo(city.Key, level.Key, 1);
          foreach (var kvp in LocalDataProvoider.HeroUnlockInfos)
            if (kvp.Value.City == city.Key && kvp.Value.Level == level.Key)
              Assert.True(WorldDB.Instance.FindUnlockLevelByStuff(kvp.Key) != null, kvp.Key);
          if (city.Key == "THD" && level.Key == "03")   // the hero screen opens on the first three heroes
            foreach (string first in new[] { "CurveArea", "LineMulti", "CurveMulti" })
              Assert.True(WorldDB.Instance.FindUnlockLevelByStuff(first) != null, first);
        }
    }

    // ---- 2. combine MB stones

    [Fact]
    public void CombineMakesOneStoneOfTheNextRankFromThree()
    {
      // Four rank-1 MB are set. Three make one of rank 2 and one is left.
      SavedPlayer(p => p.SetStuffCount("MB", 1, 4), "DJS/Boss");   // the magic store opens with Dongjun's boss
      Boot.Run("tap ItemMagicStore", "tap UIBtnCombin", "wait 1");

      Assert.Equal(1, P.GetStuffCount("MB", 2));
      Assert.Equal(1, P.GetStuffCount("MB", 1));
      Assert.Equal(1, Save().CacheGetInt("Stuff_MB_2", 0));
    }

    // ---- 3. garage

    [Fact]
    public void GarageForceUnlocksALockedVehicleForCPAndMakesItCurrent()
    {
      // 1200 CP against the price of 1000 leaves 200.
      SavedPlayer(p => p.CP = 1200);
      Boot.Run("tap UIBtnMsgVehicle", "tap UIBtnMsgVehicle#2");   // the Dragon Cart, locked
      Assert.Equal("1000", Text("UILabelSpendValue"));
      Boot.Run("tap UIBtnMsgConfirm", "wait 1");
      Assert.True(P.VehicleInfos.ContainsKey("DL"));
      Assert.Equal(200, P.CP);
      // Unlocking does not switch the vehicle. A second tap on the unlocked card makes it current,
      // and that choice is saved.
      Assert.Equal("HX", P.CurVehicle);

      Boot.Run("tap UIBtnMsgVehicle#2");
      Assert.Equal("DL", P.CurVehicle);
      Assert.Equal("DL", Save().CacheGetString("CurVehicle"));
    }

    [Fact]
    public void ForceUnlockCostsHalfWhileTheVehiclesActivityRuns()
    {
      // The Activity_Buy_DL flag, stamped with the current time, halves the price from 1000 to
      // 500, so 600 CP becomes 100.
      SavedPlayer(p => { p.CP = 600; p.SetFlags("Activity_Buy_DL", DateTime.Now.ToString()); });
      Boot.Run("tap UIBtnMsgVehicle", "tap UIBtnMsgVehicle#2");
      Assert.Equal("500", Text("UILabelSpendValue"));
      Boot.Run("tap UIBtnMsgConfirm");
      Assert.Equal(100, P.CP);
      Assert.True(P.VehicleInfos.ContainsKey("DL"));
    }

    // ---- 4. vehicle powerup, boost, final boost, skill

    [Fact]
    public void VehiclePowerupSpendsGearsAndGPThenBoostSpendsCoresAndGP()
    {
      SavedPlayer(p => p.SetStuffCount("CoreHX_0", 3));   // a new player's three Gears, 10000 GP
      Boot.Run("tap UIBtnMsgVehicle", "tap UIBtnMsgBoost_0");
      // 1500 GP is paid at confirmation: 10000 - 1500 leaves 8500.
      Assert.Equal("1500", Text("UILabelPowerSpend"));   // three Gears placed, 500 GP each
      Boot.Run("tap UIBtnMsgPowerConfirm", "wait 3");
      Assert.Equal(5f, P.VehicleInfos["HX"].PowerupRanks[0]);   // 3000 XP: levels 0..4, the rank's cap
      Assert.Equal(0, P.GetStuffCount("Gear", 0));
      Assert.Equal(8500, P.GP);

      // The boost takes the three Cores and 2000 GP, so 8500 becomes 6500.
      Boot.Run("tap UIBtnMsgBoostConfirm", "wait 1");
      Assert.Equal(1, P.VehicleInfos["HX"].BoostRanks[0]);
      Assert.Equal(0, P.GetStuffCount("CoreHX_0"));
      Assert.Equal(6500, P.GP);
      Assert.NotNull(Boot.Find("DialogConfirmBoost(Clone)"));
      // Save keys are numbered by the boost slot: BT for the boost rank and PW for the power.
      Assert.Equal(1, Save().CacheGetInt("Vehicle_HX_BT_0", 0));
      Assert.Equal(5f, Save().CacheGetFloat("Vehicle_HX_PW_0", 0f));
    }

    [Fact]
    public void VehiclePowerupWithoutGearsShowsWhereToCollectThem()
    {
      SavedPlayer(p => p.SetStuffCount("Gear", 0, 0));
      Boot.Run("tap UIBtnMsgVehicle", "tap UIBtnMsgBoost_0", "tap UIBtnMsgPowerConfirm");
      Assert.NotNull(Boot.Find("UI_StuffDesc(Clone)"));
      // With no Gears, the stuff dialog shows and nothing is spent: power stays 0 and GP stays
      // 10000.
      Assert.Equal(0f, P.VehicleInfos["HX"].PowerupRanks[0]);
      Assert.Equal(10000, P.GP);
    }

    [Fact]
    public void FinalBoostActivatesOnceEveryBoostIsFinished()
    {
      SavedPlayer(p =>
      {
        // Slots 0..2 are set to boost 4 and power 25, the state the final boost checks for.
        for (int i = 0; i < 3; i++)
        {
          p.SetVehicleBoostInfo("HX", i, 4);
          p.SetVehiclePowerupInfo("HX", i, 25f);
        }
        p.SetStuffCount("CoreHX_0", 100);
        p.GP = 1000;
      });
      // Slot 3 is the final boost. Its Act button appears only when slots 0..2 are finished.
      Boot.Run("tap UIBtnMsgVehicle", "tap UIBtnMsgBoost_3", "tap UIBtnMsgAct", "wait 1");

      Assert.True(P.VehicleInfos["HX"].IsFinalActive);
      Assert.Equal(0, P.GetStuffCount("CoreHX_0"));
      // Both end at zero, so this activation uses up all 100 Cores and all 1000 GP given.
      Assert.Equal(0, P.GP);
      Assert.True(Save().CacheGetBool("Vehicle_HX_FAct", false));
    }

    [Fact]
    public void VehicleSkillInfoShowsTheSkillAndCloses()
    {
      SavedPlayer();
      Boot.Run("tap UIBtnMsgVehicle", "tap UIBtnMsgBoostSkill");
      // The text is compared with the localized string, so the test does not depend on the
      // wording.
      Assert.Equal(Localization.instance.Get("VehicleSkill_HX"), Text("UILabelDescBody"));
      Boot.Run("tap UIBtnMsgGrowYes", "wait 1");
      Assert.Null(Boot.Find("VehicleSkillConfirm(Clone)"));
    }

    // ---- 5. vehicle lives

    /// <summary>Back on the map from a lost fight's Restart with no life left (UI_MsgBoxLoss): the
    /// world scene's Director shows the fight's city and the life dialog.</summary>
    static void BackFromAFightWithNoLifeLeft()
    {
      // City and level come first so the reloaded World scene can show the fight's city. LifeLeak
      // is OR'd in, which keeps any flags already set.
      P.CurCity = WorldDB.Instance.FindCityByKey("THD");
      P.CurLevel = WorldDB.Instance.FindLevelByKey(P.CurCity, "06");
      P.FRetFlag |= PlayerInfo.FightReturnFlag.LifeLeak;
      Common.Instance.LoadSceneTranslate("World");
      Boot.Run("wait 2");
    }

    [Fact]
    public void OutOfLivesAfterAFightTheLifeDialogRefillsThemForGP()
    {
      SavedPlayer(p => p.SetVehicleLife("HX", 0));
      BackFromAFightWithNoLifeLeft();
      Boot.Run("tap UIBtnMsgFill");

      Assert.Equal(5, P.VehicleInfos["HX"].LifeCount);
      // A refill sets the lives to 5 and takes exactly VehicleLifeRevExpend from the 10000 GP.
      Assert.Equal(10000 - VehicleDB.VehicleLifeRevExpend, P.GP);
      Assert.Equal(5, Save().CacheGetInt("Vehicle_HX_Life", 0));
      Boot.Run("tap UIBtnMsgChange");   // or ride another vehicle: the garage
      Assert.NotNull(SceneWorld.Instance.CurContent.GetComponent<DialogVehicleList>());
    }

    [Fact]
    public void LivesComeBackWithTheTimeAwayUpToFive()
    {
      // 450 s at 300 s a life gives one whole life and 150 s over. One life takes 4 to the maximum
      // of 5, so the 150 s is dropped and the counter restarts.
      SavedPlayer(p => { p.SetVehicleLife("HX", 4); p.UpdateVehicleLifeRevTS("HX", 450); });   // HX: a life every 300 s
      Boot.Run("wait 2");
      Assert.Equal(5, P.VehicleInfos["HX"].LifeCount);
      Assert.True(P.VehicleInfos["HX"].LifeRevCounter < 60);   // full: the counter starts again
      Assert.Equal(5, Save().CacheGetInt("Vehicle_HX_Life", 0));
    }

    [Fact]
    public void ALifeComesBackForEachWholeIntervalAndTheRestIsKept()
    {
      SavedPlayer(p => { p.SetVehicleLife("HX", 3); p.UpdateVehicleLifeRevTS("HX", 450); });   // HX: a life every 300 s
      Boot.Run("wait 2");
      Assert.Equal(4, P.VehicleInfos["HX"].LifeCount);
      // From 3 lives, the same 450 s gives one life and keeps the 150 s. The range up to 200
      // allows for the seconds spent booting and waiting.
      Assert.InRange(P.VehicleInfos["HX"].LifeRevCounter, 150, 200);
    }

    [Fact]
    public void TheLifeDialogWithTooFewGPSendsToTheGPStore()
    {
      // GP one short of the refill cost means no Fill button. Pay opens the GP store and the lives
      // stay at 0.
      SavedPlayer(p => { p.SetVehicleLife("HX", 0); p.GP = VehicleDB.VehicleLifeRevExpend - 1; });
      BackFromAFightWithNoLifeLeft();
      Assert.Null(Boot.Find("UIBtnMsgFill"));
      Boot.Run("tap UIBtnMsgPay");
      Assert.NotNull(SceneWorld.Instance.CurContent.GetComponent<DialogStore>());
      Assert.Equal(0, P.VehicleInfos["HX"].LifeCount);
    }

    // ---- 6. strength

    [Fact]
    public void StrengthRefillsForCPAndTheMagicStoneFillsItToTheMax()
    {
      SavedPlayer(p => { p.RemainStr = 40; p.CP = 100; });
      Boot.Run("tap UIBtnMsgStr", "tap UIBtnMsgMagicStone", "tap UIBtnMsgTake");
      // The magic stone fills from 40 to MaxStr and counts one take.
      Assert.Equal(P.MaxStr, P.RemainStr);
      Assert.Equal(1, P.MagicStoneInfos.TakeCount);

      Boot.Run("tap UIBtnMsgFill");
      // The day's first refill adds 100 above the maximum for 50 CP: 100 CP becomes 50.
      Assert.Equal(P.MaxStr + 100, P.RemainStr);
      Assert.Equal(50, P.CP);
      Assert.Equal(1, P.StrFillTimes);
      Assert.Equal(P.MaxStr + 100, Save().CacheGetInt("RemainStr", 0));
    }

    [Fact]
    public void StrengthComesBackOneAPointEveryFiveMinutesUpToTheMax()
    {
      // Three whole 300 s intervals plus a 10 s margin give exactly three points: 40 becomes 43.
      SavedPlayer(p => { p.RemainStr = 40; p.CacheSetString("RevStrTS", DateTime.Now.AddSeconds(-3 * 300 - 10).ToString()); });
      Boot.Run("wait 2");
      Assert.Equal(43, P.RemainStr);
    }

    [Fact]
    public void TheRefillPriceRisesWithTheRefillsOfTheDay()
    {
      // At 99 CP against a price of 100 only Pay is offered, and strength stays at 0.
      SavedPlayer(p => { p.RemainStr = 0; p.CP = 99; p.StrFillTimes = 2; });   // the third refill costs 100
      Boot.Run("tap UIBtnMsgStr");
      Assert.Null(Boot.Find("UIBtnMsgFill"));
      Assert.NotNull(Boot.Find("UIBtnMsgPay"));
      Assert.Equal(0, P.RemainStr);
    }

    // ---- 7. aide wheel

    [Fact]
    public void AFirstFreeSpinOfTheAideWheelGivesTenShardsOfHX1()
    {
      SavedPlayer();
      Boot.Run("tap UIBtnMsgAide", "tap UIBtnMsgActive", "wait 5");
      Assert.Equal(0, P.GetAideSole("HX_1"));   // credited when the card is tapped
      Boot.Run("tap UI_AideSoleFetch(Clone)");

      Assert.Equal(10, P.GetAideSole("HX_1"));
      // The first spin of the day is free, so GP stays at 10000 and the day's count becomes 1.
      Assert.Equal(10000, P.GP);
      Assert.Equal(1, P.AidGainInfo.DayFetchCount);
      Assert.Equal(10, Save().CacheGetInt("Aide_Sole_HX_1", 0));
    }

    [Fact]
    public void SpinsAfterTheFreeOnesCostGP()
    {
      // With three spins already done today, the fourth costs 6000: 10000 becomes 4000 and the
      // count becomes 4.
      SavedPlayer(p => { p.UpdateDayFetchCount(3); p.IncreAideSole("HX_1", 1); });
      Boot.Run("tap UIBtnMsgAide");
      Assert.Equal("6000", Text("UILabelSpend"));
      Boot.Run("tap UIBtnMsgActive", "wait 5", "tap UI_AideSoleFetch(Clone)");
      Assert.Equal(4000, P.GP);
      Assert.Equal(4, P.AidGainInfo.DayFetchCount);
    }

    [Fact]
    public void ARefreshFillsTheWheelWithTheChosenAide()
    {
      // One free refresh. Choosing an aide spends it, and all four wheel slots become that aide.
      SavedPlayer(p => p.UpdateAideGainDayResetFreeCount(1));
      Boot.Run("tap UIBtnMsgAide", "tap UIBtnMsgRefresh", "tap DialogAideSelForGainNode(Clone)#1");   // CT_1, rank 1: always open

      Assert.Equal(new[] { "CT_1", "CT_1", "CT_1", "CT_1" }, P.AidGainInfo.DayFetchAides);
      Assert.Equal(0, P.AidGainInfo.DayResetFreeCount);
    }

    // ---- 8. aide unlock and boost

    [Fact]
    public void AideListBoostsAnAideForItsShardsThenUnlocksOne()
    {
      SavedPlayer(p => { p.IncreAideSole("HX_0", 10); p.IncreAideSole("HX_1", 10); });
      // HX_0 is owned, so Boost raises its rank and takes its 10 shards.
      Boot.Run("tap UIBtnMsgAide", "tap UIBtnMsgAideList", "tap UIBtnMsgBoost", "wait 4");   // HX_0, owned
      Assert.Equal(1, P.AideInfos["HX_0"].Rank);
      Assert.Equal(0, P.GetAideSole("HX_0"));   // rank 0 -> 1 of a rank-0 aide: AideBoostSpend[0] = 10
      Assert.NotNull(Boot.Find("DialogConfirmBoost(Clone)"));

      // The drag moves the list to the next card. HX_1 is not owned, so Boost unlocks it for its
      // 10 shards.
      Boot.Run("tap UIBtnMsgYes", "drag DragSnap -300 0", "wait 1", "tap UIBtnMsgBoost", "wait 4");   // the next card: HX_1
      Assert.True(P.AideInfos.ContainsKey("HX_1"));
      Assert.Equal(0, P.GetAideSole("HX_1"));
      Assert.NotNull(Boot.Find("DialogConfirmUnlock(Clone)"));
      Assert.Equal(1, Save().CacheGetInt("Aide_Rank_HX_0", 0));
      // An unlocked aide is saved under Aide_Key_ with its key as the value. The rank is saved
      // under Aide_Rank_.
      Assert.Equal("HX_1", Save().CacheGetString("Aide_Key_HX_1"));

      Boot.Run("tap UIBtnMsgYes", "tap UI_AideVehicleBtn(Clone)#2", "wait 1");   // the Dragon Cart's cards
      // The second vehicle button fills the list with that vehicle's cards, starting with DL_0.
      Assert.Equal("DL_0", SceneWorld.Instance.CurContent.GetComponentInChildren<UI_AideCardInVehicle>().Aide.Key);
    }

    [Fact]
    public void AideRaisesItsFireRateByItsNewLevel()
    {
      SavedPlayer();
      // The Aide is built outside any screen: its prefab is loaded under a bare root and Create is
      // called with HX_2's data.
      GameObject root = new GameObject("Root");
      GameObject go = Common.CreateObject((GameObject)Resources.Load("Vehicle/HX/Aide_0"), root);
      Aide aide = go.GetComponent<Aide>();
      aide.Create(root, 0, AideDB.Instance.FindAide("HX_2"));
      // Setting the energy to the first level-up threshold raises the aide to level 1.
      aide.CurEnergy = AideDB.AideLevelupEnergy[0];   // energy enough for level 1

      float mul;
      Assert.Equal(1, aide.CurLevel);
      Assert.True(aide.AttachGun.AttribModShootInterval.GetMul("AideRT", out mul));
      // The shoot-interval multiplier falls linearly from 1 at level 0 to 0.33 at level
      // AideRankMax - 1. Level 1 is the first step, and the float is compared to four decimals.
      Assert.Equal(Mathf.Lerp(1f, 0.33f, 1f / (AideDB.AideRankMax - 1)), mul, 4);
    }

    // ---- 9. the working aide of a vehicle

    [Fact]
    public void AVehiclesWorkingAideIsPickedFromTheUnlockedOnes()
    {
      // On load the unlocked HX_1 becomes the working aide.
      SavedPlayer(p => p.AddAide("HX_1"));   // an unlocked rank-1 aide replaces the vehicle's own
      Assert.Equal("HX_1", P.VehicleInfos["HX"].WorkingAide);
      // Init puts back the vehicle's own aide, HX_0.
      Boot.Run("tap UIBtnMsgVehicle", "tap UIBtnMsgAide#1", "tap UIBtnMsgInit");
      Assert.Equal("HX_0", P.VehicleInfos["HX"].WorkingAide);

      Boot.Run("tap UIBtnMsgAide#1", "tap DialogAideListNode(Clone)#7");   // CT_1..3, DL_1..3, HX_1
      Assert.Equal("HX_1", P.VehicleInfos["HX"].WorkingAide);
      // The choice is saved as Vehicle_HX_Aide.
      Assert.Equal("HX_1", Save().CacheGetString("Vehicle_HX_Aide"));
    }

    // ---- the rules under them

    [Fact]
    public void BallPowerStopsAtTheRanksCapAndTheSurplusIsLost()
    {
      // Levels 10..14 cost 1100+1200+1300+1400+1500 = 6500 XP. Three rank-1 stuff give only 6000,
      // so a fourth is placed.
      SavedPlayer(p => { p.SetStuffCount("CurveArea", 0, 0); p.SetStuffCount("CurveArea", 1, 5); });
      Boot.Run("tap UIBtnMsgHero", "tap AnchorGEN_3/BallGrowNode(Clone)", "tap UIBtnMsgPower");
      // 10 -> 15 needs 6500 XP: four stuff of 2000 are placed and spent, 1500 XP is lost
      Assert.Equal(15f, P.GetBallPower("CurveArea"));
      Assert.Equal(1, P.GetStuffCount("CurveArea", 1));
    }

    [Fact]
    public void ABoostNeedsItsStonesAndABallAtTheLastRankHasNoBoost()
    {
      // Four rank-2 MB are one short of the 5 the boost costs, so the rank and the count stay as
      // they are.
      SavedPlayer(p => { p.SetItemBallPower(Ball.ItemBallType.CurveArea, 15f); p.SetStuffCount("MB", 2, 4); });
      Boot.Run("tap UIBtnMsgHero", "tap AnchorGEN_3/BallGrowNode(Clone)", "tap UIBtnMsgBoost");
      Assert.Equal(2, P.GetBallRank("CurveArea"));
      Assert.Equal(4, P.GetStuffCount("MB", 2));
      Assert.NotNull(Boot.Find("UI_StuffDesc(Clone)"));
      Assert.NotNull(Boot.Find("UIBtnMsgCombin"));   // MB above rank 1: combine them

      // A second SavedPlayer starts over from a new save, this time for a ball at rank 5 with
      // power 30.
      SavedPlayer(p => { p.SetItemBallRank(Ball.ItemBallType.CurveArea, 5); p.SetItemBallPower(Ball.ItemBallType.CurveArea, 30f); });
      Boot.Run("tap UIBtnMsgHero", "tap AnchorGEN_3/BallGrowNode(Clone)");
      Assert.Null(Boot.Find("UIBtnMsgBoost"));
      Assert.Null(Boot.Find("UIBtnMsgPower"));
      Assert.NotNull(Boot.Find("UIBtnMsgYes"));
    }

    [Fact]
    public void VehiclePowerStopsAtTheBoostRanksCapUntilTheBoost()
    {
      // Rank-0 Gears are used first, and three of them reach the cap, so the five rank-1 Gears are
      // untouched.
      SavedPlayer(p => p.SetStuffCount("Gear", 1, 5));   // 5 x 2000 XP; rank 0 caps power at 5 (3000 XP)
      Boot.Run("tap UIBtnMsgVehicle", "tap UIBtnMsgBoost_0", "tap UIBtnMsgPowerConfirm", "wait 3");
      Assert.Equal(5f, P.VehicleInfos["HX"].PowerupRanks[0]);
      Assert.Equal(0, P.GetStuffCount("Gear", 0));
      Assert.Equal(5, P.GetStuffCount("Gear", 1));   // three Gears of rank 0 were enough
      // At the cap, only Boost is offered.
      Assert.NotNull(Boot.Find("UIBtnMsgBoostConfirm"));
      Assert.Null(Boot.Find("UIBtnMsgPowerConfirm"));
    }

    [Fact]
    public void ABoostWithoutEnoughCoresOrGPChangesNothing()
    {
      // Power is at the rank-0 cap of 5, but two Cores are one short of the three the boost takes.
      // Rank, Cores and GP stay unchanged.
      SavedPlayer(p => { p.SetVehiclePowerupInfo("HX", 0, 5f); p.SetStuffCount("CoreHX_0", 2); });
      Boot.Run("tap UIBtnMsgVehicle", "tap UIBtnMsgBoost_0", "tap UIBtnMsgBoostConfirm");
      Assert.Equal(0, P.VehicleInfos["HX"].BoostRanks[0]);
      Assert.Equal(2, P.GetStuffCount("CoreHX_0"));
      Assert.Equal(10000, P.GP);
      Assert.NotNull(Boot.Find("UI_StuffDesc(Clone)"));
    }

    [Fact]
    public void TheFinalBoostWaitsForEveryOtherBoost()
    {
      // The boost slots are left unfinished, so even with 100 Cores and 1000 GP the final boost
      // offers only Yes.
      SavedPlayer(p => { p.SetStuffCount("CoreHX_0", 100); p.GP = 1000; });
      Boot.Run("tap UIBtnMsgVehicle", "tap UIBtnMsgBoost_3");
      Assert.Null(Boot.Find("UIBtnMsgAct"));
      Assert.NotNull(Boot.Find("UIBtnMsgYes"));
      Assert.False(P.VehicleInfos["HX"].IsFinalActive);
    }

    [Fact]
    public void AnAideUnlocksOnlyWithItsShardsAndBoostsNoHigherThanTheLastRank()
    {
      // Nine shards are one short of the ten an unlock takes.
      SavedPlayer(p => p.IncreAideSole("HX_1", 9));
      Boot.Run("tap UIBtnMsgAide", "tap UIBtnMsgAideList", "tap UIBtnMsgBoost", "wait 4");   // HX_1
      Assert.False(P.AideInfos.ContainsKey("HX_1"));
      Assert.Equal(9, P.GetAideSole("HX_1"));

      // HX_0 at rank 3 with 500 shards shows that the boost stops at the last rank and spends
      // nothing.
      SavedPlayer(p => { p.SetAideRank("HX_0", 3); p.IncreAideSole("HX_0", 500); });
      Boot.Run("tap UIBtnMsgAide", "tap UIBtnMsgAideList", "drag DragSnap 300 0", "wait 1", "tap UIBtnMsgBoost", "wait 4");   // HX_1, then HX_0
      Assert.Equal(3, P.AideInfos["HX_0"].Rank);   // AideBoostSpend has four ranks: 3 is the last
      Assert.Equal(500, P.GetAideSole("HX_0"));
    }

    [Fact]
    public void APaidRefreshOfTheWheelCostsCPByTheRefreshesOfTheDay()
    {
      // Two builds today with no free refresh left: the paid refresh costs 50 CP, so 100 becomes
      // 50, and it opens the aide choice.
      SavedPlayer(p => { p.CP = 100; p.UpdateAideGainDayResetCount(2); p.UpdateAideGainDayResetFreeCount(0); });   // built twice today: 50 CP
      Boot.Run("tap UIBtnMsgAide", "tap UIBtnMsgRefresh");
      Assert.Equal("50", Text("UILabelSpendValue"));
      Boot.Run("tap UIBtnMsgConfirm");
      Assert.Equal(50, P.CP);
      Assert.NotNull(Boot.Find("DialogAideSelForGain(Clone)"));
    }
  }
}
