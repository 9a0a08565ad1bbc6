// The meta game: store, merchant, missions, achievements, gambles, the bars, tutorials,
// naming, the daily reset and clock, options, the back key, share and analytics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
  public class MetaTests
  {
    /// <summary>A new player (Play: Init, the save, the intro), then that saved player back on the
    /// world map (Play: Load). before runs on the saved player first, as a won fight would have.</summary>
    static void World(Action before = null, bool overture = false)
    {
      Boot.NewSave();
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay", "wait 1");
      if (!overture)
        PlayerPrefs.SetInt("Turtorial_Overture", 1);
      if (before != null)
      {
        before();
        PlayerInfo.Instance.CacheSave();
      }
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay", "wait 3");
      Assert.NotNull(SceneWorld.Instance);
    }

    static PlayerInfo P { get { return PlayerInfo.Instance; } }

    static string Text(string name)
    {
      GameObject go = Boot.Find(name);
      return go == null ? null : go.GetComponent<UILabel>().text;
    }

    static void ClearCity(string city)
    {
      foreach (WorldDB.LevelInfo li in WorldDB.Instance.FindCityByKey(city).Levels)
        P.AddLevelClearInfo(city, li.Key, 1);
    }

    // 1. Store
    [Fact]
    public void StoreSellsABagForGemsAndPaysItOut()
    {
      World();
      P.CP = 300;
      Umeng.CallLog.Lines.Clear();
      Boot.Run("tap UIBtnMsgMore", "tap UIBtnMsgStore", "wait 1", "tap UIBtnMsgBuy#1", "wait 1");   // ZM_STG_1: 288 gems, STG_2+9

      Assert.Equal(12, P.CP);
      Assert.Equal(9, P.GetStuffCount(VehicleDB.StuffKey + "_2"));
      Assert.NotNull(Boot.Find("DialogMissionListTake(Clone)"));
      Assert.Contains("GA.Buy(ZM_STG_1,1,288)", Umeng.CallLog.Lines);
    }

    [Fact]
    public void ACampsHeroBagGivesThatCampsHeroesTheirTokens()
    {
      World();
      P.CP = 300;
      Boot.Run("tap UIBtnMsgMore", "tap UIBtnMsgStore", "wait 1", "tap UIBtnMsgBuy#4", "wait 1");   // ZM_STB_U: STB_U_2+9, no Wu hero owned yet

      Assert.Equal(12, P.CP);
      Assert.Equal(9, PartnerDB.Instance.Partners.Where(h => h.Camp == "U").Sum(h => P.GetStuffCount(h.BallKey + "_2")));
      Assert.DoesNotContain(Boot.Find("DialogMissionListTake(Clone)").GetComponentsInChildren<UILabel>(), l => l.text.Contains("Stuff_"));
    }

    [Fact]
    public void StoreGrantsNothingForUnpaidBillingOrARefusedCode()
    {
      World();
      Boot.Run("tap UIBtnMsgCP", "wait 1", "tap UIBtnMsgBuy#1", "wait 1");   // the top bar's gem button: the CP tab

      Assert.Equal(0, P.CP);
      Assert.Equal(0, P.FillMoney);
      Assert.False(Common.Instance.Mask.gameObject.activeSelf);   // the mask is released
      Assert.Contains("not paid", Text("UILabelMsg"));

      Boot.Run("tap UIBtnMsgKEY", "wait 1.5", "tap UIBtnMsgBuy#4", "wait 1");   // the exchange-code row
      Boot.Find("UIInputExNum").GetComponent<UIInput>().text = "GIFT2024";     // as typed
      Boot.Run("tap UIBtnMsgYes", "wait 1");

      Assert.Null(Boot.Find("DialogExNum(Clone)"));
      Assert.Contains(Boot.Find("UI Root").GetComponentsInChildren<UILabel>(), l => l.text.Contains("InvalidCode"));
      Assert.Equal(0, P.MagicKey);
    }

    [Fact]
    public void DoBuyActionDoublesTheFirstTopUpAndSplitsBallStuff()
    {
      World();
      ProductManager pm = ProductManager.Instance;
      pm.SubmitUpdateProduct();           // as the store does when it opens
      pm.DoBuyAction("ZM_CP_1");          // RMB 6: CP+60, doubled as the first top-up
      pm.DoBuyAction("ZM_CP_1");          // not doubled again
      Assert.Equal(180, P.CP);
      Assert.Equal(12, P.FillMoney);
      Assert.Equal(180, P.BuyCP);

      pm.DoBuyAction("ZM_GP_1");          // GP+75000, counted as bought
      Assert.Equal(10000 + 75000, P.GP);
      Assert.Equal(75000, P.BuyGP);

      pm.DoBuyAction("ZM_BAG_Z");         // STB_A_3+48 over 3 random heroes, STG_3+48, MB_3+9
      Assert.Equal(48, P.GetStuffCount(VehicleDB.StuffKey + "_3"));
      Assert.Equal(9, P.GetStuffCount("MB_3"));
    }

    // 2. Merchant
    [Fact]
    public void MerchantSellsGoodsAndRefreshesForGems()
    {
      World(() => P.AddLevelClearInfo("THD", "Boss", 1));   // the merchant comes once THD's boss falls
      Boot.Run("tap ItemMerchant", "wait 1");
      PlayerInfo.GoodsItem gear = P.GoodsInfos.Items[2];     // Gear_r x5 for GP
      int gp = P.GP = 50000;

      Boot.Run("tap ItemGoods(Clone)#3", "wait 1", "tap UIBtnMsgBuy", "wait 1");
      Assert.Equal(gp - gear.PriceValue, P.GP);
      Assert.Equal(5, P.GetStuffCount(gear.SubType));
      Assert.True(P.GoodsInfos.Items[2].HasSale);

      P.CP = 100;
      Boot.Run("tap UIBtnMsgRefresh", "wait 1", "tap UIBtnMsgConfirm", "wait 1");
      Assert.Equal(100 - LocalDataProvoider.GetSecretRefreshSpend(), P.CP);
      Assert.Equal(1, P.GoodsInfos.RefreshCount);
      Assert.False(P.GoodsInfos.Items[2].HasSale);
    }

    [Fact]
    public void GoodsRefreshOnlyAfterTwelveHours()
    {
      World();
      DateTime now = DateTime.Parse(Common.Instance.CurRealTime);
      P.BuyGoods(0);
      P.ResetGoodsRefreshTime(now - TimeSpan.FromHours(11));
      P.CheckRefreshGoods();
      Assert.True(P.GoodsInfos.Items[0].HasSale);

      P.ResetGoodsRefreshTime(now - TimeSpan.FromHours(13));
      P.CheckRefreshGoods();
      Assert.False(P.GoodsInfos.Items[0].HasSale);
      Assert.Equal(6, P.GoodsInfos.Items.Count);
      Assert.Equal(Common.GetTimeSnap(now, new int[] { -6, 6, 18, 24 }).ToString(), P.GoodsInfos.LastRefreshTime);
    }

    // 3. Missions
    [Fact]
    public void AFinishedMissionPaysItsRewardAndIssuesTheNext()
    {
      World();
      P.UnlockHero("LinePenetrate");
      P.UnlockHero("TraceArea");          // five heroes: ExpFetchHero5 is done
      Boot.Run("tap UIBtnMsgMore", "tap UIBtnMsgReward", "wait 1");
      Assert.True(Boot.Find("UIBtnMsgTake") != null);

      Boot.Run("tap UIBtnMsgTake", "wait 1");
      Assert.Equal(15000, P.GP);
      Assert.NotNull(Boot.Find("DialogMissionListTake(Clone)"));
      Assert.False(P.MissionInfos.ContainsKey("ExpFetchHero5"));
      Assert.Equal(5, P.MissionInfos["ExpFetchHero10"].Progress);
      Assert.True(MissionManager.Instance.Missions["ExpFetchHero10"] is MissionFetchHero);
    }

    [Fact]
    public void TheDailyPurchaseMissionCountsItsStoreProduct()
    {
      World();
      P.CP = 60;
      Boot.Run("tap UIBtnMsgGP", "wait 1", "tap UIBtnMsgBuy#1", "wait 1");   // the gold tab: ZM_GP_1, 60 gems

      Assert.Equal(85000, P.GP);
      Assert.Equal(1, P.MissionInfos["DayBuyGoods"].Progress);
    }

    [Fact]
    public void TakenRepeatMissionIsReissuedAndDayMissionWaitsForTheNextDay()
    {
      World();
      string gen = P.MissionInfos.Keys.First(k => k.StartsWith("Gen"));
      MissionBase mb = MissionManager.Instance.Missions[gen];
      mb.Progress = mb.Proto.Target;
      mb.IsTake = true;
      Boot.Run("wait 0.1");
      Assert.False(mb != null);                                        // the taken one is gone...
      Assert.Single(P.MissionInfos.Keys, k => k.StartsWith("Gen")); // ...and a new one issued
      string genNew = P.MissionInfos.Keys.First(k => k.StartsWith("Gen"));
      Assert.False(P.MissionInfos[genNew].IsTake);
      Assert.Equal(0, P.MissionInfos[genNew].Progress);

      P.NewMission("DayKillMonster", 30, false, 0f);
      P.TakeMissionReward("DayKillMonster");
      Assert.False(P.MissionInfos.ContainsKey("DayKillMonster"));
      MissionManager.Instance.PublicDayMission();
      Assert.True(P.MissionInfos.ContainsKey("DayKillMonster"));
    }

    // 4. Achievements
    [Fact]
    public void ACityPassStagePopsUpAndItsRewardPaysGems()
    {
      World();
      ClearCity("THD");                   // every THD level with one star: Achieve_CityPass_THD stage 1
      Boot.Run("wait 0.1");
      Assert.NotNull(Boot.Find("DlgAchievePupop(Clone)"));
      Assert.Equal(1, P.AchieveInfos["Achieve_CityPass_THD"].FinishStage);
      Boot.Run("wait 4");
      Assert.Null(Boot.Find("DlgAchievePupop(Clone)"));

      Boot.Run("tap UIBtnMsgMore", "tap UIBtnMsgAchieve", "wait 1", "tap UIBtnMsgNext", "wait 1", "tap UIBtnMsgNext", "wait 1",
        "tap UIBtnMsgNext", "wait 1", "tap Peach Garden stars", "wait 1", "tap UIBtnMsgReward", "wait 1");
      Assert.Equal(10, P.CP);
      Assert.Equal(1, P.AchieveInfos["Achieve_CityPass_THD"].TakeCount);
      Assert.NotNull(Boot.Find("DialogMissionListTake(Clone)"));
    }

    [Fact]
    public void CityPassStageIsTheLeastStarsOverTheCityAndNeverDrops()
    {
      World();
      ClearCity("DJS");
      foreach (WorldDB.LevelInfo li in WorldDB.Instance.FindCityByKey("DJS").Levels)
        P.AddLevelClearInfo("DJS", li.Key, 7);
      Assert.Equal(3, P.AchieveInfos["Achieve_CityPass_DJS"].FinishStage);
      P.AddLevelClearInfo("DJS", "01", 1);
      Assert.Equal(3, P.AchieveInfos["Achieve_CityPass_DJS"].FinishStage);
      Assert.True(P.CanAchieveTake());
    }

    // 5. Gambles
    static void Gambles()
    {
      P.AddLevelClearInfo("DJS", "Boss", 1);   // Tutorial_UnlockGamble opens the three gambles
      P.UpdateVehicleFreeSkillCount("HX", 0);
    }

    [Fact]
    public void TheDialGivesFreeSkillUsesOncePerWindow()
    {
      World(Gambles);
      Boot.Run("tap ItemScretEttDL/UIBtnMsgEtt", "wait 0.5", "drag UI_GambleDial(Clone) 0 -300", "wait 10");
      Assert.InRange(P.VehicleInfos["HX"].FreeSkillCount, 1, 3);
      Assert.True(P.GambleInfos["Dial"].RemainSec > 0);

      Boot.Run("tap UI_GambleDial(Clone)", "wait 1", "tap ItemScretEttDL/UIBtnMsgEtt", "wait 0.5");
      Assert.NotNull(Text("UILabelRemainTime"));               // closed until the next window
    }

    [Fact]
    public void TheDialSpunUpwardPaysTheSliceUnderTheArrow()
    {
      World(() => { Gambles(); P.ActiveVehicle("DL"); P.UpdateVehicleFreeSkillCount("DL", 0); });   // two chariots: neighbouring slices differ
      Boot.Run("tap ItemScretEttDL/UIBtnMsgEtt", "wait 0.5", "drag UI_GambleDial(Clone) 0 300", "wait 10");
      UI_GambleDial dial = Boot.Find("UI_GambleDial(Clone)").GetComponent<UI_GambleDial>();
      float angle = (360f - dial.RootHandleDial.transform.localEulerAngles.z) % 360f;
      UI_GambleDialPart slice = dial.RootHandleDial.GetComponentsInChildren<UI_GambleDialPart>()[(int)(angle / 15)];
      Assert.Equal(Math.Min(3, slice.Bias), P.VehicleInfos[slice.Key].FreeSkillCount);
      Assert.Equal(0, P.VehicleInfos[slice.Key == "HX" ? "DL" : "HX"].FreeSkillCount);
    }

    [Fact]
    public void TheBoxesPayTheOpenedBox()
    {
      World(Gambles);
      int sum = P.GP + P.CP + P.MagicKey;
      Boot.Run("tap ItemScretEttJY/UIBtnMsgEtt", "wait 15", "tap UI_GambleGBoxPart(Clone)#1", "wait 1");
      Assert.True(P.GP + P.CP + P.MagicKey > sum);
      Assert.True(P.GambleInfos["GBox"].RemainSec > 0);
    }

    [Fact]
    public void TheSlotMachineGivesTimedVehicleBuffs()
    {
      World(Gambles);
      Boot.Run("tap ItemScretEttCT/UIBtnMsgEtt", "wait 0.5", "tap UI_GambleTiger(Clone)", "wait 0.6",
        "tap UI_GambleTiger(Clone)", "wait 0.6", "tap UI_GambleTiger(Clone)", "wait 0.6", "tap UI_GambleTiger(Clone)", "wait 0.5");
      Assert.NotEmpty(P.VehicleBuffInfos);
      PlayerInfo.VehicleBuffInfo buff = P.VehicleBuffInfos.Values.First();
      Assert.InRange(buff.RemainTime, 1190, 1200);
      Assert.NotNull(Boot.Find("UI_BuffUnit(Clone)"));          // shown on the top bar
      Assert.True(P.GambleInfos["Tiger"].RemainSec > 0);
    }

    [Fact]
    public void AGambleWindowOpensAtSixAndEighteen()
    {
      World(Gambles);
      Assert.Equal(0, P.GambleInfos["Dial"].RemainSec);       // opened with a time long past
      P.UpdateGambleInfo("Dial");
      DateTime now = DateTime.Parse(Common.Instance.CurRealTime);
      DateTime snap = Common.GetTimeSnap(now, new int[] { -6, 6, 18, 24 });
      Assert.Equal(snap.ToString(), P.GambleInfos["Dial"].ActTime);
      Assert.InRange(P.GambleInfos["Dial"].RemainSec, LocalDataProvoider.GemblePlaySec - (int)(now - snap).TotalSeconds - 2, LocalDataProvoider.GemblePlaySec - (int)(now - snap).TotalSeconds);
      Assert.Equal(new DateTime(2024, 5, 1, 18, 0, 0), Common.GetTimeSnap(new DateTime(2024, 5, 1, 23, 59, 0), new int[] { -6, 6, 18, 24 }));
      Assert.Equal(new DateTime(2024, 4, 30, 18, 0, 0), Common.GetTimeSnap(new DateTime(2024, 5, 1, 5, 0, 0), new int[] { -6, 6, 18, 24 }));
    }

    // 6. Top and bottom bars
    [Fact]
    public void TheBarsCountUpAndOpenWhatIsUnlocked()
    {
      World();
      P.GP += 500;
      Boot.Run("wait 0.1");
      Assert.NotEqual("10500", Text("UILabelGP"));            // counting up...
      Boot.Run("wait 3");
      Assert.Equal("10500", Text("UILabelGP"));               // ...to the new amount
      Assert.Equal("100/100", Text("UILabelStr"));

      Boot.Run("tap UIBtnMsgHero", "wait 1");
      Assert.Null(Boot.Find("DialogBallGrow(Clone)"));       // locked
      Assert.Equal("BtnLock", Boot.Find("UIBtnMsgHero/Background").GetComponent<UISprite>().spriteName);
      P.IsBoostHeroUnlock = true;
      Assert.Equal("BtnHero", Boot.Find("UIBtnMsgHero/Background").GetComponent<UISprite>().spriteName);
      Common.Instance.DisableMask();                          // Tutorial_BoostHero points at the button
      Boot.Run("tap UIBtnMsgHero", "wait 1");
      Assert.NotNull(Boot.Find("DialogBallGrow(Clone)"));

      Assert.False(BottomColumn.Instance.RootHintMore.activeSelf);
      P.UnlockHero("LinePenetrate");
      P.UnlockHero("TraceArea");                              // a mission to take: the More badge lights
      Assert.True(BottomColumn.Instance.RootHintMore.activeSelf);
    }

    // 7. Tutorials and story dialogs
    [Fact]
    public void TheOverturePointsAtPeachGardenAndItsFirstLevel()
    {
      World(overture: true);
      Assert.Contains("Chaos spreads", Text("UILabelSayAlt"));
      Boot.Run("tap UI_HeroDialog(Clone)", "wait 0.2");
      Assert.Null(Boot.Find("UI_HeroDialog(Clone)"));
      Assert.True(Common.Instance.Mask.gameObject.activeSelf);   // on Peach Garden's button

      Boot.Run("tap Peach Garden", "wait 1");
      Assert.Contains("Bandits", Text("UILabelSay"));          // Level_THD_01
      Boot.Run("wait 1", "tap UI_HeroDialog(Clone)", "wait 0.2", "tap ItemLevel(Clone)#1", "wait 1");
      Assert.False(Common.Instance.Mask.gameObject.activeSelf);
      Assert.Equal(1, PlayerPrefs.GetInt("Turtorial_Level_THD_01"));
    }

    [Fact]
    public void ASecretLevelClearShowsTheVehicleCardOnTheMap()
    {
      World();
      P.AddLevelClearInfo("Secret", "DL", 1);                 // the sponsor's level: DL joins
      Boot.Run("tap UIBtnMsgMore", "tap UIBtnMsgOption", "wait 1", "tap UIBtnMsgWorld", "wait 1");
      Assert.NotNull(Boot.Find("UI_UnlockVehicle(Clone)"));
      Assert.True(P.VehicleInfos.ContainsKey("DL"));
      Boot.Run("wait 5");
      Assert.Null(Boot.Find("UI_UnlockVehicle(Clone)"));
    }

    // 8. Naming
    [Fact]
    public void AfterTheFirstCityTheNameIsAskedAndRegistered()
    {
      World(() => P.AddLevelClearInfo("THD", "Boss", 1));
      Boot.Run("wait 5");
      UIInput input = Boot.Find("UIInputName").GetComponent<UIInput>();
      input.text = "Liu Bei";                                 // a space is refused
      Boot.Run("tap UIBtnMsgYes", "wait 0.5");
      Assert.Equal(string.Empty, P.Username);
      input.text = "LiuBei";
      Boot.Run("tap UIBtnMsgYes", "wait 1");
      Assert.Equal("LiuBei", P.Username);
      Assert.True(P.IsUserRegist);                            // the server's answer
      Assert.Null(Boot.Find("UI_MakeName(Clone)"));
      Assert.True(Common.Instance.Mask.gameObject.activeSelf);   // Tutorial_TakeCSG points at Peach Garden
      Boot.Run("tap Peach Garden", "wait 2", "tap UIBtnMsgWorld", "wait 2");  // back on the map: the merchant
      Assert.Equal(Localization.instance.Get("Tutorial_ViewMerchant"), Common.Instance.Mask.UILabelMsgBox.text);
    }

    // 9. Daily reset and the clock
    [Fact]
    public void TheServerClockDrivesTheDailyReset()
    {
      World();
      Assert.InRange((DateTime.Parse(Common.Instance.CurRealTime) - DateTime.Now).TotalMinutes, -1, 1);
      DateTime before = DateTime.Parse(Common.Instance.CurRealTime);
      Boot.Run("wait 30");                                    // the game's clock keeps time with the frames
      Assert.InRange((DateTime.Parse(Common.Instance.CurRealTime) - before).TotalSeconds, 29, 32);
      DateTime next = DateTime.Parse(P.NextRefreshTime);
      Assert.Equal(6, next.Hour);
      Assert.Equal(DateTime.Now.Date.AddDays(1), next.Date);

      P.NewMission("DayGetStar", 9, false, 0f);
      P.TakeMissionReward("DayGetStar");
      P.StrFillTimes = 3;
      P.UpdateNextRefreshTime(DateTime.Now.AddMinutes(-1).ToString());
      Boot.Run("wait 2.5");                                   // Common.Update looks once a second
      Assert.True(P.MissionInfos.ContainsKey("DayGetStar"));
      Assert.Equal(0, P.StrFillTimes);
      Assert.True(DateTime.Parse(P.NextRefreshTime) > DateTime.Now);
    }

    // 10. Options
    [Fact]
    public void OptionsSwitchMusicAndLanguage()
    {
      World();
      Boot.Run("tap UIBtnMsgMore", "tap UIBtnMsgOption", "wait 1", "tap UICBMusic");
      Assert.False(AudioManager.Instance.EnableMusic);
      Assert.Equal(0, PlayerPrefs.GetInt("EnableMusic"));
      Assert.Equal("Music", Text("UICBMusic/Label"));
      Assert.Equal(24f, Boot.Find("UILabelGameName").transform.localScale.x);

      Boot.Run("tap UIBtnMsgLanguage", "wait 1", "tap Chinese", "wait 1");
      Assert.Equal("Chinese", Localization.instance.currentLanguage);
      Assert.Equal("音乐", Text("UICBMusic/Label"));
      Assert.Equal(30f, Boot.Find("UILabelGameName").transform.localScale.x);
      Assert.Equal("Chinese", PlayerPrefs.GetString("Language"));
    }

    [Fact]
    public void BothLanguageTablesHoldEveryKeyTheScreensBuild()
    {
      World();
      Func<string, HashSet<string>> table = lang => new HashSet<string>(File.ReadAllLines(Path.Combine(PrefabLoader.Root, "Localization", lang + ".txt"))
        .Where(l => l.Contains("=")).Select(l => l.Split('=')[0].Trim()));
      HashSet<string> en = table("English"), zh = table("Chinese");
      Assert.Empty(en.Except(zh));
      Assert.Empty(zh.Except(en));

      var built = Enum.GetNames(typeof(WorldDB.ExtType)).Select(e => "Ext" + e)
        .Concat(Enum.GetNames(typeof(WorldDB.LevelMode)).Select(m => "Fight_RQ_" + m))
        .Concat(AideDB.Instance.Aides.SelectMany(a => new[] { "Aide_Desc_" + a.Key, "Aide_Skill_" + a.Key }))
        .Concat(AchieveManager.Instance.GetComponentsInChildren<AchieveBase>().Select(a => a.Key + "_Desc"))
        .Concat(PartnerDB.Instance.Partners.Select(h => "Camp_" + h.Camp))
        .Concat(Directory.GetFiles(PrefabLoader.Root, "*.json", SearchOption.AllDirectories)   // the views' UILocalize keys
          .SelectMany(f => Regex.Matches(File.ReadAllText(f), "\"UILocalize\", \"key\": \"(\\w+)\"").Cast<Match>().Select(m => m.Groups[1].Value)));
      Assert.Empty(built.Where(k => !en.Contains(k)));
    }

    [Fact]
    public void ResetKeepsOnlyTheBoughtGemsAndGoesBackToTheTitle()
    {
      World();
      ProductManager.Instance.SubmitUpdateProduct();
      ProductManager.Instance.DoBuyAction("ZM_CP_2");        // as if billing had paid: 220 gems bought
      P.GP = 99999;
      P.IsBoostHeroUnlock = true;                             // Tutorial_BoostHero under way...
      Boot.Run("tap UIBtnMsgHero", "wait 1");                 // ...waiting for a ball's power
      Boot.Run("tap UIBtnMsgMore", "tap UIBtnMsgOption", "wait 1", "tap UIBtnMsgReset", "wait 1", "tap UIBtnMsgReset#2", "wait 3");
      Assert.NotNull(SceneStart.Instance);
      Boot.Run("tap UIBtnMsgPlay", "wait 1");                 // a new player again: the intro
      Assert.NotNull(SceneIntro.Instance);
      Assert.Equal(220, P.CP);
      Assert.Equal(10000, P.GP);
    }

    [Fact]
    public void RatingAndTheEnding()
    {
      World(() => P.AddLevelClearInfo("HLG", "Boss", 1));     // the last city: the ending plays
      Boot.Run("wait 1.2", "tap UI_HeroDialog(Clone)", "wait 1");
      Assert.NotNull(Boot.Find("DialogEnd(Clone)"));
      Assert.Equal(1, PlayerPrefs.GetInt("Turtorial_End"));

      Boot.Run("tap UIBtnMsgMore", "tap UIBtnMsgOption", "wait 1", "tap UIBtnMsgEvaluate", "wait 1", "tap UIBtnMsgYes", "wait 1");
      Assert.Equal(1, PlayerPrefs.GetInt("Eva_" + HTTPServer.GAME_VERSION));
      Assert.NotNull(SceneWorld.Instance.CurContent.GetComponent<DialogWorld>());
    }

    // 11. Back key
    [Fact]
    public void BackLeavesTheTopDialogThenAsksToQuit()
    {
      World();
      Boot.Run("tap UIBtnMsgMore", "tap UIBtnMsgOption", "wait 1", "tap UIBtnMsgReset", "wait 1");
      Boot.Run("key escape", "wait 1");
      Assert.Null(Boot.Find("DialogReset(Clone)"));
      Assert.NotNull(Boot.Find("DialogOther(Clone)"));
      Boot.Run("key escape", "wait 1");
      Assert.NotNull(SceneWorld.Instance.CurContent.GetComponent<DialogWorld>());
      Boot.Run("key escape", "wait 1");
      Assert.NotNull(DialogQuit.Instance);
      Boot.Run("tap UIBtnMsgNo", "wait 1");
      Assert.Null(DialogQuit.Instance);
      Boot.Run("key escape", "wait 0.5");
      Assert.False(Program.Command("key escape"));            // the second back key quits
      Assert.True(Host.QuitRequested);
    }

    // 12. Share (its buttons are hidden: reached through its code path)
    [Fact]
    public void ShareAnsweredNotSharedGivesNothing()
    {
      World();
      ShareManager.Instance.SubmitShare("Achieve_Item", "text", "img");
      Boot.Run("wait 0.1");   // the screenshot is written at the frame's end, and shared after it
      Assert.False(P.HasShareFlag("Achieve_Item"));
      Assert.Equal(10000, P.GP);
      Assert.Equal("Not shared.", Text("UILabelMsg"));

      ShareManager.Instance.CallbackShareComplete("0");       // a plug-in that did share
      Assert.True(P.HasShareFlag("Achieve_Item"));
      Assert.Equal(10000 + LocalDataProvoider.ShareGainACH, P.GP);
      ShareManager.Instance.CallbackShareComplete("0");       // once a key
      Assert.Equal(10000 + LocalDataProvoider.ShareGainACH, P.GP);
    }

    // 13. Analytics
    [Fact]
    public void AnalyticsRecordsStartPauseResumeAndQuit()
    {
      Umeng.CallLog.Lines.Clear();
      World();
      Assert.Contains("StartWithAppKeyAndChannelId(YOUR_UMENG_APP_KEY,Android)", Umeng.CallLog.Lines);
      Umeng.CallLog.Lines.Clear();
      Boot.Run("pause");   // the phone's home button and back: the engine tells every script
      Application.Quit();
      Assert.Equal(new[] { "onPause", "onResume(YOUR_UMENG_APP_KEY,Android)", "onKillProcess" }, Umeng.CallLog.Lines);
    }
  }
}
