// FightGenerator, the Fight scene's driver: a level fought from the ready dialog to its result, the
// end rule of each level mode, the order in which the result is booked, the fight's words in the
// chosen language, and the intro's training.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
  public class FightGeneratorTests
  {
    static FightGenerator FG { get { return FightGenerator.Instance; } }

    static void NewPlayer()
    {
      Boot.NewSave();
      Boot.Start();
      Boot.NoHints();
      Boot.Run("tap UIBtnMsgPlay", "wait 1");
    }

    /// <summary>Runs frames until the condition holds (at most the given game seconds), calling
    /// each (if any) between frames.</summary>
    static void Until(Func<bool> done, float seconds = 200f, Action each = null)
    {
      for (float t = 0; t < seconds && !done(); t += 0.1f)
      {
        if (each != null) each();
        Boot.Run("wait 0.1");
      }
      Assert.True(done());
    }

    /// <summary>A new player (tutorials seen) starts CITY/LEVEL as DialogReadyConfirm.StartFight does:
    /// PlayerInfo.CurCity, CurLevel and the level's balls set, then the Fight scene; runs until the
    /// vehicle has driven in and fights.</summary>
    static void StartLevel(string city, string level, Action<PlayerInfo> setup = null)
    {
      NewPlayer();
      PlayerInfo p = PlayerInfo.Instance;
      p.CurCity = WorldDB.Instance.FindCityByKey(city);
      p.CurLevel = WorldDB.Instance.FindLevelByKey(p.CurCity, level);
      p.CurItemBalls = p.CurLevel.ItemBalls.ToList();
      p.CurEffectBalls = p.CurLevel.EffectBalls.ToList();
      if (setup != null) setup(p);
      Common.Instance.LoadSceneTranslate("fight");
      Until(() => FG != null && FG.CurState == FightGenerator.State.Fighting, 30f);
    }

    /// <summary>Runs until the round is Over (calling each between frames) and gives its result.</summary>
    static FightGenerator.Result RunToOver(Action each = null, float seconds = 200f)
    {
      FightGenerator fg = FG;
      Until(() => fg.CurState == FightGenerator.State.Over, seconds, each);
      return fg.RoundResult;
    }

    /// <summary>The round has just been won by the mode's rule: PreOver within half a second, then Over.</summary>
    static void AssertWonNow()
    {
      Boot.Run("wait 0.5");
      Assert.Equal(FightGenerator.State.PreOver, FG.CurState);
      Assert.Equal(FightGenerator.Result.Win, RunToOver(null, 20f));
    }

    static IEnumerable<Creature> Alive(Func<Creature, bool> which)
    {
      return CameraHandle.Instance.GetComponentsInChildren<Creature>()
        .Where(c => c != Vehicle.Instance.Crt && c.Camp == 0 && c.CurState != Creature.State.Dead && which(c)).ToList();
    }

    /// <summary>Kills through the game's damage path, as the vehicle's bullets do.</summary>
    static void Kill(Creature c) { c.TakeDamage(Vehicle.Instance.Crt, null, 1e9f); }

    static void KillMonsters() { foreach (Creature c in Alive(c => c.tag == "Monster")) Kill(c); }

    static void SetPrivate(object o, string field, float v)
    {
      o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, v);
    }

    // ------------------------------------------------------------------ won and lost, as the player plays

    [Fact]
    public void LevelWonFromTheReadyDialogIsClearedOnTheMap()
    {
      // a saved player who has cleared Peach Garden's 01 and 02: Play, the city, its level 3, Start
      NewPlayer();
      PlayerInfo p = PlayerInfo.Instance;
      p.AddLevelClearInfo("THD", "01", 1);
      p.AddLevelClearInfo("THD", "02", 1);
      p.Username = "Tester";
      PlayerPrefs.SetInt("Turtorial_Overture", 1);
      p.CacheSave();
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay");
      Until(() => SceneWorld.Instance != null && SceneWorld.Instance.CurContent != null, 20f);
      Boot.Run("tap UIBtnMsgCity#1", "wait 2");
      if (SceneWorld.Instance.CurContent.GetComponent<DialogReadyConfirm>() != null)
        Boot.Run("tap UIBtnMsgClose", "wait 0.5");
      Boot.Run("tap ItemLevel(Clone)#3", "wait 1", "tap UIBtnMsgStart");
      if (Boot.Find("DialogBallLowConfirm(Clone)") != null)
        Boot.Run("tap UIBtnMsgOK");
      Until(() => FG != null && FG.CurState == FightGenerator.State.Fighting, 30f);
      p = PlayerInfo.Instance;
      Assert.Equal("THD", p.CurCity.Key);
      Assert.Equal("03", p.CurLevel.Key);
      Assert.Equal(100 - 8, p.RemainStr);

      // the vehicle fires on its own until every monster of both waves is dead
      Assert.Equal(FightGenerator.Result.Win, RunToOver());
      Assert.NotNull(Boot.Find("MsgBoxWin(Clone)"));
      Assert.True(p.IsJustWin);
      Assert.Same(p.CurLevel, p.JustClearLevel);

      Boot.Run("tap UIBtnMsgContinue", "wait 5");
      Assert.Null(FG);
      Assert.NotNull(SceneWorld.Instance);
      Assert.NotEqual(0, PlayerInfo.Instance.GetLevelClearMask("THD", "03"));

      // the save holds it
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay", "wait 1");
      Assert.NotEqual(0, PlayerInfo.Instance.GetLevelClearMask("THD", "03"));
    }

    [Fact]
    public void LevelLostToTheWallOfTitansSpendsOneLife()
    {
      // Dongjun Mountain 01: titans that overrun a new player's vehicle
      StartLevel("DJS", "01");
      PlayerInfo p = PlayerInfo.Instance;
      int lives = p.VehicleInfos[p.CurVehicle].LifeCount;
      Assert.Equal(100 - 8, p.RemainStr);

      Assert.Equal(FightGenerator.Result.Loss, RunToOver());
      Assert.Equal(Creature.State.Dead, Vehicle.Instance.Crt.CurState);
      Assert.NotNull(Boot.Find("MsgBoxLoss(Clone)"));
      Assert.Equal("Defeat", Boot.Find("MsgBoxLoss(Clone)/UILabelTitle").GetComponent<UILabel>().text);
      Assert.NotNull(Boot.Find("LifeExpend(Clone)"));
      Assert.Equal(lives - 1, p.VehicleInfos[p.CurVehicle].LifeCount);
      Assert.Equal(0, p.GetLevelClearMask("DJS", "01"));
      Assert.Equal(100 - 8, p.RemainStr);
    }

    // ------------------------------------------------------------------ the end rule of each mode

    [Fact]
    public void NormalIsWonWhenEveryBatchIsOverAndEveryMonsterDead()
    {
      StartLevel("THD", "03");
      // the first wave dead: the second is still to come
      Until(() => Alive(c => c.tag == "Monster").Any(), 30f);
      KillMonsters();
      Boot.Run("wait 1");
      Assert.False(SpawnPoint.Instance.IsAllOver());
      Assert.Equal(FightGenerator.State.Fighting, FG.CurState);

      Assert.Equal(FightGenerator.Result.Win, RunToOver(KillMonsters));
      Assert.True(SpawnPoint.Instance.IsAllOver());
    }

    [Fact]
    public void BossAndTowerAreWonByTheBossDeathAlone()
    {
      // Peach Garden's boss (its city's Boss, Titan01) dies while its guards still stand
      StartLevel("THD", "Boss");
      Until(() => Alive(c => c.name == "Titan01(Clone)").Any(), 60f);
      Creature boss = Alive(c => c.name == "Titan01(Clone)").First();
      Until(() => Alive(c => c != boss && c.tag == "Monster").Any(), 30f);
      Boot.Run("wait 1");
      Assert.Equal(FightGenerator.State.Fighting, FG.CurState);
      Kill(boss);
      Assert.True(Alive(c => c.tag == "Monster").Any());
      AssertWonNow();

      // a tower floor's boss is the boss of the city at the tower level (floor 2: the third city's)
      StartLevel("Secret", "Tower", p => p.TowerInfos.TowerLevel = 2);
      string key = WorldDB.Instance.Cities[2].Boss + "(Clone)";
      Until(() => Alive(c => c.name == key).Any(), 60f);
      Kill(Alive(c => c.name == key).First());
      AssertWonNow();
    }

    [Fact]
    public void InsistIsWonWhenTheFightTimeReachesModeParam0()
    {
      StartLevel("JT", "03");
      WorldDB.LevelInfo li = PlayerInfo.Instance.CurLevel;
      Assert.Equal(WorldDB.LevelMode.Insist, li.Mode);
      SetPrivate(Field.Instance, "m_fight_time_counter", li.ModeParam0 - 0.8f);
      Boot.Run("wait 0.5");
      Assert.Equal(FightGenerator.State.Fighting, FG.CurState);
      AssertWonNow();
    }

    [Fact]
    public void RescueIsWonWhenModeParam0HumansReachTheVehicle()
    {
      StartLevel("THD", "05");
      int need = PlayerInfo.Instance.CurLevel.ModeParam0;
      Assert.True(need > 0);
      // the humans of the field walk down into the vehicle; the round goes on until the last one needed
      List<string> at_rescue = new List<string>();
      FG.OnRescue += n => at_rescue.Add(n + ":" + FG.CurState);
      Assert.Equal(FightGenerator.Result.Win, RunToOver(null, 120f));
      Assert.Equal(need, FG.RescueCount);
      Assert.Equal(Enumerable.Range(1, need).Select(n => n + ":Fighting"), at_rescue);
    }

    [Fact]
    public void SmashIsWonWhenEverySpawnDoorIsDead()
    {
      StartLevel("JM", "03");
      SpawnDoor[] doors = FG.SpawnDoors;
      Assert.Equal(3, doors.Length);
      Kill(doors[0].GetComponent<Creature>());
      Kill(doors[1].GetComponent<Creature>());
      Boot.Run("wait 1");
      Assert.Equal(FightGenerator.State.Fighting, FG.CurState);
      Kill(doors[2].GetComponent<Creature>());
      AssertWonNow();
    }

    [Fact]
    public void RushIsWonWhenTheScrollReachesModeParam0()
    {
      StartLevel("WS", "03");
      WorldDB.LevelInfo li = PlayerInfo.Instance.CurLevel;
      Assert.Equal(WorldDB.LevelMode.Rush, li.Mode);
      Assert.True(ScrollController.Instance.Offset > 0);
      SetPrivate(ScrollController.Instance, "m_offset", li.ModeParam0 - 100f);
      Boot.Run("wait 0.5");
      Assert.Equal(FightGenerator.State.Fighting, FG.CurState);
      Until(() => FG.CurState != FightGenerator.State.Fighting, 10f);
      Assert.True(ScrollController.Instance.Offset >= li.ModeParam0);
      Assert.Equal(FightGenerator.Result.Win, RunToOver(null, 20f));
    }

    [Fact]
    public void TheVehicleDeathIsALossInEveryMode()
    {
      foreach (string[] lv in new[] { new[] { "THD", "03" }, new[] { "THD", "05" }, new[] { "JT", "03" } })
      {
        StartLevel(lv[0], lv[1]);
        List<string> log = new List<string>();
        FG.OnStateChange += s => log.Add(s + ":" + FG.RoundResult);
        // hit until it falls: its shield (AmorGrow) takes the first of it
        for (int i = 0; i < 3 && Vehicle.Instance.Crt.CurState != Creature.State.Dead; i++)
          Vehicle.Instance.Crt.TakeDamage(null, null, 1e9f);
        Assert.Equal(FightGenerator.Result.Loss, RunToOver(null, 20f));
        // RoundResult is already the loss when PreOver is raised
        Assert.Equal(new[] { "PreOver:Loss", "Over:Loss" }, log);
      }
    }

    // ------------------------------------------------------------------ the order of the result

    [Fact]
    public void TheWinDialogGetsTheClearMaskFromBeforeTheWin()
    {
      // a first clear: the dialog compares the new stars with none
      StartLevel("THD", "03");
      Assert.Equal(FightGenerator.Result.Win, RunToOver(KillMonsters));
      UI_MsgBoxWin win = Boot.Find("MsgBoxWin(Clone)").GetComponent<UI_MsgBoxWin>();
      FieldInfo prev_state = typeof(UI_MsgBoxWin).GetField("m_prev_state", BindingFlags.Instance | BindingFlags.NonPublic);
      Assert.Equal(0, (int)prev_state.GetValue(win));
      Assert.NotEqual(0, PlayerInfo.Instance.GetLevelClearMask("THD", "03"));
    }

    [Fact]
    public void InChineseTheFightsObjectivesScreenAndDialogsShowNoPlaceholderAndNoEnglishWord()
    {
      StartLevel("THD", "03", p => Localization.instance.currentLanguage = "Chinese");
      // beside the level's own objectives, every objective view as StarExt builds it
      foreach (WorldDB.ExtType et in Enum.GetValues(typeof(WorldDB.ExtType)))
      {
        GameObject prefab = (GameObject)typeof(StarExt).GetField("Prefab" + et).GetValue(StarExt.Instance);
        Common.CreateObject(prefab, StarExt.Instance.RootExt[0]).GetComponent<ExtBase>().Create(new WorldDB.Ext { ET = et, Param0 = 9, Param1 = 9 });
      }
      string[] english = { "Crit", "Skill", "Pause", "Continue", "Restart", "Exit", "Win", "MVP" };
      bool mvp = false;
      Action chinese = () =>
      {
        mvp |= Boot.Find("MsgBoxMVP(Clone)") != null;
        foreach (UILabel l in Host.SceneObjects.SelectMany(go => go.GetComponents<UILabel>()))
          Assert.True(!l.text.Contains("&") && !english.Contains(l.text), l.name + ": " + l.text);
      };
      Boot.Run("tap UIBtnMsgPause", "wait 0.1");
      Assert.NotNull(FG.MsgBoxPause);
      chinese();
      Boot.Run("tap UIBtnMsgContinue");
      Assert.Equal(FightGenerator.Result.Win, RunToOver(() => { KillMonsters(); chinese(); }));
      Assert.True(mvp);
      Assert.NotNull(Boot.Find("MsgBoxWin(Clone)"));
      chinese();
    }

    // ------------------------------------------------------------------ the intro's training fight

    [Fact]
    public void TrainingFightReturnsToTheIntrosPage3()
    {
      NewPlayer();
      Boot.Run("wait 3", "tap IntroPage01(Clone)", "wait 2", "tap IntroPage02(Clone)", "wait 2", "tap IntroPage03(Clone)");
      Until(() => FG != null && FG.CurState == FightGenerator.State.Fighting, 30f);
      Assert.Equal("CT", PlayerInfo.Instance.CurVehicle);
      Assert.Equal(FightGenerator.Result.Win, RunToOver(KillMonsters));
      Assert.Equal(1, PlayerPrefs.GetInt("SceneIntro_FightOver", 0));
      Until(() => Boot.Find("IntroPage04(Clone)") != null, 20f);
      Assert.Equal("Intro", Application.loadedLevelName);
    }
  }
}
