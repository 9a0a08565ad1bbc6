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

    static Vehicle V { get { return Vehicle.Instance; } }
    static Gun G { get { return Vehicle.Instance.GunMain; } }

    [Fact]
    public void Probe()
    {
      InFight();
      m_out.WriteLine("gun item " + G.BallItem + " effect " + G.BallEffect + " target " + G.GetTargetCreature());
      foreach (Ball b in V.Balls) m_out.WriteLine(b.Mode + " " + b.ModeSubTypeString + " lv " + b.Level + "/" + b.MaxLevel + " sel " + b.Selected + " pos " + b.transform.localPosition);
      m_out.WriteLine("power skill " + (V.PowerSkill != null) + " energy " + V.Energy + " morale " + V.Morale);
      Boot.Run("wait 10");
      m_out.WriteLine("gun item " + G.BallItem + " effect " + G.BallEffect + " target " + G.GetTargetCreature());
      m_out.WriteLine("power skill " + (V.PowerSkill != null) + " energy " + V.Energy + " morale " + V.Morale + " accel " + V.Accel);
      foreach (Aide a in V.Aides) m_out.WriteLine("aide " + a.CurState + " lv " + a.CurLevel + "/" + a.MaxLevel + " eng " + a.CurEnergy);
    }
  }
}
