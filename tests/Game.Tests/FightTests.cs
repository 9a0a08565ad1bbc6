// In the fight: what the player does (aim, the ball dial, ball level-up, crit, accel, the vehicle's
// skill, pause) and what the field does (bullets, aides, reaction, waves, the vehicle's death), each
// reached from the world map's ready dialog as the player starts a fight, then the rules under them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
  public class FightTests
  {
    readonly ITestOutputHelper m_out;
    public FightTests(ITestOutputHelper o) { m_out = o; }

    /// <summary>Boot.Start as a new process: the game's static events start empty.</summary>
    static void Launch()
    {
      foreach (Type t in typeof(PlayerInfo).Assembly.GetTypes())
        foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
          if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly && !f.IsLiteral && !t.ContainsGenericParameters)
            f.SetValue(null, null);
      Boot.Start();
    }

    /// <summary>Runs frames until the condition holds (at most the given game seconds).</summary>
    static void Until(Func<bool> done, float seconds = 20f)
    {
      for (float t = 0; t < seconds && !done(); t += 0.1f)
        Boot.Run("wait 0.1");
      Assert.True(done());
    }

    /// <summary>A saved player who has cleared Peach Garden's levels 01..06 (the hero, vehicle and
    /// aide boosts open: kills give energy, the vehicle has its skill), changed by setup; Play loads
    /// it onto the map, a tap on Peach Garden, its 7th level and the ready dialog's Start begin the
    /// fight, which runs until the vehicle has driven in and fights.</summary>
    static void InFight(Action<PlayerInfo> setup = null, int level = 7)
    {
      Boot.NewSave();
      Launch();
      Boot.Run("tap UIBtnMsgPlay", "wait 1");
      PlayerInfo p = PlayerInfo.Instance;
      foreach (string lv in new[] { "01", "02", "03", "04", "05", "06" })
        p.AddLevelClearInfo("THD", lv, 1);
      p.Username = "Tester";
      PlayerPrefs.SetInt("Turtorial_Overture", 1);
      p.ResetRevStrTime();
      foreach (string t in SeenHints)
        PlayerPrefs.SetInt(t, 1);
      if (setup != null) setup(p);
      p.CacheSave();
      Launch();
      Boot.Run("tap UIBtnMsgPlay");
      Until(() => SceneWorld.Instance != null && SceneWorld.Instance.CurContent != null);
      Boot.Run("tap UIBtnMsgCity#1", "wait 2");
      if (SceneWorld.Instance.CurContent.GetComponent<DialogReadyConfirm>() != null)
        Boot.Run("tap UIBtnMsgClose", "wait 0.5");
      Boot.Run("tap ItemLevel(Clone)#" + level, "wait 1", "tap UIBtnMsgStart");
      if (Boot.Find("DialogBallLowConfirm(Clone)") != null)
        Boot.Run("tap UIBtnMsgOK");
      Until(() => FightGenerator.Instance != null && FightGenerator.Instance.CurState == FightGenerator.State.Fighting);
    }

    /// <summary>The in-fight hints (their own issue) that pause the fight: this player has seen them.</summary>
    static readonly string[] SeenHints = {
      "Tutorial_DialDrag_B2", "Tutorial_DialDrag_B3", "Tutorial_Crit", "Tutorial_CritBigWave", "Tutorial_RushBigWave",
      "Tutorial_RushCrit", "Tutorial_PickMorale", "Tutorial_LevelupBall", "Tutorial_BallLevelupAll", "Tutorial_VehicleSkill",
      "Tutorial_HitBlocker", "Tutorial_SpawnDoor", "Tutorial_AmorBreak", "Tutorial_Dizzy", "Tutorial_CorpsExplode",
      "Tutorial_Crazy", "Tutorial_Stone", "Tutorial_Loot_Energy", "Tutorial_Loot_Blood", "Tutorial_Loot_Accel",
      "Tutorial_Loot_Morale", "Tutorial_Loot_MoraleStatic" };

    static Vehicle V { get { return Vehicle.Instance; } }
    static Gun G { get { return Vehicle.Instance.GunMain; } }

    [Fact]
    public void Probe()
    {
      InFight(p => { p.SetItemBallRank(Ball.ItemBallType.TraceArea, 3); p.SetAideRank("HX_0", 2); });
      m_out.WriteLine("balls " + V.Balls[0].ModeSubTypeString + " " + V.Balls[0].Level + "/" + V.Balls[0].MaxLevel);
      V.Energy = 150;
      Boot.Run("tap Ball(Clone)#1");
      m_out.WriteLine("after tap: lv " + V.Balls[0].Level + " energy " + V.Energy + " gun lv " + G.ItemLevel + " back " + V.Balls[0].UISpriteBack.spriteName);
      Boot.Run("wait 1");
      m_out.WriteLine("bullets: " + string.Join(",", BulletNames()));
      // skill
      m_out.WriteLine("skill free " + PlayerInfo.Instance.VehicleInfos["HX"].FreeSkillCount + " cp " + PlayerInfo.Instance.CP + " label " + Boot.Find("UILabelFree")?.GetComponent<UILabel>().text);
      Boot.Run("wait 2", "tap UIBtnMsgActive", "wait 1");
      m_out.WriteLine("skill free " + PlayerInfo.Instance.VehicleInfos["HX"].FreeSkillCount + " cp " + PlayerInfo.Instance.CP);
      // crit
      V.Morale = 100;
      Boot.Run("tap UIBtnMsgActCritSkill", "wait 0.5");
      m_out.WriteLine("crit casting " + V.IsCritSkillCasting + " power " + G.IsPower + " interval " + G.CurShootInterval + " morale " + V.Morale);
      Boot.Run("wait 6");
      m_out.WriteLine("crit casting " + V.IsCritSkillCasting + " power " + G.IsPower + " interval " + G.CurShootInterval);
      // accel
      V.AddAccel();
      m_out.WriteLine("accel " + V.Accel + " interval " + G.CurShootInterval);
      // aides
      Boot.Run("wait 20");
      foreach (Aide a in V.Aides) m_out.WriteLine("aide " + a.CurState + " lv " + a.CurLevel + "/" + a.MaxLevel + " eng " + a.CurEnergy + " interval " + a.AttachGun.CurShootInterval);
      m_out.WriteLine("ts " + Time.timeScale + " crit time " + V.CurCritSkillLastTime + " fight interval " + V.FightInterval + " range " + V.FightRange);
      m_out.WriteLine("hp " + V.Crt.RemainHP + "/" + V.Crt.CurHP + " shield " + V.Crt.CurAmorGrow + "/" + V.Crt.AmorGrow + " state " + FightGenerator.Instance.CurState);
    }

    static List<string> BulletNames()
    {
      List<string> r = new List<string>();
      foreach (Bullet b in CameraHandle.Instance.GetComponentsInChildren<Bullet>()) if (!r.Contains(b.name)) r.Add(b.name);
      return r;
    }
  }
}
