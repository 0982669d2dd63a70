/*
 * Round-trips player progress through the prefs-backed save. The first test saves coins, an
 * unlocked character and the music mute, then replaces the in-memory state and restarts before
 * loading it back. The second plants a one-chunk save that is not Base64 and checks that loading
 * resets to first-run values while keeping the raw text under its own key. The third follows the
 * free-gift wait tier across relaunches. The tests share static game state, so the assembly
 * attribute turns off parallel runs.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests
{
    [Fact]
    public void SavedProgressComesBackFromThePrefsFile()
    {
        TestGame.Fresh();
        SaveLoadManager.Load();
        PlayerManager.CoinCount = 1234;
        PlayerManager.UnlockCharacter(Character.Panda);
        BAudioManager.MusicMuted = true;
        SaveLoadManager.Save();

        // A fresh instance and the mute flipped back mean the asserts below pass only if Load
        // restores these values from what Save wrote.
        PlayerManager.Instance = new PlayerManager();
        BAudioManager.MusicMuted = false;
        TestGame.Restart();
        SaveLoadManager.Load();

        Assert.Equal(1234u, PlayerManager.CoinCount);
        Assert.True(PlayerManager.IsCharacterUnlocked(Character.Panda));
        Assert.False(PlayerManager.IsCharacterUnlocked(Character.Gumball));
        Assert.True(BAudioManager.MusicMuted);
    }

    [Fact]
    public void ASaveThatDoesNotDecodeFallsBackToDefaults()
    {
        TestGame.Fresh();
        PlayerManager.CoinCount = 99;
        // A length of 1 makes Load read exactly one chunk, and chunk_0 holds text that cannot be
        // decoded.
        PlayerPrefs.SetInt("length", 1);
        PlayerPrefs.SetString("chunk_0", "not base64 at all!");
        PlayerPrefs.Save();
        BTitleScene.HasSeenAgreement = true;

        SaveLoadManager.Load();

        Assert.Equal(0u, PlayerManager.CoinCount);
        Assert.False(BTitleScene.HasSeenAgreement);
        Assert.True(BTutorialManager.InTutorial);
        TestGame.Restart();
        // The unreadable text is checked after a restart, so it must have been written to the
        // prefs file and not just held in memory.
        Assert.Equal("not base64 at all!", PlayerPrefs.GetString("unreadableSave"));
    }

    /// <summary>
    /// The tier reached by claiming at the last wait stays at the cap over a relaunch, and drops to 1
    /// once the cap is a week old.
    /// </summary>
    [Fact]
    public void TheFreeGiftCapAndItsWeekSurviveARelaunch()
    {
        TestGame.Fresh();
        SaveLoadManager.Load();
        // The tier starts one below the last index, and the asserts expect the last index after a
        // relaunch.
        GiftSpawner.Instance.FreeGiftWaitTier = GiftSpawner.HoursTillFreeGift.Length - 2;
        GiftSpawner.ResetTimeSinceLastFreeGift();

        foreach (int days in new[] { 0, 8 })
        {
            // The capped time is moved back by the loop's days before saving, so the second pass
            // reloads a cap 8 days old.
            Build.Set(GiftSpawner.Instance, "TimeSinceFreeGiftTierCapped", System.DateTime.UtcNow.AddDays(-days));
            SaveLoadManager.Save();
            GiftSpawner.Instance = new GiftSpawner();
            TestGame.Restart();
            SaveLoadManager.Load();
            GiftSpawner.ResetTimeSinceLastFreeGift();
            Assert.Equal(days == 0 ? GiftSpawner.HoursTillFreeGift.Length - 1 : 1, GiftSpawner.Instance.FreeGiftWaitTier);
        }
    }
}
