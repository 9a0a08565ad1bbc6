// In the fight: monsters' AI and abilities, status effects, star objectives, the in-fight
// hints, the monster card, the kill streak and the fight's events for achievements and missions;
// the loot pickups, the wave spawns and the reaction attack's choice of target.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
  public class FightRulesTests
  {
    // ---- the way in

    /// <summary>Runs frames until the condition holds (at most the given game seconds).</summary>
    static void Until(Func<bool> done, float seconds = 60)
    {
      for (int i = 0; i < seconds * 10 && !done(); i++)
        Boot.Run("wait 0.1");
      Assert.True(done());
    }

    static bool Fighting { get { return FightGenerator.Instance != null && FightGenerator.Instance.CurState == FightGenerator.State.Fighting; } }

    /// <summary>A new player: Play, the intro's pages, and its training fight (Secret/Overview, CT) under way.</summary>
    static void Training(bool hints = false)
    {
      Boot.NewSave();
      Boot.Start();
      if (!hints)
        Boot.NoHints();
      Boot.Run("tap UIBtnMsgPlay", "wait 3", "tap IntroPage01(Clone)", "wait 2", "tap IntroPage02(Clone)", "wait 2", "tap IntroPage03(Clone)");
      Until(() => Fighting);
    }

    /// <summary>A saved player on the map (Play: Load), then Peach Garden's idx-th level through its ready
    /// dialog's Start, under way.</summary>
    static void Level(int idx, bool hints = false, Action setup = null)
    {
      Boot.NewSave();
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay", "wait 1");
      PlayerPrefs.SetInt("Turtorial_Overture", 1);
      for (int i = 1; i < idx; i++)
        PlayerInfo.Instance.AddLevelClearInfo("THD", WorldDB.Instance.Cities[0].Levels[i - 1].Key, 1);
      PlayerInfo.Instance.CacheSave();
      Boot.Start();
      if (!hints)
        Boot.NoHints();
      Boot.Run("tap UIBtnMsgPlay", "wait 3");
      if (setup != null)
        setup();
      Boot.Run("tap UIBtnMsgCity#1", "wait 2");
      if (SceneWorld.Instance.CurContent.GetComponent<DialogReadyConfirm>() == null)
        Boot.Run("tap ItemLevel(Clone)#" + idx, "wait 1");
      Boot.Run("tap UIBtnMsgStart");
      Until(() => Fighting);
      Assert.Equal(WorldDB.Instance.Cities[0].Levels[idx - 1], PlayerInfo.Instance.CurLevel);
    }

    static Vehicle V { get { return Vehicle.Instance; } }

    /// <summary>The vehicle's guns hold fire and their bullets in flight end (a test's own monsters live on).</summary>
    static void HoldFire()
    {
      foreach (Gun g in CameraHandle.Instance.GetComponentsInChildren<Gun>())
        g.Pause = true;
      foreach (Bullet b in CameraHandle.Instance.GetComponentsInChildren<Bullet>())
        if (!b.IsOver)
          b.Over();
    }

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

    /// <summary>A bullet of the vehicle (its main gun's, or one flagged as an aide's) kills the creature.</summary>
    static void Shoot(Creature crt, string flag = "")
    {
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
      HoldFire();
      Creature sp = Spawn("Splider03", 0, 300);
      Until(() => Monsters().Count(c => c.name.StartsWith("Splider03")) == 3, 5);
      Assert.Equal(sp.CurHP, sp.RemainHP);
      sp.Dead();
      Assert.DoesNotContain(Monsters(), c => c.name.StartsWith("Splider03"));
    }

    [Fact]
    public void AStalkerCallsTwoRunnersToItsSide()
    {
      Training();
      HoldFire();
      Creature st = Spawn("Staler03", 0, 300);
      st.IsGod = true;
      Until(() => Monsters().Count(c => c.Summoner == st) == 2, 5);   // AI_Mage's Skill_1: EffectSummoning
      Assert.All(Monsters().Where(c => c.Summoner == st), c => Assert.StartsWith("Runner01", c.name));
    }

    [Fact]
    public void AHealerHealsAHurtFriendNearIt()
    {
      Training();
      HoldFire();
      Creature doc = Spawn("Doctor01", -250, 250), hurt = Spawn("Swordman02", -200, 250);
      hurt.RemainHP = 10;
      hurt.IsGod = true;   // takes no damage, but heals
      Until(() => hurt.RemainHP > 10, 8);   // AI_Curer's Skill_1: EffectRangeHealth
      Assert.Equal(70, hurt.RemainHP, 1);
    }

    [Fact]
    public void ABomberThatReachesTheVehicleBlowsUpForItsDamageTimesTheDifficulty()
    {
      Training();
      HoldFire();
      float damage = 0;
      Creature bomber = Spawn("Bomber01", 0, -280);
      bomber.IsGod = true;   // nothing else kills it
      V.Crt.OnTakeDamage += (hiter, e, behit, src, ret) => { if (hiter == bomber) damage = src; };
      Until(() => bomber.CurState == Creature.State.Dead, 10);
      Assert.Equal(100 * FightGenerator.Instance.DifficultRate, damage, 2);   // AI_Bomber.ContractDamage 100
    }

    [Fact]
    public void ACreatureIdlesWithItsIdleSpritesOrElseWithItsMoveSprites()
    {
      Training();
      HoldFire();
      UIAtlas atlas = ((GameObject)Resources.Load("Fight/Atlas")).GetComponent<UIAtlas>();
      atlas.spriteList = new[] { "idle_0", "move_0" }.Select(n => new UIAtlas.Sprite { name = n }).ToList();
      Creature idler = Spawn("HumanA01", 0, 300);
      idler.IdleForce();
      Assert.Equal("idle_", idler.GetComponentInChildren<UISpriteAnimation>().namePrefix);
      atlas.spriteList = new[] { "move_0" }.Select(n => new UIAtlas.Sprite { name = n }).ToList();
      Creature mover = Spawn("HumanA01", 100, 300);
      mover.IdleForce();
      Assert.Equal("move_", mover.GetComponentInChildren<UISpriteAnimation>().namePrefix);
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
      Assert.Equal(35, am.CalcResult(20));
      am.Remove(m);
      Assert.Equal(15, am.Result);
    }

    /// <summary>A timed effect of type Target on a monster: a second one of the same Key refreshes, stacks or
    /// is refused by its TogetherMode; the resistance (AntiTime) refuses any while it lasts.</summary>
    [Fact]
    public void TheSameEffectAgainRefreshesStacksOrIsRefusedByItsTogetherMode()
    {
      Training();
      HoldFire();
      Creature m = Spawn("Swordman02", 0, 300);
      EffectMoveSpeed prefab = ((GameObject)Resources.Load("Effect/Ball/EffectHamstring_1")).GetComponent<EffectMoveSpeed>();
      Effect first = global::Effect.ActiveGeneral(prefab, V.Crt, m);
      Boot.Run("wait 1");
      Assert.Null(global::Effect.ActiveGeneral(prefab, V.Crt, m));   // Refresh: the same one, its life anew
      Boot.Run("wait " + (first.LifeTime - 0.5f));   // past its first end (its life: 3, less 1 a level below the monster)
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

    /// <summary>Ending the speed-up removes only its own multiplier: another under the same key stays.</summary>
    [Fact]
    public void AnAcceleratingMonsterEndsItsSpeedUpAloneAndTellsItsListeners()
    {
      Training();
      HoldFire();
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

    [Fact]
    public void APushedMonsterShrinksThenZoomsBackOut()
    {
      Training();
      HoldFire();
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

    [Fact]
    public void ADyingHealerHealsEachFriendByItsOwnInfectionAndNotAfterItsEffectEnded()
    {
      Training();
      HoldFire();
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

    [Fact]
    public void ADamageBoostFromNoCasterEndsWithItsLife()
    {
      Training();
      HoldFire();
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

    /// <summary>EffectDamageImprove's ExistMode.Once (the aides' bullets make their targets take
    /// more damage under one named multiplier, which stays).</summary>
    [Fact]
    public void AnAidesHitMarksItsTargetUnderOneNamedMultiplierThatStays()
    {
      Training();
      HoldFire();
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

    // ---- 14. star objectives

    /// <summary>Peach Garden's level 2 asks for 3 kills in a streak and 6 kills; both met, the win books
    /// all three stars.</summary>
    [Fact]
    public void ALevelsObjectivesReportTheirStarsAtTheWin()
    {
      Level(2);
      Assert.Equal(new[] { WorldDB.ExtType.QuickKill, WorldDB.ExtType.AllKill }, PlayerInfo.Instance.CurLevel.Exts.Select(e => e.ET));
      Until(() => FightGenerator.Instance.CurState == FightGenerator.State.Over, 150);
      Assert.Equal(FightGenerator.Result.Win, FightGenerator.Instance.RoundResult);
      Assert.True(StarExt.Instance.GetComponentInChildren<ExtAllKill>().KillCount >= 6);
      Assert.Equal(7, PlayerInfo.Instance.GetLevelClearMask("THD", "02"));
    }

    [Fact]
    public void TheStarStateSetsBitOneMoreThanEachMetObjective()
    {
      Training();
      Assert.Equal(1 | 2 | 4, StarExt.Instance.GetStarState());   // cleared, full HP (0), quick pass (1)
      V.Crt.RemainHP -= 10;   // a hit
      Assert.Equal(1 | 4, StarExt.Instance.GetStarState());
    }

    static T Objective<T>(WorldDB.ExtType et, int p0, int p1 = 0) where T : ExtBase
    {
      GameObject prefab = (GameObject)typeof(StarExt).GetField("Prefab" + et).GetValue(StarExt.Instance);
      T ext = Common.CreateObject(prefab, StarExt.Instance.RootExt[2]).GetComponent<T>();
      ext.Create(new WorldDB.Ext { ET = et, Param0 = p0, Param1 = p1 });
      return ext;
    }

    [Fact]
    public void AllKillCountsTheVehiclesKillsAndAidKillOnlyTheAides()
    {
      Training();
      HoldFire();
      ExtAllKill all = Objective<ExtAllKill>(WorldDB.ExtType.AllKill, 2);
      ExtAidKill aid = Objective<ExtAidKill>(WorldDB.ExtType.AidKill, 1);
      Shoot(Spawn("Swordman02", 0, 300));
      Spawn("Swordman02", 0, 300).Dead();   // no bullet of the vehicle's
      Assert.Equal(1, all.KillCount);
      Assert.False(aid.IsSucc());
      Shoot(Spawn("Swordman02", 0, 300), "aide1");
      Assert.True(all.IsSucc());
      Assert.True(aid.IsSucc());
      Assert.Equal(2, all.KillCount);
    }

    static LootItem Drop(string prefab, LooterSign.LootType loot, float x = 0, float y = 0)
    {
      LootItem li = Common.CreateObject((GameObject)Resources.Load("Fight/Loot/" + prefab), CameraHandle.Instance.gameObject, new Vector2(x, y)).GetComponent<LootItem>();
      li.Loot = loot;
      li.Create();
      return li;
    }

    [Fact]
    public void AllMoraleIsMetWhileEveryMoraleDroppedIsPickedUp()
    {
      Training();
      ExtAllMorale ext = Objective<ExtAllMorale>(WorldDB.ExtType.AllMorale, 0);
      Assert.True(ext.IsSucc());
      LootItem li = Drop("LootMorale", LooterSign.LootType.Morale);
      Drop("LootMoraleStatic", LooterSign.LootType.MoraleStatic);
      Assert.False(ext.IsSucc());
      Boot.Run("wait 1");
      li.Pick();
      Assert.True(ext.IsSucc());
    }

    [Fact]
    public void EveryLevelThatAsksForMoraleDropsEnoughOfIt()
    {
      Training();
      foreach (WorldDB.CityInfo c in WorldDB.Instance.Cities)
        foreach (WorldDB.LevelInfo l in c.Levels)
          foreach (WorldDB.Ext e in (l.Exts ?? new WorldDB.Ext[0]).Where(e => e.ET == WorldDB.ExtType.GetMorale))
          {
            GameObject field = (GameObject)Resources.Load("Field/" + c.Key + "/" + l.Key);
            Assert.True(field.GetComponentsInChildren<Puppet>().Count(p => p.Loot == LooterSign.LootType.Morale) >= e.Param0, c.Key + "/" + l.Key);
          }
    }

    /// <summary>ExtAllStar reads CurItemBalls.Count and tells item balls by Ball.BallMode.Item.</summary>
    [Fact]
    public void AllStarNeedsKillsWithEachOfTheThreeItemBalls()
    {
      Training();
      HoldFire();
      ExtAllStar ext = Objective<ExtAllStar>(WorldDB.ExtType.AllStar, 1);
      foreach (Ball b in V.Balls.Where(b => b.Mode == Ball.BallMode.Effect).Take(1).Concat(V.Balls.Where(b => b.Mode == Ball.BallMode.Item)))
      {
        Assert.False(ext.IsSucc());
        V.ActiveBalls.Clear();
        V.ActiveBalls.Add(b);
        Shoot(Spawn("Swordman02", 0, 300));
      }
      Assert.True(ext.IsSucc());
      Assert.Equal(3, ext.Infos.Count(kv => kv.Value == 1));
    }

    // ---- 16. in-fight tutorials and hints

    [Fact]
    public void TheFirstFightStopsAtItsFirstEnergyDropUntilItIsPickedUp()
    {
      Training(hints: true);
      Until(() => Common.Instance.Mask.gameObject.activeSelf);
      Assert.Equal(0, Time.timeScale);
      Assert.Contains(Localization.instance.Get("Loot_Desc_Energy"), Boot.Find("Mask").GetComponentsInChildren<UILabel>().Select(l => l.text));
      Assert.Equal(1, PlayerPrefs.GetInt("Tutorial_Loot_Energy"));
      float energy = V.Energy;
      Boot.Run("tap LootEnergy(Clone)", "wait 2");
      Assert.Equal(1, Time.timeScale);
      Assert.False(Common.Instance.Mask.gameObject.activeSelf);
      Assert.True(V.Energy > energy);
    }

    [Fact]
    public void TheWaveHintCountsTheWaves()
    {
      Training();
      Assert.Equal("1/2", Text("UILableBatch"));
      Until(() => SpawnPoint.Instance.IndexBatch == 2);
      Assert.Equal("2/2", Text("UILableBatch"));
    }

    /// <summary>TutorialMsg counts the monsters (camp 0) only: the vehicle, of camp 1, alive
    /// under the camera, does not hold its message back.</summary>
    [Fact]
    public void TheBatchMessageWaitsForTheMonstersOnly()
    {
      Training();
      TutorialMsg tm = new GameObject("TutorialMsg").AddComponent<TutorialMsg>();
      tm.PrefabItemMsg = (GameObject)Resources.Load("Fight/UI/Clue");
      Boot.Run("wait 0.1");
      SpawnPoint.Instance.Pause = true;
      foreach (Creature c in Monsters())
        c.Dead();
      Boot.Run("wait 0.1");
      Assert.NotNull(Boot.Find("Clue(Clone)"));
    }

    // ---- 17. monster card and codex

    [Fact]
    public void ANewMonsterIsAddedToTheCodexAndItsCardOpensFromItsClue()
    {
      Training();
      Until(() => Boot.Find("Clue(Clone)") != null);
      string key = Monsters()[0].GetComponent<Monster>().Proto.Key;
      Assert.True(PlayerInfo.Instance.UnlockMonsterInfos.ContainsKey(key));
      PlayerInfo saved = new PlayerInfo();
      saved.Cache();
      saved.Load();
      Assert.True(saved.UnlockMonsterInfos.ContainsKey(key));

      Boot.Run("tap UIBtnMsgBody");
      Assert.Equal(Localization.instance.Get("Monster_" + key), Text("MonsterCard(Clone)/UILabelName"));
      Assert.Equal(0, Time.timeScale);
      Boot.Run("tap Mask");
      Assert.Null(Boot.Find("MonsterCard(Clone)"));
      Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void TappingAMonsterAimsTheGunAtItAndShowsItsClue()
    {
      Training();
      Until(() => Monsters().Length >= 2);
      Creature far = Monsters().OrderByDescending(c => c.transform.localPosition.y).First();
      UICamera.Tap(far.gameObject);
      Assert.Equal(far, V.GunMain.GetTargetCreature());
      Assert.NotNull(Boot.Find("Clue(Clone)"));
      Boot.Run("tap FightBG");
      Assert.NotEqual(far, V.GunMain.GetTargetCreature());
    }

    // ---- 18. kill streak

    [Fact]
    public void KillsInAStreakAreCountedAndShownUntilFiveSecondsPassWithoutOne()
    {
      Training();
      HoldFire();
      for (int i = 0; i < 3; i++)
      {
        Shoot(Spawn("Swordman02", 0, 300));
        Boot.Run("wait 1");
      }
      Assert.Equal(3, CtlQuickKill.Instance.CurKilled);
      Assert.Equal("3", Text("UILabelMsg"));
      Boot.Run("wait 5.5");
      Assert.Equal(0, CtlQuickKill.Instance.CurKilled);
    }

    [Fact]
    public void AQuickKillStarOnceMetIsKeptWhenTheStreakEnds()
    {
      Training();
      HoldFire();
      ExtQuickKill ext = Objective<ExtQuickKill>(WorldDB.ExtType.QuickKill, 0, 2);
      Shoot(Spawn("Swordman02", 0, 300));
      Boot.Run("wait 0.1");
      Assert.False(ext.IsSucc());
      Shoot(Spawn("Swordman02", 0, 300));
      Boot.Run("wait 6");
      Assert.Equal(0, CtlQuickKill.Instance.CurKilled);
      Assert.True(ext.IsSucc());
    }

    // ---- 19. fight events for achievements and missions

    [Fact]
    public void KillsInAFightCountForTheBallsAchievementAndTheDaysMission()
    {
      Level(1);
      MissionBase day = MissionManager.Instance.Missions["DayKillMonster"];
      int progress = day.Progress;
      Ball.ItemBallType item = V.GunMain.BallItem;
      int hits = PlayerInfo.Instance.AchieveInfos.ContainsKey("Achieve_BallItem_Hit_" + item) ? PlayerInfo.Instance.AchieveInfos["Achieve_BallItem_Hit_" + item].Param : 0;
      HoldFire();
      Shoot(Spawn("Swordman01", 0, 300));
      Assert.Equal(progress + 1, day.Progress);
      Assert.Equal(hits + 1, PlayerInfo.Instance.AchieveInfos["Achieve_BallItem_Hit_" + item].Param);
    }

    // ---- loot

    [Fact]
    public void ACoinTappedFliesToTheVehicleAndIsTalliedForTheReward()
    {
      Training();
      HoldFire();
      int gp = LooterMainMode.Instance.LootCountGP;
      LootItem li = Drop("LootCoin1", LooterSign.LootType.GP_1);
      Boot.Run("wait 1");
      UICamera.Tap(li.gameObject);
      Boot.Run("wait 1");
      Assert.Equal(gp + LooterSign.GP_Values[0], LooterMainMode.Instance.LootCountGP);
      Assert.True(li == null);   // arrived and ended
    }

    [Fact]
    public void ACoinLeftAloneEndsAfterItsLifeTimeUnpaid()
    {
      Training();
      HoldFire();
      int gp = LooterMainMode.Instance.LootCountGP;
      LootItem li = Drop("LootCoin1", LooterSign.LootType.GP_1);
      Boot.Run("wait " + (li.LifeTime + 0.5f));
      Assert.True(li == null);
      Assert.Equal(gp, LooterMainMode.Instance.LootCountGP);
    }

    [Fact]
    public void ACoinIsPickedUpAndPaidWhileTheGameIsPaused()
    {
      Training();
      HoldFire();
      int gp = LooterMainMode.Instance.LootCountGP;
      LootItem li = Drop("LootCoin1", LooterSign.LootType.GP_1);
      Boot.Run("wait 1");
      Common.Instance.PauseCounter++;
      Assert.Equal(0, Time.timeScale);
      UICamera.Tap(li.gameObject);
      Boot.Run("wait 1");
      Assert.Equal(gp + LooterSign.GP_Values[0], LooterMainMode.Instance.LootCountGP);
    }

    [Fact]
    public void AMonsterThatCarriesThreeCoinsDropsThree()
    {
      Training();
      HoldFire();
      Creature m = Spawn("Swordman02", 0, 300);
      LooterSign ls = m.gameObject.AddComponent<LooterSign>();
      ls.Loot = LooterSign.LootType.GP_2;
      ls.LootProblility = 1;
      ls.LootCount = 3;
      m.Dead();
      Assert.Equal(3, CameraHandle.Instance.GetComponentsInChildren<LootItem>().Count(l => l.Loot == LooterSign.LootType.GP_2));
    }

    [Fact]
    public void ALevelWithoutTokensDropsNoneHoweverLongItLasts()
    {
      Level(1, false, () => WorldDB.Instance.Cities[0].Levels[0].LootBallStuff = new string[0]);
      Boot.Run("wait 101");
      HoldFire();
      foreach (Creature m in new[] { Spawn("Swordman02", 0, 300), Spawn("Swordman02", 100, 300), Spawn("Swordman02", -100, 300) })
        m.Dead();
      Assert.DoesNotContain(CameraHandle.Instance.GetComponentsInChildren<LootItem>(), l => l.name.StartsWith("LootToken"));
    }

    // ---- wave spawns and the reaction attack's target

    [Fact]
    public void EachPuppetOfAWaveSpawnsItsMonsterOnce()
    {
      Training();
      SpawnBatch first = SpawnPoint.Instance.Batches[0];
      Until(() => first.Nodes.All(n => n.PPT.CurState == Puppet.State.Spawned));
      Assert.Equal(first.Nodes.Count, CameraHandle.Instance.GetComponentsInChildren<Creature>().Count(c => c.tag == "Monster"));
    }

    [Fact]
    public void TheReactionAttackIgnoresACharmedMonster()
    {
      Training();
      HoldFire();
      V.FightInterval = 1.5f;   // as a ReactionFreq boost of 40 a minute sets it
      int combats = 0;
      Vehicle.OnStaticPreCombat += (v, b) => combats++;
      Creature m = Spawn("Swordman02", 0, V.transform.localPosition.y + V.FightRange * 0.5f);
      m.Pause = true;
      m.IsSweet = true;
      Boot.Run("wait 1");
      Assert.Equal(0, combats);
      m.IsSweet = false;
      Boot.Run("wait 1");
      Assert.True(combats > 0);
    }
  }
}
