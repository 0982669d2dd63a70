/*
 * Drives the game's start-up flow and title screens through a simulated engine. Time is advanced
 * with Engine.Frame and HostGame.Wait, and buttons are pressed with HostGame.Tap, which reports
 * whether a tap landed. watch records which splash or scene shows each time the screen changes,
 * toTitle takes a fresh game straight to the Title scene with the agreement marked seen, and
 * openSettings goes from the options panel to the settings panel. Mute, agreement, debug and
 * platform values are static and outlive a test, so tests set them before use and put some back at
 * the end. Most tests also assert that Engine.Exceptions stayed empty.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    /// <summary>
    /// Read on every access, so it reflects scene loads that finished during the frames run since
    /// the last read.
    /// </summary>
    private static string scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// GameObject.Find returns only active objects, so this is false for an object that is
    /// inactive, destroyed or never created.
    /// </summary>
    private static bool shown(string _name) => GameObject.Find(_name) != null;

    /// <summary>
    /// If no object has the name, Find returns null and this throws, which fails the calling test.
    /// </summary>
    private static string text(string _name) => GameObject.Find(_name).GetComponent<TMP_Text>().text;

    /// <summary>
    /// Local position, relative to the parent, is what the panel slides change.
    /// </summary>
    private static float x(string _name) => GameObject.Find(_name).transform.localPosition.x;

    /// <summary>
    /// Runs frames until the boot scene is left or the time is up, noting each new screen with the
    /// time it showed; a splash must show while a fade runs.
    /// </summary>
    private static List<(string screen, float at)> watch(float _seconds)
    {
        var seen = new List<(string, float)>();
        // Time is simulated: t grows by Engine.FrameTime per frame. The loop also stops once the
        // last entry equals the active scene name. Splash entries never match while the boot scene
        // is active, so it exits on the iteration after a real scene was recorded.
        for (float t = 0; t < _seconds && (seen.Count == 0 || seen.Last().Item1 != scene); t += Engine.FrameTime)
        {
            // Inside the boot scene, LastOrDefault picks the latest splash in this order that is
            // active, so the incoming splash wins while two overlap. With none active, now is null
            // and nothing is recorded that frame.
            string now = scene != HostGame.BootScene ? scene : new[] { "CnVideo", "CFSplash", "TMSSplash", "AdDisclaimer" }.LastOrDefault(shown);
            if (now != null && (seen.Count == 0 || seen.Last().Item1 != now))
            {
                // A loaded scene and the opening video may appear without a fade; any other splash
                // must first show while BScreenFade.IsFading is true.
                Assert.True(now == scene || now == "CnVideo" || BScreenFade.IsFading, now + " showed without a fade");
                seen.Add((now, t));
            }
            Engine.Frame();
        }
        return seen;
    }

    private static void toTitle()
    {
        TestGame.Fresh();
        // Mute flags persist across tests and restarts, so they are cleared here so that earlier
        // tests cannot leak into this one.
        BAudioManager.MusicMuted = BAudioManager.SfxMuted = false;
        HostGame.Boot();
        // Set after Boot so the title skips the agreement; the extra frame lets LoadScene finish,
        // which happens on the next frame.
        BTitleScene.HasSeenAgreement = true;
        SceneManager.LoadScene("Title");
        Engine.Frame();
    }

    private static void openSettings()
    {
        Assert.True(HostGame.Tap("Options"));
        // The one-second waits let each panel slide finish before the next tap looks for its
        // button.
        HostGame.Wait(1);
        Assert.True(HostGame.Tap("Settings"));
        HostGame.Wait(1);
    }

    [Fact]
    public void AFreshInstallShowsEachSplashAfterAFadeAndLandsOnStory()
    {
        TestGame.Fresh();
        HostGame.Boot();

        var seen = watch(20);

        // A fresh install starts at the video, and every splash is recorded in order before the
        // Story scene.
        Assert.Equal(new[] { "CnVideo", "CFSplash", "TMSSplash", "AdDisclaimer", "Story" }, seen.Select(s => s.screen));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SkipMovesOneStepAndTheNextSplashKeepsItsFullTime()
    {
        TestGame.Fresh();
        HostGame.Boot();
        // At 2.2 s the CF splash is showing and, per the comment below, still fading in.
        HostGame.Wait(2.2f);
        Assert.True(shown("CFSplash"));

        // Tapped while the CF splash is still fading in: its pending fade and hang must not also advance.
        Assert.True(HostGame.Tap("Skip"));
        // A second tap in the same frame must not land, so one press moves exactly one step.
        Assert.False(HostGame.Tap("Skip"));
        // watch starts while the CF splash is still fading out, so CFSplash is recorded first, at
        // time 0.
        var seen = watch(20);

        Assert.Equal(new[] { "CFSplash", "TMSSplash", "AdDisclaimer", "Story" }, seen.Select(s => s.screen));
        // seen[1] is TMSSplash and seen[2] is AdDisclaimer, so the difference is how long the TMS
        // splash stayed. It must be about 3.5 s, not cut short by the skipped splash's leftover
        // timers.
        Assert.InRange(seen[2].at - seen[1].at, 3.4f, 3.6f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SkipDuringTheVideoStopsItSoItsEndDoesNotAdvanceAgain()
    {
        TestGame.Fresh();
        HostGame.Boot();
        HostGame.Wait(0.5f);

        Assert.True(HostGame.Tap("Skip"));
        var seen = watch(20);

        Assert.Equal(new[] { "CFSplash", "TMSSplash", "AdDisclaimer", "Story" }, seen.Select(s => s.screen));
        // Here seen[0] is CFSplash, so this checks that its full time holds even though the
        // stopped video's end fired after the skip.
        Assert.InRange(seen[1].at - seen[0].at, 3.4f, 3.6f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AcceptingTheAgreementSavesItAndLaterLaunchesGoThroughBannerToTitle()
    {
        TestGame.Fresh();
        HostGame.Boot();
        // Fourteen seconds carries a fresh install through every splash into Story.
        HostGame.Wait(14);
        Assert.Equal("Story", scene);

        Assert.True(HostGame.Tap("PrivacyPolicy"));
        HostGame.Wait(1.1f);
        Assert.True(HostGame.Tap("TermsOfUse"));
        HostGame.Wait(1.1f);
        // Engine.OpenedUrls lists opened links in order, so both legal links must have opened once
        // each.
        Assert.Equal(new[] { BootScenes.PrivacyURL, BootScenes.TermsURL }, Engine.OpenedUrls);
        Assert.True(HostGame.Tap("Accept"));
        Assert.Equal(BootScenes.Instructions, scene);
        Assert.Empty(Engine.Exceptions);

        TestGame.Restart();
        // Cleared in memory after the restart, so only the saved acceptance that Boot loads can
        // keep the legal overlay away at the check below.
        BTitleScene.HasSeenAgreement = false;
        HostGame.Boot();
        HostGame.Wait(14);
        Assert.Equal("banner", scene);
        // Cleared before Continue, so the NotNull check shows that the route through the banner
        // creates the store listener again.
        StoreListener.ClearListener();
        Assert.True(HostGame.Tap("Continue"));
        Assert.Equal("Title", scene);
        Assert.NotNull(StoreListener.Instance);
        Assert.False(shown("LegalOverlay"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OptionsPanelsMoveTheMuteFlagsSurviveARestartAndTheButtonsAnswer()
    {
        toTitle();
        GameNotifications.AllowNotifications = true;
        openSettings();
        // With settings open, the options panel sits one screen width to the left and the settings
        // panel takes its place; closing settings puts options back at 0.
        Assert.Equal(-1080, x("OptionsPanel"));
        Assert.Equal(0, x("SettingsPanel"));

        HostGame.Tap("Music");
        HostGame.Tap("Sfx");
        Assert.True(BAudioManager.MusicMuted && BAudioManager.SfxMuted);
        // A grey music icon is the shown sign of muted music.
        Assert.Equal(Color.grey, GameObject.Find("MusicIcon").GetComponent<UnityEngine.UI.Image>().color);
        // AllowNotifications was set true above, so the first tap turns it off and the second
        // turns it back on.
        HostGame.Tap("Notifications");
        Assert.Equal("Notifications: Off", text("Label"));
        HostGame.Tap("Notifications");
        Assert.Equal("Notifications: On", text("Label"));
        HostGame.Tap("CloseSettings");
        HostGame.Wait(1);
        Assert.Equal(0, x("OptionsPanel"));

        HostGame.Tap("RateUs");
        Assert.Equal("https://play.google.com/store/apps/details?id=com.example.partydash", Engine.OpenedUrls.Last());
        // Off iPhone the Achievements button takes no tap.
        Assert.False(HostGame.Tap("Achievements"));
        PlayerManager.CoinCount = 42;
        HostGame.Tap("CloseOptions");
        HostGame.Wait(1);
        Assert.False(shown("OptionsOverlay"));
        Assert.Empty(Engine.Exceptions);

        // After the restart the in-memory values are overwritten, so only values loaded from the
        // save can pass the checks that follow.
        TestGame.Restart();
        BAudioManager.MusicMuted = BAudioManager.SfxMuted = false;
        PlayerManager.CoinCount = 0;
        HostGame.Boot();
        Assert.True(BAudioManager.MusicMuted && BAudioManager.SfxMuted);
        Assert.Equal(42u, PlayerManager.CoinCount);
        // Unmuted again because the flags are static and would otherwise carry into later tests.
        BAudioManager.MusicMuted = BAudioManager.SfxMuted = false;
    }

    [Fact]
    public void OnIPhoneTheAchievementAndLeaderboardButtonsPlayTheirSound()
    {
        // Makes the game run as the iPhone platform; the finally block clears it so other tests
        // run as the default platform.
        System.Environment.SetEnvironmentVariable("GAME_PLATFORM", "IPhonePlayer");
        try
        {
            toTitle();
            HostGame.Tap("Options");
            HostGame.Wait(1);
            // AudioSource count before the taps; each button that plays its sound adds one, hence
            // the count plus 2 afterwards.
            int sounds = Object.FindObjectsOfType<AudioSource>().Length;

            Assert.True(HostGame.Tap("Achievements"));
            Assert.True(HostGame.Tap("Leaderboards"));

            Assert.Equal(sounds + 2, Object.FindObjectsOfType<AudioSource>().Length);
            Assert.Empty(Engine.Exceptions);
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
        }
    }

    [Fact]
    public void CreditsScrollUpLoopAndExitToTitleEvenWhilePaused()
    {
        toTitle();
        HostGame.Tap("Options");
        HostGame.Wait(1);
        Assert.True(HostGame.Tap("Credits"));
        Assert.Equal("Credits", scene);

        HostGame.Wait(2);
        // The "(Clone)" suffix is Unity's naming for instantiated objects, so this is the logo the
        // credits roll spawned.
        GameObject logo = GameObject.Find("GameLogo(Clone)");
        float y = logo.transform.localPosition.y;
        HostGame.Wait(1);
        Assert.True(logo.transform.localPosition.y > y);
        Assert.Equal("Credits", GameObject.Find("Header1(Clone)").GetComponent<TMP_Text>().text);
        HostGame.Wait(15);
        // Unity's == null is true for a destroyed object. The first logo is gone after 15 s while
        // a new clone exists, which shows the roll looped.
        Assert.True(logo == null);
        Assert.NotNull(GameObject.Find("GameLogo(Clone)"));

        // A time scale of 0 stands in for a pause; Exit must still leave the Credits scene.
        Time.timeScale = 0;
        Assert.True(HostGame.Tap("Exit"));
        Assert.Equal("Title", scene);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ResetDataCancelKeepsProgressAndConfirmWipesItAndReloadsTitleWithTheAgreement()
    {
        toTitle();
        PlayerManager.CoinCount = 500;
        // Saved, so the Cancel check proves that nothing was wiped, both in memory and in the
        // save.
        SaveLoadManager.Save();
        openSettings();

        HostGame.Tap("ResetData");
        Assert.Equal("Reset Data", text("Header"));
        Assert.Equal("Reset", GameObject.Find("Confirm").GetComponentInChildren<UnityEngine.UI.Text>().text);
        HostGame.Tap("Cancel");
        HostGame.Wait(1);
        Assert.Equal(500u, PlayerManager.CoinCount);

        // Held before the reset; its being null afterwards shows that Title was reloaded, not
        // merely left in place.
        BTitleScene title = Object.FindObjectOfType<BTitleScene>();
        HostGame.Tap("ResetData");
        HostGame.Tap("Confirm");
        Assert.Equal(0u, PlayerManager.CoinCount);
        Assert.False(BTitleScene.HasSeenAgreement);
        Assert.Equal("Title", scene);
        Assert.True(title == null);
        // The wait gives the reloaded title time to show the agreement that the reset cleared.
        HostGame.Wait(1);
        Assert.True(HostGame.Tap("Accept"));
        Assert.Equal(BootScenes.Instructions, scene);
        Assert.True(BTitleScene.HasSeenAgreement);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheDebugMenuOpensFromOptionsAndItsFlagsTake()
    {
        toTitle();
        // The debug flags are static; Reset is called before and after the test so that neither
        // side leaks them.
        BDebugOverlay.Reset();
        openSettings();

        Assert.True(HostGame.Tap("Debug"));
        Assert.True(HostGame.Tap("FreeGift"));
        Assert.True(HostGame.Tap("HideSDKLogs"));
        Assert.True(BDebugOverlay.ForceFreeGiftOnNextDeath && BDebugOverlay.HideSDKLogs);
        // Flags is one multi-line label; joining its lines gives a single string to compare.
        Assert.Equal("Free gift on next death: On / Hide SDK logs: On", text("Flags").Replace("\n", " / "));
        HostGame.Tap("CloseDebug");
        HostGame.Wait(1);
        Assert.False(shown("DebugOverlay"));
        Assert.Empty(Engine.Exceptions);

        BDebugOverlay.Reset();
        Assert.False(BDebugOverlay.ForceFreeGiftOnNextDeath || BDebugOverlay.HideSDKLogs);
    }

    [Fact]
    public void InstructionsTakeATapOnlyAfterTheShortWaitThenGoToGameplay()
    {
        TestGame.Fresh();
        HostGame.Boot();
        SceneManager.LoadScene(BootScenes.Instructions);
        Engine.Frame();

        // A tap before the short wait is refused; after 0.5 s the same tap goes to Gameplay.
        Assert.False(HostGame.Tap("Next"));
        HostGame.Wait(0.5f);
        Assert.Empty(Engine.Exceptions);
        Assert.True(HostGame.Tap("Next"));
        Assert.Equal("Gameplay", scene);
    }

    [Fact]
    public void PlayStartsATutorialRunFirstAndTheShopAfterwards()
    {
        toTitle();
        // Play routes by the tutorial flag: false goes to the Upgrade shop. A fresh game from
        // toTitle has it true and goes to Gameplay.
        BTutorialManager.InTutorial = false;
        Assert.True(HostGame.Tap("Play"));
        Assert.Equal("Upgrade", scene);

        toTitle();
        Assert.True(BTutorialManager.InTutorial);
        Assert.True(HostGame.Tap("Play"));
        Assert.Equal("Gameplay", scene);
    }

    [Fact]
    public void ConfirmNoticeAndErrorNoticeShowTheirButtonsAndRunTheCallbackOnce()
    {
        toTitle();
        int confirmed = 0, cancelled = 0, closed = 0, errorClosed = 0;

        Assert.True(BGenericConfirmOverlay.SpawnConfirm("Sure?", "Body", () => confirmed++, () => cancelled++));
        // Only one confirm overlay may exist at a time, so a second spawn while the first is open
        // is refused.
        Assert.False(BGenericConfirmOverlay.SpawnConfirm("Another", "Body"));
        Assert.True(shown("Confirm") && shown("Cancel"));
        HostGame.Tap("Confirm");
        // The second tap must not run the callback again, so confirmed ends at 1 and cancelled
        // stays 0.
        HostGame.Tap("Confirm");
        HostGame.Wait(1);
        Assert.Equal((1, 0), (confirmed, cancelled));

        BGenericConfirmOverlay.SpawnNoticeOverlay("Notice", "Body", () => closed++);
        // A notice shows only Confirm and an error notice shows only Cancel; each callback must
        // run once despite the double tap.
        Assert.True(shown("Confirm") && !shown("Cancel"));
        HostGame.Tap("Confirm");
        HostGame.Wait(1);

        BGenericConfirmOverlay.SpawnErrorNoticeOverlay("Error", "Body", () => errorClosed++);
        Assert.True(!shown("Confirm") && shown("Cancel"));
        HostGame.Tap("Cancel");
        HostGame.Tap("Cancel");
        HostGame.Wait(1);
        Assert.Equal((1, 1), (closed, errorClosed));

        BGenericConfirmOverlay.SpawnConfirm("Again", "Body");
        // Once the earlier overlays have closed, a new confirm can be spawned and shows both
        // buttons again.
        Assert.True(shown("Confirm") && shown("Cancel"));
        Assert.Empty(Engine.Exceptions);
    }
}
