/*
 * Checks that values set on the shared PlayerInfo and written with CacheSave are read back by a
 * new PlayerInfo through Cache, then Load.
 */
using Xunit;

namespace Game.Tests
{
  public class SaveTests
  {
    [Fact]
    public void ProgressSavedIsLoadedBackByAFreshPlayerInfo()
    {
      Boot.NewSave();
      Boot.Start();
      Boot.Run("tap UIBtnMsgPlay", "wait 1");
      PlayerInfo.Instance.GP = 4321;
      PlayerInfo.Instance.Username = "Tester";   // a new key: the save's last entry
      PlayerInfo.Instance.CacheSave();

      PlayerInfo back = new PlayerInfo();
      back.Cache();
      back.Load();

      Assert.Equal(4321, back.GP);
      Assert.Equal("Tester", back.Username);
      // The test never sets CurVehicle, so this compares the value the started game gave it.
      Assert.Equal(PlayerInfo.Instance.CurVehicle, back.CurVehicle);
    }
  }
}
