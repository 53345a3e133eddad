// The rules of the game's unlock store, src/UnlockManager.cs, as its callers read them (issue 7).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class UnlockTests : GameTest
{
    /// <summary>
    /// Resets the engine and points persistent storage back at dataDir, so the next read sees the
    /// prefs file as edited on disk.
    /// </summary>
    void Restart()
    {
        Engine.Reset();
        Application.SetPersistentDataPath(dataDir);
    }

    [Fact]
    public void EachPurchaseOwnsItsOwnTheFullVersionOwnsAllAndAGiftIdIsNeverAPurchase()
    {
        var u = UnlockManager.instance;
        // Saving the full-version id through the generic per-id path does not count as buying the
        // full version.
        u.SaveById(UnlockManager.full_version);
        Assert.False(u.GetUnlockFullVersion());
        u.SaveUnlockNoAds();
        u.SaveUnlockAllCharater();
        Assert.True(u.GetUnlockNoAds() && u.GetUnlockAllCharater());
        Assert.False(u.GetUnlockAllLevel() || u.GetUnlockAllContent() || u.GetUnlockFullVersion());
        Assert.False(u.GetMapSceneUnlockStatus("scene_lock_3_1") || u.GetItemUnLockStatus_after24h_levelPackage_withId("scene_lock_3_1"));
        // A single scene id opens only that scene; its neighbour scene_lock_3_1 stays locked.
        u.SaveById("scene_lock_3_2");
        Assert.True(u.GetMapSceneUnlockStatus("scene_lock_3_2"));
        Assert.False(u.GetMapSceneUnlockStatus("scene_lock_3_1"));
        // The all-level purchase opens every scene, for both the map check and the 24-hour check,
        // but not all content.
        u.SaveUnlockAllLevel();
        Assert.True(u.GetMapSceneUnlockStatus("scene_lock_3_1") && u.GetItemUnLockStatus_after24h_levelPackage_withId("scene_lock_3_1"));
        Assert.False(u.GetUnlockAllContent());
        // The full version implies every other unlock, even for a scene name never saved, such as
        // "any".
        u.SaveUnlockFullVersion();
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
        // A video unlock passes only the 24-hour check for its own id, never the map-scene check
        // or a sibling id.
        u.SetItemUnLockStatus_after24h_withId("scene_lock_4_1");
        Assert.True(u.GetItemUnLockStatus_after24h_levelPackage_withId("scene_lock_4_1"));
        Assert.False(u.GetItemUnLockStatus_after24h_levelPackage_withId("scene_lock_4_2"));
        Assert.False(u.GetMapSceneUnlockStatus("scene_lock_4_1"));

        var file = Path.Combine(dataDir, "playerprefs.txt");
        // The trailing tick count on the id's line is moved back by hoursLater hours; 23 subtracts
        // 828,000,000,000 ticks, while -1 adds 36,000,000,000 and so dates it in the future.
        File.WriteAllLines(file, File.ReadAllLines(file).Select(l => !l.Contains("scene_lock_4_1") ? l
            : Regex.Replace(l, @"\d+$", m => (long.Parse(m.Value) - hoursLater * TimeSpan.TicksPerHour).ToString())));
        Restart();
        Assert.Equal(open, u.GetItemUnLockStatus_after24h_levelPackage_withId("scene_lock_4_1"));
    }
}
