// Starts the game as the player does (scene builders, Resources loader, frames) on a fresh save folder.
using System;
using System.IO;
using System.Reflection;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
  public static class Boot
  {
    /// <summary>Points the save at a new empty folder and returns it.</summary>
    public static string NewSave()
    {
      string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
      return dir;
    }

    /// <summary>A fresh engine, as a new process: the game's static events start empty (a screen that a
    /// test left subscribed would answer the next test's taps); loads the Start scene and runs its first frames.</summary>
    public static void Start()
    {
      foreach (Type t in typeof(PlayerInfo).Assembly.GetTypes())
        foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
          if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly && !f.IsLiteral && !t.ContainsGenericParameters)
            f.SetValue(null, null);
      Host.Reset();
      PrefabLoader.Clear();
      PlayerInfo.Instance = null;
      Scenes.Register();
      Application.LoadLevel("Start");
      Program.RunFrames(10);
      UnityEngine.Random.seed = 1;   // Common seeds it from the clock: the same run every time
    }

    /// <summary>The PlayerPrefs that tell the in-fight tutorials they were seen: a fight without hints.</summary>
    public static void NoHints()
    {
      foreach (string k in new[] { "Tutorial_DialDrag_B2", "Tutorial_DialDrag_B3", "Tutorial_Crit", "Tutorial_CritBigWave",
        "Tutorial_RushBigWave", "Tutorial_Loot_Energy", "Tutorial_Loot_Accel", "Tutorial_Loot_Blood", "Tutorial_Loot_Morale",
        "Tutorial_Loot_MoraleStatic", "Tutorial_PickMorale", "Tutorial_RushCrit", "Tutorial_LevelupBall", "Tutorial_VehicleSkill",
        "Tutorial_HitBlocker", "Tutorial_SpawnDoor", "Tutorial_AmorBreak", "Tutorial_Dizzy", "Tutorial_Crazy", "Tutorial_Stone",
        "Tutorial_CorpsExplode", "Tutorial_SwapBall", "Tutorial_SwitchBall" })
        PlayerPrefs.SetInt(k, 1);
      PlayerPrefs.SetInt("TutorialAlarmCount", 5);
      PlayerPrefs.SetInt("Tutorial_BallLevelupAll", 5);
    }

    public static void Run(params string[] commands)
    {
      foreach (string c in commands)
        Assert.True(Program.Command(c), c);
    }

    public static GameObject Find(string name) { return View.Find(name); }
  }
}
