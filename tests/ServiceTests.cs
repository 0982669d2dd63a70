/*
 * Exercises the game's online and platform services end to end: ads, the downloaded content config
 * and its cache, the sponsor image, gift reminders, store restore and receipts, app-pause handling
 * and analytics. Loopback serves canned HTTP bodies by pointing the process-wide http_proxy
 * variable at a local TcpListener, and it records every path requested. Helpers build a scene,
 * capture console output, snapshot progress as Base64 of the serialized player, and check how the
 * scene is hidden and restored around an ad. Dispose resets the static content config, so server
 * data from one test is not seen by the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Analytics;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>
/// A loopback HTTP proxy for one test: answers the URLs it holds (query dropped), 404 otherwise.
/// </summary>
sealed class Loopback : IDisposable
{
    /// <summary>
    /// Port 0 lets the OS pick a free port, and the constructor reads the chosen port back from
    /// LocalEndpoint.
    /// </summary>
    private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    /// <summary>
    /// The proxy value from before the test, or null if it was unset, restored in Dispose.
    /// </summary>
    private readonly string before = System.Environment.GetEnvironmentVariable("http_proxy");
    /// <summary>
    /// Maps a path to its body. Keys carry no query string because serve strips it before the
    /// lookup.
    /// </summary>
    private readonly Dictionary<string, string> files = new Dictionary<string, string>();
    /// <summary>
    /// Every requested path in arrival order, added on the serve task under a lock on this list.
    /// </summary>
    public readonly List<string> Asked = new List<string>();

    /// <summary>
    /// Arguments are read as path and body pairs, so their count must be even. With no arguments
    /// every request gets a 404, and the paths are still recorded in Asked.
    /// </summary>
    public Loopback(params string[] _urlsAndBodies)
    {
        for (int i = 0; i < _urlsAndBodies.Length; i += 2)
        {
            files[_urlsAndBodies[i]] = _urlsAndBodies[i + 1];
        }

        listener.Start();
        // The variable is set only after Start, so the port is already bound when clients first
        // use it.
        System.Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        // The serve loop runs on the thread pool and is never awaited. Stopping the listener is
        // what ends it.
        Task.Run(serve);
    }

    private async Task serve()
    {
        // Any exception, including the one a pending accept throws once the listener stops, ends
        // the loop without a trace.
        try
        {
            while (true)
            {
                using TcpClient client = await listener.AcceptTcpClientAsync();
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream);
                // The request line is "METHOD target VERSION". The key is the second token cut at
                // '?', so a target ending in "?v=2" is looked up without that suffix.
                string url = reader.ReadLine().Split(' ')[1].Split('?')[0];
                // Headers are read and dropped up to the blank line that ends them. A request body
                // is never read.
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }

                lock (Asked)
                {
                    Asked.Add(url);
                }

                // Unknown paths get a 404 with an empty body. The Content-Length and Connection:
                // close headers let the client finish reading.
                bool found = files.TryGetValue(url, out string body);
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                stream.Write(Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n"));
                stream.Write(bytes);
            }
        }
        catch (Exception)
        {
        }
    }

    public void Dispose()
    {
        listener.Stop();
        System.Environment.SetEnvironmentVariable("http_proxy", before);
    }
}

public class ServiceTests : IDisposable
{
    public void Dispose()
    {
        // CMSInfo is static and is reset through reflection after every test, so locked items or a
        // featured IP loaded by one test do not carry into the next.
        typeof(BDynamicContentManager).GetProperty("CMSInfo").SetValue(null, new BDynamicContentManager.ConfigFile());
    }

    /// <summary>
    /// The path Loopback must hold for the content config request to be answered.
    /// </summary>
    private const string dcmUrl = "http://content.example/games/party-dash/dcm.json";
    private const string sponsorUrl = BSponsorshipManager.BaseURL;

    /// <summary>
    /// Where the content config is kept between launches. The offline tests read it and seed it
    /// directly.
    /// </summary>
    private static string cachePath => Path.Combine(Application.persistentDataPath, "dcm.json.txt");

    /// <summary>
    /// Runs _act with Console.Out redirected and returns what it wrote. The finally restores the
    /// console even when _act's assertion fails, so later output does not vanish into the writer.
    /// </summary>
    private static string log(Func<bool> _act)
    {
        TextWriter console = Console.Out;
        StringWriter writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            Assert.True(_act());
        }
        finally
        {
            Console.SetOut(console);
        }

        return writer.ToString();
    }

    /// <summary>
    /// Two snapshots compare equal only if the serialized player is byte for byte the same, which
    /// lets a test show that an action changed no progress.
    /// </summary>
    private static string progress() => Convert.ToBase64String(Utilities.ObjectToByteArray(PlayerManager.Instance, new BinaryFormatter()));

    /// <summary>
    /// Boots without resetting state, so the caller decides whether this is a first launch (after
    /// Fresh) or a relaunch (after Restart). It then allows half a second of game time for startup
    /// work.
    /// </summary>
    private static void boot()
    {
        HostGame.Boot();
        HostGame.Wait(0.5f);
    }

    private static void title()
    {
        TestGame.Fresh();
        HostGame.Boot();
        // The agreement is marked seen before Title loads, so the scene does not start on the
        // first-run agreement.
        BTitleScene.HasSeenAgreement = true;
        SceneManager.LoadScene("Title");
        HostGame.Wait(1f);
    }

    private static void gameplay()
    {
        TestGame.Fresh();
        HostGame.Boot();
        // The run starts outside the tutorial with these five perks already unlocked.
        BTutorialManager.InTutorial = false;
        foreach (Perk perk in new[] { Perk.FirstAid, Perk.Halo, Perk.Decoy, Perk.Tipper, Perk.Feint })
        {
            PlayerManager.UnlockPerk(perk);
        }

        SceneManager.LoadScene("Gameplay");
        HostGame.Wait(1f);
    }

    /// <summary>
    /// True only when an AdBlackCanvas object exists and its Canvas is enabled. A missing overlay
    /// counts as not black.
    /// </summary>
    private static bool black() => GameObject.Find("AdBlackCanvas") is GameObject overlay && overlay.GetComponent<Canvas>().enabled;

    /// <summary>
    /// Starts an ad of _type with _start: nothing is drawn or heard while it plays; after it everything
    /// is back but what was hidden before, the black overlay hidden and the ad's analytics event
    /// recorded.
    /// </summary>
    private static void watchAd(AdManager.CFAdType _type, Func<bool> _start)
    {
        // Events are cleared first, so the closing Single finds exactly one Freewheel_Ad_Type
        // event, the one from this ad.
        Analytics.CustomEvents.Clear();
        BAudioManager.Instance.CreateAndPlayAudio(Build.Clip("loop"), true);
        // The looping clip ensures at least one live AudioSource. The sources are captured before
        // the ad, so the same ones are checked for mute during it and unmute after it.
        AudioSource[] sounds = UnityEngine.Object.FindObjectsOfType<AudioSource>();
        // A renderer that was already off must still be off after the ad, so restoring the scene
        // cannot simply enable everything.
        Renderer hidden = Build.Add<MeshRenderer>("Hidden");
        hidden.enabled = false;
        Assert.True(_start());
        HostGame.Wait(0.5f);
        Assert.True(FreewheelManager.AdIsPlaying);
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Canvas>(), c => c.enabled);
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Renderer>(), r => r.enabled);
        // Sources destroyed during the ad compare equal to null under Unity's overloaded ==, so
        // they are filtered out instead of failing the check.
        Assert.All(sounds.Where(a => a != null), a => Assert.True(a.mute));
        // The ad is expected to be over within this further second.
        HostGame.Wait(1f);
        Assert.False(FreewheelManager.AdIsPlaying);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Canvas>(), c => c.enabled);
        Assert.False(hidden.enabled);
        Assert.DoesNotContain(sounds.Where(a => a != null), a => a.mute);
        Assert.False(black());
        Assert.Equal(_type.ToString(), Analytics.CustomEvents.Single(e => e.Key == "Freewheel_Ad_Type").Value["type"]);
        Assert.Empty(Engine.Exceptions);
    }

    private static void upgrade()
    {
        // With the shop tutorial marked seen, the Upgrade scene opens without its first-visit
        // intro.
        BShopHandler.SeenShopTutorial = true;
        SceneManager.LoadScene("Upgrade");
        HostGame.Wait(1.5f);
    }

    /// <summary>
    /// When several texts share the name, the last one found is read. If none has it, Last throws.
    /// </summary>
    private static string text(string _name) => UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().Last(t => t.gameObject.name == _name).text;

    /// <summary>
    /// FindObjectsOfType returns only active objects, so an inactive object with this name counts
    /// as not shown.
    /// </summary>
    private static bool shown(string _name) => UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.gameObject.name == _name);

    /// <summary>
    /// A secret room's station where the player stands: touching it plays its ad.
    /// </summary>
    private static bool station(BStation.StationType _type)
    {
        // The station sits on the player with a trigger collider on the OnlyHitPlayer layer, so
        // the touch happens without moving the player. It returns true so it can serve as
        // watchAd's start.
        BStation station = Build.Add<BStation>("Station");
        station.SetType(_type);
        station.gameObject.layer = LayerMask.NameToLayer("OnlyHitPlayer");
        station.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        station.transform.position = PlayerManager.PlayerHandle.transform.position;
        return true;
    }

    [Fact]
    public void EveryAdTypeGivesItsRewardAndCallsBackAfterTheAdWithTheSceneHiddenAndSilentMeanwhile()
    {
        // Every ad type gets a fresh Gameplay scene. rewarded defaults to the reroll flag, and
        // each case sets up the state that its reward must change.
        foreach (AdManager.CFAdType type in Enum.GetValues(typeof(AdManager.CFAdType)))
        {
            gameplay();
            BPlayerAgent player = PlayerManager.PlayerHandle;
            Func<bool> rewarded = () => BGameCenterManager.HasRerolledOnce;
            switch (type)
            {
                case AdManager.CFAdType.Revive:
                    // The revive counter is set by name before the kill.
                    Build.Set(AdManager.Instance, "roundsSinceLastReviveOpportunity", 1);
                    player.DoInstantKill(Vector2.up);
                    rewarded = () => !player.IsDead;
                    break;
                case AdManager.CFAdType.HealStation:
                    player.TakeDamage(1, Vector2.zero);
                    rewarded = () => player.Health == player.MaxHealth;
                    break;
                case AdManager.CFAdType.PerkStation:
                    rewarded = () => shown("StationChoice1");
                    break;
                case AdManager.CFAdType.Reroll:
                    BLevelEndOverlay.LaunchLevelEndOverlay();
                    break;
                case AdManager.CFAdType.RerollPerkStation:
                    BPerkStationOverlay.LaunchPerkOverlay();
                    break;
                default:
                    // Any type not listed above is expected to reward by opening a chest.
                    rewarded = () => shown("OpenChest");
                    break;
            }

            HostGame.Wait(1f);
            // The reward must be absent before the ad, so the final assert shows that the ad
            // itself gave it.
            Assert.False(rewarded());
            bool calledBack = false;
            watchAd(type, () =>
            {
                // The callback is attached to what PlayAdForType returns, and calledBack is
                // checked only after watchAd has waited out the ad.
                AdManager.PlayAdForType(type).Add(() => calledBack = true);
                return true;
            });
            Assert.True(calledBack);
            Assert.True(rewarded(), type.ToString());
        }
    }

    [Fact]
    public void APerkStationOffersPerksAfterItsAdAndItsRerollAdRollsThemAgain()
    {
        gameplay();
        // Touching the station plays the PerkStation ad. Rerolling from its offer and confirming
        // plays the RerollPerkStation ad, after which a choice can still be taken.
        watchAd(AdManager.CFAdType.PerkStation, () => station(BStation.StationType.Perk));
        Assert.True(HostGame.Tap("StationReroll"));
        watchAd(AdManager.CFAdType.RerollPerkStation, () => HostGame.Tap("Confirm"));
        Assert.True(BGameCenterManager.HasRerolledOnce);
        Assert.True(HostGame.Tap("StationChoice1"));
    }

    [Fact]
    public void ContentConfigOfflineIsTheBundledFileThenTheCachedCopy()
    {
        TestGame.Fresh();
        boot();
        // On a first launch the cache becomes a copy of the bundled file, which does not feature
        // Gumball. After the cache is overwritten and the game relaunched, the cached copy is used
        // instead.
        Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "dcm.json.txt")), File.ReadAllText(cachePath));
        Assert.False(BDynamicContentManager.CMSInfo.IsIPFeatured(IntellectualProperty.Gumball));

        File.WriteAllText(cachePath, "{\"featuredIP\":\"Gumball\"}");
        TestGame.Restart();
        boot();
        Assert.True(BDynamicContentManager.CMSInfo.IsIPFeatured(IntellectualProperty.Gumball));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ContentConfigOnlineComesFromTheServerIntoTheShopAndTheCache()
    {
        TestGame.Fresh();
        // The server body locks one hat and Panda until a far-future date and features
        // WeBareBears. The shop therefore opens hats on a later hat, prices the next character at
        // 500 and shows Panda's name as ????.
        string server = "{\"lockedHats\":[{\"key\":\"BlossomBow\",\"unlockDate\":\"2999-01-01\"}],\"classified\":[{\"key\":\"Panda\",\"unlockDate\":\"2999-01-01\"}],\"featuredIP\":\"WeBareBears\"}";
        // The server is up only during boot, so the later shop checks rely on what boot kept and
        // on the cache it wrote.
        using (new Loopback(dcmUrl, server))
        {
            boot();
        }

        Assert.Equal(server, File.ReadAllText(cachePath));
        upgrade();
        HostGame.Tap("Hats");
        Assert.Equal("Uncle Grandpa's Beanie", text("ItemName"));
        HostGame.Tap("NextCharacter");
        HostGame.Wait(1.5f);
        Assert.Equal("500", text("CharacterPrice"));
        HostGame.Tap("NextCharacter");
        HostGame.Wait(1.5f);
        Assert.Equal("????", text("CharacterName"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AServerFileThatDoesNotParseFallsBackToTheCache()
    {
        TestGame.Fresh();
        File.WriteAllText(cachePath, "{\"featuredIP\":\"Gumball\"}");
        // A body that is not JSON must leave the cached config in effect and raise no exception.
        using (new Loopback(dcmUrl, "<html>"))
        {
            boot();
        }

        Assert.Equal(IntellectualProperty.Gumball, BDynamicContentManager.CMSInfo.GetFeaturedIP());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheSponsorImageIsFetchedOnlyWhileInDate()
    {
        // The first expiry is far in the future and the second is long past. Only the first should
        // fetch the image and mark the sponsorship active.
        foreach (string expiry in new[] { "2999-01-01", "2000-01-01" })
        {
            TestGame.Fresh();
            using (Loopback server = new Loopback(sponsorUrl + "config.json", "{\"sampleImage\":{\"expirationDate\":\"" + expiry + "\",\"path\":\"sample.png\",\"dimensions\":{\"width\":64,\"height\":32}}}", sponsorUrl + "sample.png", "png"))
            {
                boot();
                bool inDate = expiry.StartsWith("2999");
                Assert.Equal(inDate, server.Asked.Contains(sponsorUrl + "sample.png"));
                Assert.Equal(inDate, BSponsorshipManager.CheckIfActive(BSponsorshipManager.sampleKey));
            }
        }

        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RemindersGoOutAtTheFreeGiftTimesUnlessTheGiftIsReadyOrTheyAreOff()
    {
        TestGame.Fresh();
        SaveLoadManager.Load();
        // Tier 6 with the last gift an hour ago gives reminders 5, 29 and 77 hours out, which are
        // 24 and then 48 hours apart. Rounding to one decimal absorbs the time that passes between
        // setting the gift time and reading the dates.
        GiftSpawner.Instance.FreeGiftWaitTier = 6;
        GiftSpawner.Instance.TimeSinceLastFreeGift = DateTime.UtcNow.AddHours(-1);
        GameNotifications.CreateNotifications();
        double[] hours = NotificationService.ScheduledNotifications.Select(n => (n.FireDate - DateTime.Now).TotalHours).ToArray();
        Assert.Equal(new[] { 5.0, 29.0, 77.0 }, hours.Select(h => Math.Round(h, 1)));

        // With the gift time six hours back no reminder is scheduled, and with notifications off
        // none is scheduled either. AllowNotifications is set back afterwards so later code sees
        // it on.
        GiftSpawner.Instance.TimeSinceLastFreeGift = DateTime.UtcNow.AddHours(-6);
        GameNotifications.CreateNotifications();
        Assert.Empty(NotificationService.ScheduledNotifications);
        GiftSpawner.Instance.TimeSinceLastFreeGift = DateTime.UtcNow;
        GameNotifications.AllowNotifications = false;
        GameNotifications.CreateNotifications();
        GameNotifications.AllowNotifications = true;
        Assert.Empty(NotificationService.ScheduledNotifications);
    }

    [Fact]
    public void RestoreOnAnIPhoneFindsNothing()
    {
        // GAME_PLATFORM is process-wide, so the finally clears it even when an assert fails.
        System.Environment.SetEnvironmentVariable("GAME_PLATFORM", "IPhonePlayer");
        try
        {
            title();
            string before = progress();
            Assert.True(HostGame.Tap("Options"));
            HostGame.Wait(1f);
            Assert.True(HostGame.Tap("Settings"));
            HostGame.Wait(1f);
            // The restore is judged by its console line, by the confirm overlay staying closed and
            // by progress being unchanged.
            Assert.Contains("IAP: restore found no purchases", log(() => HostGame.Tap("Restore")));
            HostGame.Wait(1f);
            Assert.False(BGenericConfirmOverlay.Instance.gameObject.activeSelf);
            Assert.Equal(before, progress());
            Assert.Empty(Engine.Exceptions);
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("GAME_PLATFORM", null);
        }
    }

    [Fact]
    public void TheReceiptCheckRefusesAPurchaseHandedInByATest()
    {
        title();
        upgrade();
        HostGame.Tap("Outfits");
        HostGame.Tap("Purchase");
        string before = progress();
        Analytics.CustomEvents.Clear();
        // The handed-in purchase carries a receipt that names only a store. It is completed for
        // the store, yet it must change no progress, record no event and leave the money button
        // shown.
        Assert.Equal(PurchaseProcessingResult.Complete, UnityPurchasing.TestHandPurchase(ShopItemInventory.AllOutfitsID, "{\"Store\":\"GooglePlay\"}"));
        HostGame.Wait(1f);
        Assert.Equal(before, progress());
        Assert.Empty(Analytics.CustomEvents);
        Assert.True(shown("BuyWithMoney"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SendingTheAppAwayFromAnyScreenRemindsOfTheGiftAndPausesTheRunButNotAnAdComingBackClearsThem()
    {
        gameplay();
        // Pausing and resuming the app while an ad plays must not open the pause overlay.
        AdManager.PlayAdForType(AdManager.CFAdType.HealStation);
        HostGame.Wait(0.5f);
        Engine.SetApplicationPause(true);
        Engine.SetApplicationPause(false);
        HostGame.Wait(1.5f);
        Assert.False(BPauseOverlay.IsPaused);

        // Tier 3 with the gift just taken gives three reminders when the app pauses, and the run
        // stops at timeScale 0. Resuming removes the reminders but leaves the pause overlay up.
        GiftSpawner.Instance.FreeGiftWaitTier = 3;
        GiftSpawner.Instance.TimeSinceLastFreeGift = DateTime.UtcNow;
        Engine.SetApplicationPause(true);
        Engine.Frame();
        Assert.Equal(3, NotificationService.ScheduledNotifications.Count);
        Assert.True(BPauseOverlay.IsPaused);
        Assert.Equal(0f, Time.timeScale);

        Engine.SetApplicationPause(false);
        Engine.Frame();
        Assert.Empty(NotificationService.ScheduledNotifications);
        Assert.True(BPauseOverlay.IsPaused);

        // timeScale is put back by hand before visiting Title and Upgrade, and each of those must
        // schedule and then clear the same three reminders.
        Time.timeScale = 1f;
        foreach (Action screen in new Action[] { () => SceneManager.LoadScene("Title"), upgrade })
        {
            screen();
            HostGame.Wait(1f);
            Engine.SetApplicationPause(true);
            Engine.Frame();
            Assert.Equal(3, NotificationService.ScheduledNotifications.Count);
            Engine.SetApplicationPause(false);
            Engine.Frame();
            Assert.Empty(NotificationService.ScheduledNotifications);
        }

        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WatchCNAndACoinPurchaseAreRecorded()
    {
        gameplay();
        Analytics.CustomEvents.Clear();
        // The empty Loopback answers 404 to every request made while the death screen comes up.
        using (new Loopback())
        {
            PlayerManager.PlayerHandle.DoInstantKill(Vector2.up);
            HostGame.Wait(3f);
            Assert.True(HostGame.Tap("WatchCN"));
        }

        // WatchCN opens a store page and records AppInstalled as no. A later coin purchase records
        // type gold, and these two must be the only events.
        Assert.Equal("https://play.google.com/store/apps/details?id=com.turner.cnvideoapp", Engine.OpenedUrls.Last());
        PlayerManager.CoinCount = 200;
        upgrade();
        HostGame.Tap("Hats");
        HostGame.Tap("Purchase");
        HostGame.Tap("Confirm");
        Assert.Equal(new[] { "WatchCN", "PurchaseItem" }, Analytics.CustomEvents.Select(e => e.Key));
        Assert.Equal("no", Analytics.CustomEvents[0].Value["AppInstalled"]);
        Assert.Equal("gold", Analytics.CustomEvents[1].Value["type"]);
        Assert.Empty(Engine.Exceptions);
    }
}
