// The rules of the game's unlock store, src/UnlockManager.cs, as its callers read them (issue 7).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class UnlockTests : GameTest
{
    void Restart()
    {
        Engine.Reset();
        Application.SetPersistentDataPath(dataDir);
    }

    [Fact]
    public void ProductIdsFollowThePlatformAndPurchasesAndProgressPersist()
    {
        Assert.Equal(new[] { GameConfig.ios_full_version, GameConfig.ios_all_content, GameConfig.ios_all_level, GameConfig.ios_no_ads, GameConfig.ios_all_charater },
            new[] { UnlockManager.full_version, UnlockManager.all_content, UnlockManager.all_level, UnlockManager.no_ads, UnlockManager.all_charater });
        Application.SetPlatform(RuntimePlatform.Android);
        Assert.Equal(new[] { GameConfig.gp_full_version, GameConfig.gp_all_content, GameConfig.gp_all_level, GameConfig.gp_no_ads, GameConfig.gp_all_charater },
            new[] { UnlockManager.full_version, UnlockManager.all_content, UnlockManager.all_level, UnlockManager.no_ads, UnlockManager.all_charater });

        var u = UnlockManager.instance;
        u.SaveById(UnlockManager.no_ads);
        u.SaveById(UnlockManager.all_charater);
        Assert.True(u.GetUnlockNoAds() && u.GetUnlockAllCharater());
        Assert.False(u.GetUnlockAllLevel() || u.GetUnlockAllContent() || u.GetUnlockFullVersion());
        Assert.False(u.GetMapSceneUnlockStatus("scene_lock_3_1") || u.GetItemUnLockStatus_after24h_levelPackage_withId("scene_lock_3_1"));
        u.SaveMapSceneUnlocked("scene_lock_3_2");
        Assert.True(u.GetMapSceneUnlockStatus("scene_lock_3_2"));
        u.SaveById(UnlockManager.all_level);
        Assert.True(u.GetMapSceneUnlockStatus("scene_lock_3_1") && u.GetItemUnLockStatus_after24h_levelPackage_withId("scene_lock_3_1"));
        Assert.False(u.GetUnlockAllContent());

        Assert.Equal(0, u.GetUnlockMapLevel());
        u.SetMapLevelUnlock(4);
        u.SetMapLevelUnlock(2);
        Assert.Equal(4, u.GetUnlockMapLevel());

        Restart();
        Application.SetPlatform(RuntimePlatform.Android);
        Assert.True(u.GetUnlockAllLevel() && u.GetUnlockNoAds() && u.GetUnlockAllCharater() && u.GetMapSceneUnlockStatus("scene_lock_3_2"));
        Assert.Equal(4, u.GetUnlockMapLevel());
        u.ResetMapLevel();
        Assert.Equal(0, u.GetUnlockMapLevel());

        // The full version counts as every other purchase, and on iOS the Android ids buy nothing.
        Restart();
        u.SaveById(GameConfig.gp_full_version);
        Assert.False(u.GetUnlockFullVersion() || u.GetUnlockAllContent());
        u.SaveById(UnlockManager.full_version);
        Assert.True(u.GetUnlockAllContent() && u.GetUnlockAllLevel() && u.GetUnlockNoAds() && u.GetUnlockAllCharater() && u.GetMapSceneUnlockStatus("any"));
    }

    // The saved video unlock is re-dated by `hours` in the saved prefs, as if the player came back later (or earlier).
    [Theory]
    [InlineData(23, true)]
    [InlineData(25, false)]
    [InlineData(-1, false)]
    public void AVideoUnlockHoldsOnlyUnder24Hours(int hoursLater, bool open)
    {
        var u = UnlockManager.instance;
        u.SetItemUnLockStatus_after24h_withId("scene_lock_4_1");
        Assert.True(u.GetItemUnLockStatus_after24h_levelPackage_withId("scene_lock_4_1"));
        Assert.False(u.GetItemUnLockStatus_after24h_levelPackage_withId("scene_lock_4_2"));
        Assert.False(u.GetMapSceneUnlockStatus("scene_lock_4_1"));

        var file = Path.Combine(dataDir, "playerprefs.txt");
        File.WriteAllLines(file, File.ReadAllLines(file).Select(l => !l.Contains("scene_lock_4_1") ? l
            : Regex.Replace(l, @"\d+$", m => (long.Parse(m.Value) - hoursLater * TimeSpan.TicksPerHour).ToString())));
        Restart();
        Assert.Equal(open, u.GetItemUnLockStatus_after24h_levelPackage_withId("scene_lock_4_1"));
    }
}
