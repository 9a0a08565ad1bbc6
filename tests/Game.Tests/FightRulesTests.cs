// In the fight (issue 9): monsters' AI and abilities, status effects, star objectives, the in-fight
// hints, the monster card, the kill streak and the fight's events for achievements and missions;
// the loot pickups (issue 5); the slips of issue 10 and the mends of issue 2 that the fight rests on.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
  public class FightRulesTests
  {
    // ---- the way in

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
    static void Until(Func<bool> done, float seconds = 60)
    {
      for (int i = 0; i < seconds * 10 && !done(); i++)
        Boot.Run("wait 0.1");
      Assert.True(done());
    }

    static bool Fighting { get { return FightGenerator.Instance != null && FightGenerator.Instance.CurState == FightGenerator.State.Fighting; } }

    /// <summary>The PlayerPrefs that tell the in-fight tutorials they were seen: a fight without hints.</summary>
    public static void NoHints()
    {
      foreach (string k in new[] { "Tutorial_DialDrag_B2", "Tutorial_DialDrag_B3", "Tutorial_Crit", "Tutorial_CritBigWave",
        "Tutorial_RushBigWave", "Tutorial_Loot_Energy", "Tutorial_Loot_Accel", "Tutorial_Loot_Blood", "Tutorial_PickMorale",
        "Tutorial_RushCrit", "Tutorial_LevelupBall", "Tutorial_VehicleSkill", "Tutorial_HitBlocker", "Tutorial_SpawnDoor",
        "Tutorial_AmorBreak", "Tutorial_Dizzy", "Tutorial_Crazy", "Tutorial_Stone", "Tutorial_CorpsExplode" })
        PlayerPrefs.SetInt(k, 1);
      PlayerPrefs.SetInt("TutorialAlarmCount", 5);
      PlayerPrefs.SetInt("Tutorial_BallLevelupAll", 5);
    }

    /// <summary>A new player: Play, the intro's pages, and its training fight (Secret/Overview, CT) under way.</summary>
    static void Training(bool hints = false)
    {
      Boot.NewSave();
      Launch();
      if (!hints)
        NoHints();
      Boot.Run("tap UIBtnMsgPlay", "wait 3", "tap IntroPage01(Clone)", "wait 2", "tap IntroPage02(Clone)", "wait 2", "tap IntroPage03(Clone)");
      Until(() => Fighting);
    }

    /// <summary>A saved player on the map (Play: Load), then Peach Garden's idx-th level through its ready
    /// dialog's Start, under way.</summary>
    static void Level(int idx, bool hints = false)
    {
      Boot.NewSave();
      Launch();
      Boot.Run("tap UIBtnMsgPlay", "wait 1");
      PlayerPrefs.SetInt("Turtorial_Overture", 1);
      for (int i = 1; i < idx; i++)
        PlayerInfo.Instance.AddLevelClearInfo("THD", WorldDB.Instance.Cities[0].Levels[i - 1].Key, 1);
      PlayerInfo.Instance.CacheSave();
      Launch();
      if (!hints)
        NoHints();
      Boot.Run("tap UIBtnMsgPlay", "wait 3", "tap UIBtnMsgCity#1", "wait 2");
      if (SceneWorld.Instance.CurContent.GetComponent<DialogReadyConfirm>() == null)
        Boot.Run("tap ItemLevel(Clone)#" + idx, "wait 1");
      Boot.Run("tap UIBtnMsgStart");
      Until(() => Fighting);
      Assert.Equal(WorldDB.Instance.Cities[0].Levels[idx - 1], PlayerInfo.Instance.CurLevel);
    }

    static Vehicle V { get { return Vehicle.Instance; } }

    static Creature[] Monsters()
    {
      return CameraHandle.Instance.GetComponentsInChildren<Creature>().Where(c => c.tag == "Monster" && c.CurState != Creature.State.Dead).ToArray();
    }

    /// <summary>A creature of Resources/Creature as a spawn makes it (SpawnBatch.OnPuppetSpawn).</summary>
    static Creature Spawn(string key, float x, float y)
    {
      GameObject go = Common.CreateObject((GameObject)Resources.Load("Creature/" + key), CameraHandle.Instance.gameObject, new Vector2(x, y));
      if (MonsterDB.Instance.FindMonster(key) != null)
        go.AddComponent<Monster>().Create(key);
      else
        go.GetComponent<Creature>().Create();
      return go.GetComponent<Creature>();
    }

    /// <summary>A bullet of the vehicle (its main gun's, or a flagged one) hits the creature; at 1 HP, a kill.</summary>
    static void Shoot(Creature crt, string flag = "", bool kill = true)
    {
      if (kill)
        crt.RemainHP = 1;
      Bullet b = BulletPool.Instance.Alloc((GameObject)Resources.Load("Bullet/Ball/BulletLineMulti_1"), null).GetComponent<Bullet>();
      b.Shoot(V.gameObject, crt.transform.localPosition, crt.transform.localPosition, crt.gameObject);
      b.ShooterFlag = flag;
      b.HitOther(crt.gameObject);
    }

    static T Effect<T>(Creature crt) where T : Effect
    {
      return crt.GetComponentsInChildren<T>().FirstOrDefault(e => e.IsEffectActive);
    }

    static string Text(string name)
    {
      GameObject go = Boot.Find(name);
      return go == null ? null : go.GetComponent<UILabel>().text;
    }

    // ---- 11. monsters' AI and abilities

    [Fact]
    public void AMagesSpellCursesTheVehicleAndHalvesItsArmourForAWhile()
    {
      Training();
      float armour = V.Crt.CurAmor;
      Until(() => Effect<EffectAmmor>(V.Crt) != null);   // Mage02's Skill_1: AI_Mage casts it at the vehicle
      Assert.Equal(armour * 0.5f, V.Crt.CurAmor, 2);
      Boot.Run("wait 4.5");
      Assert.Equal(armour, V.Crt.CurAmor, 2);
    }

    [Fact]
    public void ASplitterSplitsInThreeNearTheVehicleAndThePartsDieWithIt()
    {
      Training();
      Creature sp = Spawn("Splider03", 0, 300);
      Until(() => Monsters().Count(c => c.name.StartsWith("Splider03")) == 3, 5);
      Assert.Equal(sp.CurHP, sp.RemainHP);
      sp.Dead();
      Assert.DoesNotContain(Monsters(), c => c.name.StartsWith("Splider03"));
    }

    [Fact]
    public void AHealerHealsAHurtFriendNearIt()
    {
      Training();
      Creature doc = Spawn("Doctor01", -250, 250), hurt = Spawn("Swordman02", -200, 250);
      hurt.RemainHP = 10;
      Until(() => hurt.RemainHP > 10, 8);   // AI_Curer's Skill_1: EffectRangeHealth
      Assert.Equal(70, hurt.RemainHP, 1);
    }

    [Fact]
    public void ABomberThatReachesTheVehicleBlowsUpForItsDamageTimesTheDifficulty()
    {
      Training();
      float hp = V.Crt.RemainHP;
      Creature bomber = Spawn("Bomber01", 0, -250);
      Until(() => bomber.CurState == Creature.State.Dead, 10);
      float damage = 100 * FightGenerator.Instance.DifficultRate;
      Assert.Equal(hp - damage * Creature.GetAmorResist(V.Crt.CurAmor, 1) * V.Crt.CurReduceDamageBias, V.Crt.RemainHP, 0);
    }

    // ---- 12. status effects

    [Fact]
    public void AnEffectBallsBulletsSlowTheMonstersTheyHit()
    {
      Training();
      Assert.Equal(Ball.EffectBallType.Hamstring, V.GunMain.BallEffect);
      Creature slowed = null;
      Until(() => (slowed = Monsters().FirstOrDefault(c => Effect<EffectMoveSpeed>(c) != null)) != null);
      Assert.Equal(slowed.MoveSpeed * 0.5f, slowed.CurMoveSpeed, 2);
    }

    [Fact]
    public void ModifiersMultiplyBeforeTheyAddAndAKeyTakesBothOff()
    {
      AttribModifier am = new AttribModifier(10);
      string m = am.AddMul(1.5f);
      am.AddAdd(2);
      am.AddAdd("Buff", 3);
      Assert.Equal(20, am.Result);
      Assert.Equal(40, am.CalcResult(20));
      am.Remove(m);
      Assert.Equal(15, am.Result);
    }

    /// <summary>A timed effect of type Target on a monster: a second one of the same Key refreshes, stacks or
    /// is refused by its TogetherMode; the resistance (AntiTime) refuses any while it lasts.</summary>
    [Fact]
    public void TheSameEffectAgainRefreshesStacksOrIsRefusedByItsTogetherMode()
    {
      Training();
      Creature m = Spawn("Swordman02", 0, 300);
      EffectMoveSpeed prefab = ((GameObject)Resources.Load("Effect/Ball/EffectHamstring_1")).GetComponent<EffectMoveSpeed>();
      Effect first = global::Effect.ActiveGeneral(prefab, V.Crt, m);
      Boot.Run("wait 1");
      Assert.Null(global::Effect.ActiveGeneral(prefab, V.Crt, m));   // Refresh: the same one, its life anew
      Boot.Run("wait " + (prefab.LifeTime - 0.5f));
      Assert.True(first.IsEffectActive);

      prefab.Together = global::Effect.TogetherMode.Overlying;
      prefab.MaxOverlyCount = 2;
      for (int i = 0; i < 3; i++)
        global::Effect.ActiveGeneral(prefab, V.Crt, m);
      Boot.Run("wait 0.1");
      Assert.Single(m.GetComponentsInChildren<EffectMoveSpeed>());
      Assert.Equal(2, Effect<EffectMoveSpeed>(m).OverlyingCount);

      prefab.Together = global::Effect.TogetherMode.Mutex;
      Assert.Null(global::Effect.ActiveGeneral(prefab, V.Crt, m));

      prefab.AntiTime = 5;
      Creature other = Spawn("Swordman02", 100, 300);
      Assert.NotNull(global::Effect.ActiveGeneral(prefab, V.Crt, other));
      Effect<EffectMoveSpeed>(other).Inactive();
      Assert.Null(global::Effect.ActiveGeneral(prefab, V.Crt, other));   // resisted for AntiTime
    }

    [Fact]
    public void ANumberCountsUpOverItsDurationAndSmallStepsJump()
    {
      Training();
      NumberModifier nm = new GameObject("Count").AddComponent<NumberModifier>();
      nm.UILabelTarget = nm.gameObject.AddComponent<UILabel>();
      nm.Set(0);
      nm.Modify(100);
      Boot.Run("wait 1");
      int half = int.Parse(nm.UILabelTarget.text);
      Assert.InRange(half, 30, 70);
      Boot.Run("wait 1.2");
      Assert.Equal("100", nm.UILabelTarget.text);
      nm.Modify(105);
      Boot.Run("wait 0.1");
      Assert.Equal("105", nm.UILabelTarget.text);
    }

    /// <summary>Issue 10, slip 4.</summary>
    [Fact]
    public void AnAcceleratingMonsterEndsItsSpeedUpAloneAndTellsItsListeners()
    {
      Training();
      Creature m = Spawn("Swordman02", 0, 300);
      m.AttribModifierCastSpeedBias.AddMul(0.5f);   // another effect's multiplier, under the key "1" too
      EffectMoveSpeedAccel acc = m.gameObject.AddComponent<EffectMoveSpeedAccel>();
      bool ended = false;
      acc.OnInActive += e => ended = true;
      acc.Active(m, m);
      Boot.Run("wait 2");
      Assert.True(m.CurMoveSpeed > m.MoveSpeed);
      acc.Inactive();
      Assert.Equal(m.MoveSpeed, m.CurMoveSpeed, 2);
      Assert.Equal(0.5f, m.CurCastSpeedBias, 2);
      Assert.True(ended);
    }

    /// <summary>Issue 10, slip 5.</summary>
    [Fact]
    public void APushedMonsterShrinksThenZoomsBackOut()
    {
      Training();
      Creature m = Spawn("Swordman02", 0, 200);
      m.Pause = true;
      EffectTranslate prefab = ((GameObject)Resources.Load("Effect/Ball/EffectTranslate_1")).GetComponent<EffectTranslate>();
      prefab.IgnoreTargetProbability = true;
      global::Effect.ActiveGeneral(prefab, V.Crt, m);
      Until(() => m.transform.localPosition.y > 200, 1);   // zoomed in (0.1) and pushed up
      Boot.Run("wait 0.1");
      Assert.InRange(m.transform.localScale.x, 0.2f, 0.9f);  // on the way back out
      Boot.Run("wait 0.3");
      Assert.Equal(1, m.transform.localScale.x, 2);
      Assert.Null(Effect<EffectTranslate>(m));
    }

    /// <summary>Issue 10, slip 8.</summary>
    [Fact]
    public void ADyingHealerHealsEachFriendByItsOwnInfectionAndNotAfterItsEffectEnded()
    {
      Training();
      Creature host = Spawn("Swordman02", 0, 300), friend = Spawn("Swordman02", 50, 300);
      host.InfectionEffect = 0;   // the dying host resists everything; its friend does not
      friend.RemainHP = 10;
      EffectHealthRangeDead heal = host.gameObject.AddComponent<EffectHealthRangeDead>();
      heal.HealthValue = 50;
      heal.PrefabSrcFX = (GameObject)Resources.Load("Fight/FX/FxOnce");
      heal.Active(host, host);
      host.Dead();
      Assert.Equal(60, friend.RemainHP, 1);

      Creature host2 = Spawn("Swordman02", 0, 300);
      EffectHealthRangeDead heal2 = host2.gameObject.AddComponent<EffectHealthRangeDead>();
      heal2.PrefabSrcFX = heal.PrefabSrcFX;
      heal2.Active(host2, host2);
      heal2.Inactive();
      host2.Dead();   // no heal, no throw
      Assert.Equal(60, friend.RemainHP, 1);
    }

    /// <summary>Issue 10, slip 14.</summary>
    [Fact]
    public void ADamageBoostFromNoCasterEndsWithItsLife()
    {
      Training();
      Creature m = Spawn("Swordman02", 0, 300);
      EffectDamageImprove prefab = new GameObject("Improve").AddComponent<EffectDamageImprove>();
      prefab.Exist = global::Effect.ExistMode.Target;
      prefab.LifeTime = 1;
      prefab.ImproveRate = 0.5f;
      global::Effect.ActiveGeneral(prefab, null, m);
      Assert.Equal(1.5f, m.CurReduceDamageBias, 2);
      Boot.Run("wait 1.2");
      Assert.Equal(1f, m.CurReduceDamageBias, 2);
    }

    /// <summary>Issue 2: EffectDamageImprove's ExistMode.Once (the aides' bullets make their targets take
    /// more damage under one named multiplier, which stays).</summary>
    [Fact]
    public void AnAidesHitMarksItsTargetUnderOneNamedMultiplierThatStays()
    {
      Training();
      Creature m = Spawn("Swordman02", 0, 300);
      Bullet b = BulletPool.Instance.Alloc((GameObject)Resources.Load("Vehicle/CT/AideBullet_0"), null).GetComponent<Bullet>();
      EffectDamageImprove di = b.GetComponentInChildren<EffectDamageImprove>();
      di.ImproveRate = 0.2f;
      for (int i = 0; i < 2; i++)
      {
        b.Shoot(V.gameObject, m.transform.localPosition, m.transform.localPosition, m.gameObject);
        b.HitOther(m.gameObject);
      }
      Assert.True(m.AttribModifierReduceDamageBias.HasMul("AideEasyDamage"));
      Assert.Equal(1.2f, m.CurReduceDamageBias, 2);
      Boot.Run("wait 3");
      Assert.Equal(1.2f, m.CurReduceDamageBias, 2);
    }
  }
}
