using System;
using System.IO;
using UnityEngine;
using Xunit;

// The local save: each slot's values go to the player prefs, encrypted with the device's key.
public class LocalSaveTests
{
    GoeUserStatusManager user;

    void Start(string dataPath)
    {
        EngineHost.Reset();
        EngineHost.DataPath = dataPath;
        GameObject login = new GameObject("login");
        login.AddComponent<GoeCryptPlayerPrefs>().SetCryptKey("device-1");
        user = login.AddComponent<GoeUserStatusManager>();
    }

    [Fact]
    public void SlotValuesAreEncryptedAndReadBackByTheirSlotOnly()
    {
        string data = Path.Combine(Path.GetTempPath(), "LocalSaveTests-" + Guid.NewGuid());
        Start(data);
        user.SelectSlot = 0;
        user.SetFriendPassCode("pass-A");
        user.SetMVPBossAppearance(3, 77);
        Assert.DoesNotContain("pass-A", PlayerPrefs.GetString("FriendPassCode0", string.Empty));

        // Another slot sees nothing of slot 0.
        user.ClearAllData();
        user.SelectSlot = 1;
        user.LoadUserData();
        Assert.Equal(string.Empty, user.GetFriendPassCode());
        Assert.Equal(0, user.GetMVPBossAppearance(3));

        // After a restart slot 0 reads its values back from the saved prefs.
        Start(data);
        user.SelectSlot = 0;
        user.LoadUserData();
        Assert.Equal("pass-A", user.GetFriendPassCode());
        Assert.Equal(77, user.GetMVPBossAppearance(3));

        // A value encrypted under another device's key doesn't read.
        GoeCryptPlayerPrefs.Instance.SetCryptKey("device-2");
        Assert.Null(GoeCryptPlayerPrefs.Instance.GetStringCrypt("FriendPassCode0", null));
    }
}
