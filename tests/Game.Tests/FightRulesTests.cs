using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
  public class FightRulesTests
  {
    readonly ITestOutputHelper o;
    public FightRulesTests(ITestOutputHelper o) { this.o = o; }

    static void Launch()
    {
      foreach (Type t in typeof(PlayerInfo).Assembly.GetTypes())
        foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
          if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly && !f.IsLiteral && !t.ContainsGenericParameters)
            f.SetValue(null, null);
      Boot.Start();
    }

    static void Until(Func<bool> done, float seconds = 30)
    {
      for (int i = 0; i < seconds * 10 && !done(); i++)
        Boot.Run("wait 0.1");
      Assert.True(done());
    }

    static void Training()
    {
      Boot.NewSave();
      Launch();
      Boot.Run("tap UIBtnMsgPlay", "wait 3", "tap IntroPage01(Clone)", "wait 2", "tap IntroPage02(Clone)", "wait 2", "tap IntroPage03(Clone)");
      Until(() => FightGenerator.Instance != null && FightGenerator.Instance.CurState == FightGenerator.State.Fighting);
    }

    [Fact]
    public void Scratch()
    {
      Training();
      var v = Vehicle.Instance;
      o.WriteLine("balls: " + string.Join(",", v.Balls.Select(b => b.Mode + ":" + b.ModeSubTypeString + ":" + b.Level)));
      o.WriteLine("items " + string.Join(",", PlayerInfo.Instance.CurItemBalls) + " effects " + string.Join(",", PlayerInfo.Instance.CurEffectBalls));
      o.WriteLine("gun " + v.GunMain.BallItem + " " + v.GunMain.BallEffect + " " + v.GunMain.CurPrefabBullet + " " + v.GunMain.CurPrefabEffect);
      o.WriteLine("morale " + v.Morale + " energy " + v.Energy + " hp " + v.Crt.RemainHP + "/" + v.Crt.CurHP + " amor " + v.Crt.CurAmor);
      foreach (var c in CameraHandle.Instance.GetComponentsInChildren<Creature>()) o.WriteLine(c.name + " " + c.CurState + " " + c.transform.localPosition);
    }
  }
}
