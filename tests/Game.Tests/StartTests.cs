// The start: boot, the title's Play for a new and a saved player, the intro, the world scene's routing.
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
  public class StartTests
  {
    /// <summary>
    /// Returns the text of the UILabel on the named object; if no such object exists, it fails with
    /// the name as the assertion message, so a failing test shows which object was missing.
    /// </summary>
    static string Label(string name)
    {
      GameObject go = Boot.Find(name);
      Assert.True(go != null, name);
      return go.GetComponent<UILabel>().text;
    }

    [Fact]
    public void BootCreatesTheDBsAndTheManagers()
    {
      Boot.NewSave();
      Boot.Start();

      Assert.NotNull(Common.Instance);
      Assert.NotEmpty(WorldDB.Instance.Cities);
      Assert.NotEmpty(VehicleDB.Instance.Vehicles);
      Assert.NotNull(PartnerDB.Instance);
      Assert.NotNull(MonsterDB.Instance);
      Assert.NotNull(AideDB.Instance);
      Assert.NotNull(MissionDB.Instance);
      Assert.NotNull(PlayerInfo.Instance);
      Assert.NotNull(HTTPServer.Instance);
      Assert.NotNull(AudioManager.Instance);
      Assert.NotNull(LocalDataProvoider.Instance);
      Assert.NotNull(SceneStart.Instance);
    }

    [Fact]
    public void PlayMakesANewPlayerAndOpensTheIntro()
    {
      // Keeps the directory of the fresh save so the test can check that Play wrote a save file
      // into it.
      string dir = Boot.NewSave();
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay", "wait 2");

      Assert.True(File.Exists(Path.Combine(dir, "save")));
      Assert.Equal("HX", PlayerInfo.Instance.CurVehicle);
      Assert.NotNull(SceneIntro.Instance);
      Assert.NotNull(Boot.Find("IntroPage01(Clone)"));
    }

    [Fact]
    public void ABuildNewerThanTheServersNewestIsNotHeldAtTheTitle()
    {
      Boot.NewSave();
      Boot.Start();
      // Keeps the real version so the finally block can restore both fields even if an assertion
      // throws.
      string version = HTTPServer.GAME_VERSION;
      try
      {
        HTTPServer.GAME_VERSION = "1.10.0";       // the server still knows 1.9.0 as its newest
        // A plain string compare would rank "1.9.0" above "1.10.0" because '9' > '1'; ranking by
        // number puts 1.10.0 higher, and the title must not hold this build.
        HTTPServer.GAME_CUR_VERSION = "1.9.0";
        Boot.Run("tap UIBtnMsgPlay", "wait 2");
        Assert.NotNull(SceneIntro.Instance);
      }
      finally
      {
        HTTPServer.GAME_VERSION = version;
        // Both fields get the saved GAME_VERSION, so after this test the two always match.
        HTTPServer.GAME_CUR_VERSION = version;
      }
    }

    [Fact]
    public void AfterTheTrainingFightTheIntroResumesAndItsLastPageOpensTheMap()
    {
      Boot.NewSave();
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay", "wait 2");
      // Sets the flag before reloading Intro, so the scene resumes at page 04 instead of the first
      // page.
      PlayerPrefs.SetInt("SceneIntro_FightOver", 1);
      Application.LoadLevel("Intro");
      Boot.Run("wait 1");
      Assert.NotNull(Boot.Find("IntroPage04(Clone)"));

      Boot.Run("tap IntroPage04(Clone)", "wait 1", "tap IntroPage05(Clone)", "wait 3");

      Assert.NotNull(SceneWorld.Instance);
      // The final intro page leaves the new player with 10000 GP.
      Assert.Equal(10000, PlayerInfo.Instance.GP);
    }

    [Fact]
    public void PlayLoadsASavedPlayerOntoTheMap()
    {
      Boot.NewSave();
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay", "wait 1");
      PlayerInfo.Instance.GP = 777;
      PlayerInfo.Instance.CP = 55;
      PlayerInfo.Instance.MagicKey = 3;

      // Restarts without NewSave, so the second Play finds the save written by the first and skips
      // the intro.
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay", "wait 3");

      Assert.Null(SceneIntro.Instance);
      Assert.NotNull(Boot.Find("DialogWorld(Clone)"));
      Assert.Equal("777", Label("UILabelGP"));
      Assert.Equal("55", Label("UILabelCP"));
      Assert.Equal("3", Label("UILabelKey"));
    }

    [Fact]
    public void TheWorldSceneOpensWhatTheReturnFlagAsks()
    {
      Boot.NewSave();
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay", "wait 1");
      // Set before World loads, so World reads it on entry; the last assertion shows it is reset
      // to None once handled.
      PlayerInfo.Instance.FRetFlag = PlayerInfo.FightReturnFlag.BoostVehicle;

      Common.Instance.LoadSceneTranslate("World");
      Boot.Run("wait 3");

      Assert.NotNull(Boot.Find("DialogVehicleList(Clone)"));
      Assert.Equal(PlayerInfo.FightReturnFlag.None, PlayerInfo.Instance.FRetFlag);
    }
  }
}
