// In the fight: what the player does (aim, the ball dial, ball level-up, crit, accel, the vehicle's
// skill, pause) and what the field does (bullets, aides, reaction, waves, the vehicle's death), each
// reached from the world map's ready dialog as the player starts a fight, then the rules under them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
  public class FightTests
  {
    // ---- the way in

    /// <summary>Runs frames until the condition holds (at most the given game seconds).</summary>
    static void Until(Func<bool> done, float seconds = 30f)
    {
      for (float t = 0; t < seconds && !done(); t += 0.1f)
        Boot.Run("wait 0.1");
      Assert.True(done());
    }

    static bool Fighting { get { return FightGenerator.Instance != null && FightGenerator.Instance.CurState == FightGenerator.State.Fighting; } }

    /// <summary>A saved player who has cleared Peach Garden's levels before the given one (from 03 on
    /// kills give energy, from 04 on the vehicle has its skill, from 06 on the aides level up), has
    /// seen the in-fight hints and is changed by setup. Play loads it onto the map; a tap on Peach
    /// Garden opens the ready dialog of its open level, whose Start begins the fight, which runs
    /// until the vehicle has driven in and fights.</summary>
    static void InFight(Action<PlayerInfo> setup = null, int level = 7)
    {
      Boot.NewSave();
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay", "wait 1");
      PlayerInfo p = PlayerInfo.Instance;
      for (int i = 0; i < level - 1; i++)
        p.AddLevelClearInfo("THD", WorldDB.Instance.Cities[0].Levels[i].Key, 1);
      p.UpdateFootStep("THD", WorldDB.Instance.Cities[0].Levels[level - 1].Key);   // the man stands at it
      p.Username = "Tester";
      PlayerPrefs.SetInt("Turtorial_Overture", 1);
      p.ResetRevStrTime();
      Boot.NoHints();
      if (setup != null) setup(p);
      p.CacheSave();
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay");
      Until(() => SceneWorld.Instance != null && SceneWorld.Instance.CurContent != null);
      Boot.Run("tap UIBtnMsgCity#1");
      Assert.False(Masked);
      if (SceneWorld.Instance.CurContent.GetComponent<DialogReadyConfirm>() == null)
        Boot.Run("tap ItemLevel(Clone)#" + level, "wait 1");
      Boot.Run("tap UIBtnMsgStart");
      if (Boot.Find("DialogBallLowConfirm(Clone)") != null)
        Boot.Run("tap UIBtnMsgOK");
      Until(() => Fighting);
      Assert.Equal(WorldDB.Instance.Cities[0].Levels[level - 1], PlayerInfo.Instance.CurLevel);
    }

    /// <summary>A new player (hints seen) starts CITY/LEVEL as the ready dialog's Start does (the
    /// level's balls, then the Fight scene), for the levels that a new player cannot reach by taps.</summary>
    static void InFightAt(string city, string level)
    {
      Boot.NewSave();
      Boot.Start();
      Boot.NoHints();
      Boot.Run("tap UIBtnMsgPlay", "wait 1");
      PlayerInfo p = PlayerInfo.Instance;
      p.CurCity = WorldDB.Instance.FindCityByKey(city);
      p.CurLevel = WorldDB.Instance.FindLevelByKey(p.CurCity, level);
      p.CurItemBalls = p.CurLevel.ItemBalls.ToList();
      p.CurEffectBalls = p.CurLevel.EffectBalls.ToList();
      Common.Instance.LoadSceneTranslate("fight");
      Until(() => Fighting);
    }

    /// <summary>Common's input mask is up (a screen takes no taps while it is).</summary>
    static bool Masked
    {
      get { return (int)typeof(Common).GetField("m_mask_counter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Common.Instance) > 0; }
    }

    static Vehicle V { get { return Vehicle.Instance; } }
    static Gun G { get { return Vehicle.Instance.GunMain; } }

    static List<Creature> Monsters()
    {
      return CameraHandle.Instance.GetComponentsInChildren<Creature>()
        .Where(c => c.tag == "Monster" && c.CurState != Creature.State.Dead).ToList();
    }

    static Vector3 Local(Component c) { return CameraHandle.Instance.ToLocalPointFromWorld(c.transform.position); }

    /// <summary>A bullet as it was shot (the pool reuses bullets, so it is noted at once).</summary>
    class Shot
    {
      public string Name, Effect, Flag;
      public GameObject Target;
      public bool IsPower;
    }

    /// <summary>The volleys that a gun (the main gun when null) shoots from now on.</summary>
    static List<Shot> Shots(Gun which = null)
    {
      List<Shot> shots = new List<Shot>();
      Gun.OnStaticShoot += (gun, combo, blts) =>
      {
        if (gun != (which ?? Vehicle.Instance.GunMain)) return;
        Bullet b = blts[0];
        shots.Add(new Shot { Name = b.name, Effect = b.EffectAddition == null ? null : b.EffectAddition.name,
                             Flag = b.ShooterFlag, Target = b.TargetObject, IsPower = b.IsPower });
      };
      return shots;
    }

    /// <summary>A creature's damage, as Creature.OnStaticTakeDamage tells it.</summary>
    class Hit
    {
      public string Key;
      public Creature Hiter, Target;
      public float Taken;
    }

    /// <summary>The damage that creatures take from now on.</summary>
    static List<Hit> Hits()
    {
      List<Hit> hits = new List<Hit>();
      Creature.OnStaticTakeDamage += (hiter, e, behit, src, ret) =>
        hits.Add(new Hit { Key = e == null ? null : e.Key, Hiter = hiter, Target = behit, Taken = ret });
      return hits;
    }

    /// <summary>The vehicle's main gun and aides hold fire, and its reaction reaches nothing.</summary>
    static void HoldFire()
    {
      G.Pause = true;
      foreach (Aide a in V.Aides) a.AttachGun.Pause = true;
      V.FightRange = 0f;
    }

    // ---- 1. aim and fire

    [Fact]
    public void TheGunAimsAtTheNearestMonsterATappedOneIsForcedAndAGroundTapReturnsToAuto()
    {
      InFight();
      Until(() => G.GetTargetCreature() != null && Monsters().Count > 1);
      Vector3 gun = Local(G);
      float nearest = Monsters().Min(c => Vector3.Distance(c.transform.localPosition, gun));
      Assert.Equal(Gun.SightMode.Auto, G.CurSightMode);
      Assert.True(Vector3.Distance(G.GetTargetCreature().transform.localPosition, gun) <= nearest + 5f);

      Creature far = Monsters().OrderBy(c => Vector3.Distance(c.transform.localPosition, gun)).Last();
      List<Shot> shots = Shots();
      UICamera.Tap(far.gameObject);
      Assert.Equal(Gun.SightMode.Creature, G.CurSightMode);
      Assert.Same(far, G.GetTargetCreature());
      Until(() => shots.Count > 0, 3f);
      Assert.Same(far.gameObject, shots[0].Target);

      Boot.Run("tap FightBG");
      Assert.Equal(Gun.SightMode.Auto, G.CurSightMode);
    }

    // ---- 2. the ball dial

    [Fact]
    public void ADragOnTheGroundTurnsTheDialAndTheBallsUnderTheArrowsLoadTheGun()
    {
      InFight();   // Peach Garden 7: items TraceArea, TraceMulti, TracePenetrate; effects Poison, Stone, Translate
      Assert.Equal(Ball.ItemBallType.TraceArea, G.BallItem);
      Assert.Equal(Ball.EffectBallType.Poison, G.BallEffect);

      Boot.Run("drag FightBG -150 0", "wait 1");   // a turn of about 24 degrees: one slot (30) on
      Assert.Equal(Ball.ItemBallType.TraceMulti, G.BallItem);
      Assert.Equal(Ball.EffectBallType.Poison, G.BallEffect);
      Assert.True(V.Balls[2].Selected);
      Assert.False(V.Balls[0].Selected);
      Assert.Equal(1f, Time.timeScale);

      List<Shot> shots = Shots();
      Until(() => shots.Count > 0, 5f);
      Assert.StartsWith("BulletTraceMulti_1", shots[0].Name);
      Assert.StartsWith("EffectPoison_1", shots[0].Effect);
    }

    [Fact]
    public void TimeStandsWhileTheDialTurnsAndTheDialSnapsToASlot()
    {
      InFight();
      V.DragBegin();
      Assert.Equal(0f, Time.timeScale);
      V.DragDial(0.3f);   // 17 degrees: past half a slot, so it snaps one slot on
      V.DragOver();
      Assert.Equal(1f, Time.timeScale);
      Boot.Run("wait 1");
      // slot 0 (TraceArea) is now under the right arrow; under the left one a locked slot loads nothing
      Assert.Equal(15f, V.GetBallAngle(0) * Mathf.Rad2Deg, 1);
      Assert.Equal(Ball.ItemBallType.TraceArea, G.BallItem);
      Assert.Equal(Ball.NoEffectBall, G.BallEffect);
    }

    // ---- 3. ball level-up

    [Fact]
    public void KillsFillTheEnergyAndATapOnABallLevelsItUp()
    {
      InFight(p => p.SetItemBallRank(Ball.ItemBallType.TraceArea, 3));
      Ball ball = V.Balls[0];
      Assert.Equal(1, ball.Level);
      Assert.Equal(3, ball.MaxLevel);
      Until(() => V.Energy >= 100f, 60f);   // the energy of kills flies in (FlyEnergyPool)
      float energy = V.Energy;

      UICamera.Tap(ball.gameObject);
      Assert.Equal(2, ball.Level);
      Assert.Equal(energy - 100f, V.Energy);
      Assert.Equal(2, G.ItemLevel);
      Assert.Equal("ball_red_rank2", ball.UISpriteBack.spriteName);

      List<Shot> shots = Shots();
      Until(() => shots.Count > 0, 5f);
      Assert.StartsWith("BulletTraceArea_2", shots[0].Name);
    }

    [Fact]
    public void ABallLevelsUpOnlyWithItsLevelsEnergyAndUpToItsRank()
    {
      InFight(p => p.SetItemBallRank(Ball.ItemBallType.TraceArea, 3));
      Ball ball = V.Balls[0];
      V.Energy = 99f;
      Assert.False(V.LevelupBall(ball));
      Assert.Equal(0.99f, ball.UISpriteEngergyProg.fillAmount, 3);
      Assert.False(ball.LevelupRoot.activeSelf);

      V.Energy = 399f;   // level 1 -> 2 costs 100, 2 -> 3 costs 300
      Assert.True(ball.LevelupRoot.activeSelf);
      Assert.True(V.LevelupBall(ball));
      Assert.Equal(299f, V.Energy);
      Assert.False(V.LevelupBall(ball));
      V.Energy = 300f;
      Assert.True(V.LevelupBall(ball));
      Assert.Equal(3, ball.Level);
      V.Energy = 1000f;
      Assert.False(V.LevelupBall(ball));   // at its rank
      Assert.Equal(1000f, V.Energy);
      Assert.False(ball.UISpriteEngergyProg.gameObject.activeSelf);
    }

    // ---- 4. bullets and their paths

    [Fact]
    public void EveryBulletPathFliesToItsMonsterAndHitsIt()
    {
      InFight();
      Until(() => Monsters().Count > 0);
      V.Pause = true;   // the field stands still; bullets still fly
      Creature m = Monsters()[0];
      m.AttribModifierHP.SetMul("test", 100f);
      m.RemainHP = m.CurHP;
      List<Hit> hits = Hits();
      string[] prefabs = {
        "Bullet/Ball/BulletLineMulti_1",     // BulletPathLine
        "Bullet/Ball/BulletCurveArea_1",     // BulletPathCurve
        "Bullet/Ball/BulletTracePenetrate_1",// BulletPathTrace
        "Vehicle/HX/AideBullet_1",           // BulletPathCurveH
        "Vehicle/HX/AideBullet_2",           // BulletPathCurveSin
        "Vehicle/HX/AideBullet_3",           // BulletPathCurveV
        "Bullet/Skill/BulletMissile",        // BulletPathLineV
        "Bullet/Skill/BulletChain",          // BulletPathLineJump
        "Bullet/Skill/BulletLaser" };        // BulletPathLaser
      foreach (string path in prefabs)
      {
        hits.Clear();
        Bullet blt = BulletPool.Instance.Alloc((GameObject)Resources.Load(path), null).GetComponent<Bullet>();
        blt.Shoot(V.gameObject, Local(G), m.transform.localPosition, m.gameObject);
        Until(() => hits.Any(h => h.Target == m), 5f);
        Assert.True(hits.Any(h => h.Target == m && h.Taken > 0f), path);
      }
    }

    [Fact]
    public void AnExplosionHitsTheMonstersWithinItsRadius()
    {
      InFight();
      Until(() => Monsters().Count >= 3);
      V.Pause = true;
      List<Creature> ms = Monsters().Take(3).ToList();
      ms[0].transform.localPosition = new Vector3(0, 100, 0);
      ms[1].transform.localPosition = new Vector3(60, 100, 0);    // within LineArea_1's 75
      ms[2].transform.localPosition = new Vector3(-200, 100, 0);  // out of it
      Boot.Run("wait 0.1");
      List<Hit> hits = Hits();
      Bullet blt = BulletPool.Instance.Alloc("LineArea_1", null).GetComponent<Bullet>();
      blt.Shoot(V.gameObject, new Vector3(0, -200, 0), new Vector3(0, 100, 0), null);   // arrives at ms[0]
      Until(() => blt.IsOver, 3f);
      Assert.Contains(hits, h => h.Target == ms[0]);
      Assert.Contains(hits, h => h.Target == ms[1]);
      Assert.DoesNotContain(hits, h => h.Target == ms[2]);
    }

    /// <summary>CanCast tested the effect's Target field, so an effect that has not
    /// cast yet (Target null) and allows an empty target took any target, however far.</summary>
    [Fact]
    public void AShootingEffectCastsOnlyAtATargetInItsReach()
    {
      InFight();
      Until(() => Monsters().Any(c => Vector3.Distance(c.transform.localPosition, V.transform.localPosition) > 400f));
      Creature far = Monsters().First(c => Vector3.Distance(c.transform.localPosition, V.transform.localPosition) > 400f);
      // JY's skill: a chain bolt that may be fired with no target (AllowEmptyTarget), reach 400
      EffectShootBullet shoot = ((GameObject)Resources.Load("Vehicle/JY/PowerSkill")).GetComponentInChildren<EffectShootBullet>();
      Assert.True(shoot.AllowEmptyTarget);
      Assert.Null(shoot.Target);
      Assert.True(shoot.CanCast(V.Crt, null));
      Assert.False(shoot.CanCast(V.Crt, far));
    }

    // ---- 5. aides

    [Fact]
    public void AidesFireAndTheirKillsFillTheirEnergy()
    {
      InFight(p => p.SetAideRank("HX_0", 2));   // rank 2: the aides may reach level 2
      G.Pause = true;                            // the main gun leaves the kills to the aides
      Aide aide = V.Aides[0];
      Assert.Equal(2, aide.MaxLevel);
      List<Shot> shots = Shots(aide.AttachGun);
      Until(() => shots.Count > 0);
      Assert.Equal("aide0", shots[0].Flag);
      // an aide's kill sends energy (FlyEnergy) to that aide: 4 x 5 a level-1 monster
      Until(() => V.Aides.Any(a => a.CurEnergy > 0f || a.CurLevel > 0), 90f);
      Boot.Run("wait 2");   // the four orbs have flown in
      Assert.Contains(V.Aides, a => a.CurEnergy >= 20f || a.CurLevel > 0);
    }

    [Fact]
    public void AnAideLevelsUpAtItsLevelsEnergyAndFiresFaster()
    {
      InFight(p => p.SetAideRank("HX_0", 2));
      Aide aide = V.Aides[0];
      float interval = aide.AttachGun.CurShootInterval;
      aide.CurEnergy = 199f;   // AideDB.AideLevelupEnergy[0] = 200
      Assert.Equal(0, aide.CurLevel);
      aide.CurEnergy += 1f;
      Assert.Equal(1, aide.CurLevel);
      Assert.Equal(0f, aide.CurEnergy);
      Assert.Equal(interval * Mathf.Lerp(1f, 0.33f, 1f / (AideDB.AideRankMax - 1)), aide.AttachGun.CurShootInterval, 4);
      aide.CurEnergy = 1000f;   // level 1 -> 2
      aide.CurEnergy = 1e6f;    // at its rank: no further
      Assert.Equal(2, aide.CurLevel);
    }

    // ---- 6. reaction attack

    [Fact]
    public void AMonsterThatComesNearIsStruckByTheReactionAttack()
    {
      InFight();
      G.Pause = true;
      foreach (Aide a in V.Aides) a.AttachGun.Pause = true;
      List<Hit> hits = Hits();
      Until(() => hits.Any(h => h.Key == "Reaction"), 60f);
      Creature struck = hits.First(h => h.Key == "Reaction").Target;
      Assert.Equal(0, struck.Camp);
      Assert.True(Vector3.Distance(struck.transform.localPosition, V.transform.localPosition) < V.FightRange + 60f);
    }

    /// <summary>The ReactionCrit buff was added to the prefab bullet's Crit, which
    /// each reaction overwrites from AMCombatCrit, so the buff did nothing.</summary>
    [Fact]
    public void AReactionCritBuffRaisesTheReactionsCrit()
    {
      InFight(p => p.NewVehicleBuffInfo("Gamble_ReactionCrit", VehicleDB.BoostType.ReactionCrit, 30, DateTime.Now.ToString(), 1200));
      G.Pause = true;
      foreach (Aide a in V.Aides) a.AttachGun.Pause = true;
      float crit = -1f;
      Vehicle.OnStaticPostCombat += (v, blt) => crit = blt.GetComponent<EffectDirectDamage>().Crit;
      Until(() => crit >= 0f, 60f);
      Assert.Equal(0.3f, crit, 4);
    }

    // ---- 7. morale and the crit skill

    [Fact]
    public void FullMoraleLetsTheCritButtonFirePowerShotsForTheCritTime()
    {
      InFight();
      float morale = V.Morale;
      Boot.Run("wait 3");
      Assert.Equal(morale + 6f, V.Morale, 0);   // 2 a second while fighting
      V.Morale = 100f;                          // full (as the morale drops fill it)
      Until(() => G.GetTargetCreature() != null);
      List<Shot> shots = Shots();
      Boot.Run("tap UIBtnMsgActCritSkill");
      Assert.True(V.IsCritSkillCasting);
      Assert.True(G.IsPower);
      Assert.True(V.Morale < 1f);
      Assert.Equal(0.2f, G.CurShootInterval, 3);
      Until(() => shots.Count > 0, 2f);
      Assert.True(shots[0].IsPower);

      Assert.Equal(5f, V.CurCritSkillLastTime);
      Boot.Run("wait 5");
      Assert.False(V.IsCritSkillCasting);
      Assert.False(G.IsPower);
      Assert.Equal(1f, G.CurShootInterval, 3);
    }

    [Fact]
    public void PeachGarden03sCritPromptOnceSeenIsNotShownAgainWhileTheMoralePickupHintIsDue()
    {
      InFight(p => PlayerPrefs.SetInt("Tutorial_PickMorale", 0), 3);
      V.Morale = 60f;
      SpawnPoint.OnStaticBatchStart(SpawnPoint.Instance.Batches[1]);   // its second wave starts
      Boot.Run("wait 3");
      Assert.NotEqual(Localization.instance.Get("Tutorial_RushCrit"), Common.Instance.Mask.UILabelMsgBox.text);
    }

    [Fact]
    public void TheCritButtonDoesNothingBeforeMoraleIsFull()
    {
      InFight();
      V.Morale = 99f;
      Boot.Run("tap UIBtnMsgActCritSkill");
      Assert.False(V.IsCritSkillCasting);
      Assert.False(G.IsPower);
    }

    [Fact]
    public void InARushTheCritSkillDashesForwardUnharmed()
    {
      InFightAt("WS", "03");
      Until(() => G.GetTargetCreature() != null, 60f);
      V.Morale = 100f;
      float offset = ScrollController.Instance.Offset;
      Boot.Run("tap UIBtnMsgActCritSkill");
      Assert.Equal(0f, V.Crt.CurReduceDamageBias);
      Boot.Run("wait 1");
      Assert.True(ScrollController.Instance.Offset - offset > 1000f);
      Boot.Run("wait 0.5");
      Assert.Equal(1f, V.Crt.CurReduceDamageBias);
    }

    // ---- 8. accel

    [Fact]
    public void AnAccelDropPickedFillsTheMeterAndTheGunFiresFaster()
    {
      InFight(null, 6);   // Peach Garden 6: its second wave carries an accel drop
      float interval = G.CurShootInterval;
      Until(() => Boot.Find("LootAccel(Clone)") != null, 90f);
      Boot.Run("tap LootAccel(Clone)", "wait 1");
      Assert.Equal(100f, V.Accel);
      Assert.Equal(0.25f, V.UISpriteAccelProgress.fillAmount);
      Assert.Equal(interval / 1.5f, G.CurShootInterval, 3);
    }

    [Fact]
    public void TheAccelMeterStopsAtFourSteps()
    {
      InFight();
      for (int i = 0; i < 5; i++)
        V.AddAccel();
      Assert.Equal(400f, V.Accel);
      Assert.Equal(1f / 3f, G.AttribModShootInterval.GetMulSum(), 4);
      V.SubAccel();
      Assert.Equal(300f, V.Accel);
    }

    // ---- 9. the vehicle's power skill

    [Fact]
    public void TheSkillButtonSpendsAFreeChargeAndStrikesEveryMonster()
    {
      InFight();
      Until(() => Monsters().Count > 0);
      List<Creature> ms = Monsters();
      List<Hit> hits = Hits();
      Boot.Run("tap UIBtnMsgActive");
      Assert.Equal(2, PlayerInfo.Instance.VehicleInfos["HX"].FreeSkillCount);   // a new player's 3
      Assert.Equal(0, PlayerInfo.Instance.CP);
      foreach (Creature m in ms)
        Assert.Contains(hits, h => h.Key == "PowerSkill" && h.Target == m);
      Assert.Equal("Free: 2", Boot.Find("UILabelFree").GetComponent<UILabel>().text);
    }

    [Fact]
    public void WithoutFreeChargesTheSkillCostsCPAndWaitsItsCooldown()
    {
      InFight(p => { p.UpdateVehicleFreeSkillCount("HX", 0); p.CP = 15; });
      Boot.Run("tap UIBtnMsgActive");
      Assert.Equal(5, PlayerInfo.Instance.CP);   // VehicleCfg.VehiclePowerSkillSpend[0] = 10
      Boot.Run("tap UIBtnMsgActive");
      Assert.Equal(5, PlayerInfo.Instance.CP);   // the cooldown (VehicleDB SkillCD 10)
      Boot.Run("wait 10");
      Assert.True(Boot.Find("LeakRoot") != null);   // 10 more than the 5 left
      Boot.Run("tap UIBtnMsgActive");
      Assert.Equal(5, PlayerInfo.Instance.CP);
    }

    // ---- 10. monster waves and spawners

    [Fact]
    public void TheFieldBuildsItsBlockerAreaAndWalkerThenItsWavesRiseAndRepeat()
    {
      InFight(null, 6);
      SpawnPoint sp = SpawnPoint.Instance;
      Creature blocker = CameraHandle.Instance.GetComponentsInChildren<Blocker>().Single().Crt;
      Assert.Equal("SceneBlocker", blocker.tag);
      Assert.Equal(new Vector3(0, 220, 0), blocker.transform.localPosition);   // its proxy: 480 - 260
      Area area = CameraHandle.Instance.GetComponentsInChildren<Area>().Single();
      Assert.Equal(new Vector3(180, 280, 0), area.transform.localPosition);
      Creature walker = CameraHandle.Instance.GetComponentsInChildren<Creature>().Single(c => c.Move == Creature.MoveMode.BrokenLine);
      Assert.Equal(300, walker.BrokenLienWidth);
      // the area heals a wounded monster in it every second (EffectHealth: 4 x 3 x its level)
      G.Pause = true;
      walker.Pause = true;
      walker.transform.localPosition = area.transform.localPosition;
      walker.RemainHP = 10f;
      Boot.Run("wait 1.5");
      Assert.Contains(walker.RemainHP, new[] { 22f, 34f });   // one tick or two
      G.Pause = false;
      Until(() => sp.IndexBatch == 1, 1f);
      Until(() => sp.IndexBatch == 2, 30f);   // the first wave is over and down, or its time is out
      List<Creature> spawned = new List<Creature>();
      SpawnPoint.OnStaticCreatureSpawn += c => spawned.Add(c);
      SpawnBatch rise = sp.CurBatch;
      Until(() => spawned.Count == 3, 10f);
      Assert.All(spawned, c => Assert.Equal(0, c.Camp));
      Until(() => rise.CurRepeat == 2, 60f);   // once they are down it comes again
      Until(() => spawned.Count == 6, 10f);
    }

    [Fact]
    public void ARandomWaveComesFromTheBaseBatchesAndAGateSendsRunners()
    {
      InFight(null, 8);
      SpawnDoor door = FightGenerator.Instance.SpawnDoors.Single();
      List<Creature> fromDoor = new List<Creature>();
      SpawnDoor.OnStaticSpawn += c => fromDoor.Add(c);
      Until(() => fromDoor.Count > 0, 30f);
      Assert.Equal("Runner01(Clone)", fromDoor[0].name);
      Until(() => SpawnPoint.Instance.IndexBatch == 2, 30f);
      SpawnBatch random = SpawnPoint.Instance.CurBatch;
      Assert.InRange(random.Nodes.Count, 3, 4);   // Base_A1_0 or Base_A1_1
      string[] kinds = { "Swordman01", "Runner01", "Shieldman01" };
      Assert.All(random.Nodes, n => Assert.Contains(n.PPT.PrefabCreature.name, kinds));
    }

    /// <summary>Mathf.Tan(30) took 30 radians, so the path climbed and never arrived.</summary>
    [Fact]
    public void ABrokenLinePathZigzagsDownToItsTarget()
    {
      InFight();
      GameObject go = new GameObject("Walker");
      go.transform.parent = CameraHandle.Instance.transform;
      go.transform.localPosition = new Vector3(0, 400, 0);
      CreaturePathBrokenLine path = go.AddComponent<CreaturePathBrokenLine>();
      path.Speed = 600;
      bool arrived = false;
      path.OnPathArrive = () => arrived = true;
      path.SetTarget(new Vector3(0, -300, 0));
      Boot.Run("wait 0.5");
      Assert.True(go.transform.localPosition.y < 400f);
      Until(() => arrived, 10f);
    }

    // ---- 13. the vehicle's health, shield and death

    [Fact]
    public void MonstersHitTheShieldThenTheHullAndAVehicleThatFallsLosesALife()
    {
      InFight();
      HoldFire();
      int lives = PlayerInfo.Instance.VehicleInfos["HX"].LifeCount;
      Creature hull = V.Crt;
      Assert.Equal(5f, hull.CurAmorGrow);
      List<Hit> hits = Hits();
      Until(() => hits.Any(h => h.Target == hull), 60f);
      Hit first = hits.First(h => h.Target == hull);
      Assert.Equal("Monster", first.Hiter.tag);
      Assert.Equal(hull.CurHP - first.Taken, hull.RemainHP, 2);
      Assert.True(hull.CurAmorGrow < 5f);

      hull.RemainHP = 1f;
      Until(() => hull.CurState == Creature.State.Dead, 20f);
      Assert.Equal(Vehicle.State.Moving, V.CurState);   // it drives off
      Until(() => FightGenerator.Instance.CurState == FightGenerator.State.Over, 10f);
      Assert.Equal(FightGenerator.Result.Loss, FightGenerator.Instance.RoundResult);
      Assert.NotNull(Boot.Find("MsgBoxLoss(Clone)"));
      Assert.Equal(lives - 1, PlayerInfo.Instance.VehicleInfos["HX"].LifeCount);
    }

    [Fact]
    public void ArmourCutsTheDamageAndTheShieldSoaksItThenRegrows()
    {
      InFight();
      HoldFire();
      Creature hull = V.Crt;   // HX: armour 10, shield 5, 1000 HP
      Assert.Equal(1f - 10f / 18f, Creature.GetAmorResist(hull.CurAmor, 1), 4);
      float taken = hull.TakeDamage(null, null, 9f);   // 9 * 8/18 = 4: the shield soaks all of it
      Assert.Equal(0f, taken);
      Assert.Equal(1f, hull.CurAmorGrow, 3);
      taken = hull.TakeDamage(null, null, 36f);        // 16: 1 soaked, 15 through
      Assert.Equal(15f, taken, 3);
      Assert.Equal(985f, hull.RemainHP, 3);
      Assert.Equal(0f, hull.CurAmorGrow);
      Boot.Run("wait 5");
      Assert.Equal(0f, hull.CurAmorGrow);    // it regrows only after 6 s without a hit
      Boot.Run("wait 4");
      Assert.Equal(5f, hull.CurAmorGrow, 3);
    }

    // ---- 15. pause, resume, quit and restart

    [Fact]
    public void TheBackKeyPausesContinueResumesRestartRefightsAndExitReturnsToTheMap()
    {
      InFight();
      Boot.Run("key escape");
      Assert.NotNull(FightGenerator.Instance.MsgBoxPause);
      Assert.Equal(0f, Time.timeScale);
      Assert.Equal(Localization.instance.Get("Fight_Target_Normal"), Boot.Find("UILabelTarget").GetComponent<UILabel>().text);
      Boot.Run("tap UIBtnMsgContinue");
      Assert.Null(FightGenerator.Instance.MsgBoxPause);
      Assert.Equal(1f, Time.timeScale);

      int str = PlayerInfo.Instance.RemainStr;
      FightGenerator old = FightGenerator.Instance;
      Boot.Run("tap UIBtnMsgPause", "tap UIBtnMsgRestart");
      Until(() => FightGenerator.Instance != null && FightGenerator.Instance != old && Fighting);
      Assert.Equal(str - PlayerInfo.Instance.CurLevel.StrSpend, PlayerInfo.Instance.RemainStr);

      Boot.Run("key escape", "tap UIBtnMsgExit");
      Until(() => SceneWorld.Instance != null && FightGenerator.Instance == null);
      Assert.Equal(1f, Time.timeScale);
    }

    // ---- the rules under them: damage and crit

    [Fact]
    public void ACritHitDealsFourTimesItsDamageAndTheGunsCritAndDamageSumsReachTheBullet()
    {
      InFight();
      HoldFire();
      Until(() => Monsters().Count > 0);
      Creature m = Monsters().First();
      m.AttribModifierHP.SetMul("test", 100f);
      m.RemainHP = m.CurHP;
      float resist = Creature.GetAmorResist(m.CurAmor, 1);
      List<Hit> hits = Hits();

      G.Crit = 0.5f;
      G.AttribModCrit.SetAdd("test", 0.5f);                  // CurCrit 1: every hit a crit
      G.AttribModDamageScale.SetMul("test", 2f);            // the gun's damage sums ride on the bullet
      Assert.Equal(1f, G.CurCrit);
      int combo;
      G.SetTargetCreatureForce(m);
      G.Shoot(out combo);
      Until(() => hits.Any(h => h.Target == m && h.Key == "TraceArea"), 3f);
      EffectDirectDamage ed = ((GameObject)Resources.Load("Bullet/Ball/BulletTraceArea_1")).GetComponent<EffectDirectDamage>();
      float bias = ed.DamageValue * 2f + G.AttribModDamageScale.GetAddSum();   // the ball's power is an add
      float expect = bias * EffectDirectDamage.CritScaleBias * V.Crt.CurAP * resist;
      Assert.Equal(expect, hits.First(h => h.Target == m && h.Key == "TraceArea").Taken, 1);
    }
  }
}
