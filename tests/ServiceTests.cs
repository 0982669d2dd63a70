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
    private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    private readonly string before = System.Environment.GetEnvironmentVariable("http_proxy");
    private readonly Dictionary<string, string> files = new Dictionary<string, string>();
    public readonly List<string> Asked = new List<string>();

    public Loopback(params string[] _urlsAndBodies)
    {
        for (int i = 0; i < _urlsAndBodies.Length; i += 2)
        {
            files[_urlsAndBodies[i]] = _urlsAndBodies[i + 1];
        }

        listener.Start();
        System.Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        Task.Run(serve);
    }

    private async Task serve()
    {
        try
        {
            while (true)
            {
                using TcpClient client = await listener.AcceptTcpClientAsync();
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream);
                string url = reader.ReadLine().Split(' ')[1].Split('?')[0];
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }

                lock (Asked)
                {
                    Asked.Add(url);
                }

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

public class ServiceTests
{
    private const string dcmUrl = "http://content.example/games/party-dash/dcm.json";
    private const string sponsorUrl = BSponsorshipManager.BaseURL;

    private static string cachePath => Path.Combine(Application.persistentDataPath, "dcm.json.txt");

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

    private static string progress() => Convert.ToBase64String(Utilities.ObjectToByteArray(PlayerManager.Instance, new BinaryFormatter()));

    private static void title()
    {
        TestGame.Fresh();
        HostGame.Boot();
        BTitleScene.HasSeenAgreement = true;
        SceneManager.LoadScene("Title");
        HostGame.Wait(1f);
    }

    private static void boot()
    {
        HostGame.Boot();
        HostGame.Wait(0.5f);
    }

    [Fact]
    public void ContentConfigOfflineIsTheBundledFileThenTheCachedCopy()
    {
        TestGame.Fresh();
        boot();
        Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "dcm.json.txt")), File.ReadAllText(cachePath));
        Assert.False(BDynamicContentManager.CMSInfo.IsIPFeatured(IntellectualProperty.Gumball));

        File.WriteAllText(cachePath, "{\"featuredIP\":\"Gumball\"}");
        TestGame.Restart();
        boot();
        Assert.True(BDynamicContentManager.CMSInfo.IsIPFeatured(IntellectualProperty.Gumball));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ContentConfigOnlineTakesTheServersFileAndCachesIt()
    {
        TestGame.Fresh();
        string server = "{\"featuredIP\":\"Ben10\",\"lockedHats\":[{\"key\":\"SharkHat\",\"unlockDate\":\"2999-01-01\"}]}";
        using (new Loopback(dcmUrl, server))
        {
            boot();
        }

        Assert.Equal(IntellectualProperty.Ben10, BDynamicContentManager.CMSInfo.GetFeaturedIP());
        Assert.True(BDynamicContentManager.CMSInfo.IsHatLocked(Hat.SharkHat));
        Assert.Equal(server, File.ReadAllText(cachePath));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AServerFileThatDoesNotParseFallsBackToTheCache()
    {
        TestGame.Fresh();
        File.WriteAllText(cachePath, "{\"featuredIP\":\"Gumball\"}");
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
        foreach (string expiry in new[] { "2999-01-01", "2000-01-01" })
        {
            TestGame.Fresh();
            using (Loopback server = new Loopback(sponsorUrl + "config.json", "{\"sampleImage\":{\"expirationDate\":\"" + expiry + "\",\"path\":\"sample.png\",\"dimensions\":{\"width\":64,\"height\":32}}}", sponsorUrl + "sample.png", "png"))
            {
                HostGame.Boot();
                HostGame.Wait(0.5f);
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
        GiftSpawner.Instance.FreeGiftWaitTier = 6;
        GiftSpawner.Instance.TimeSinceLastFreeGift = DateTime.UtcNow.AddHours(-1);
        GameNotifications.CreateNotifications();
        double[] hours = NotificationService.ScheduledNotifications.Select(n => (n.FireDate - DateTime.Now).TotalHours).ToArray();
        Assert.Equal(new[] { 5.0, 29.0, 77.0 }, hours.Select(h => Math.Round(h, 1)));

        GameNotifications.AllowNotifications = false;
        GameNotifications.CreateNotifications();
        Assert.Empty(NotificationService.ScheduledNotifications);
        GameNotifications.AllowNotifications = true;
        GiftSpawner.Instance.TimeSinceLastFreeGift = DateTime.UtcNow.AddHours(-6);
        GameNotifications.CreateNotifications();
        Assert.Empty(NotificationService.ScheduledNotifications);
    }

    [Fact]
    public void RestoreOnAnIPhoneFindsNothing()
    {
        System.Environment.SetEnvironmentVariable("GAME_PLATFORM", "IPhonePlayer");
        try
        {
            title();
            string before = progress();
            Assert.True(HostGame.Tap("Options"));
            HostGame.Wait(1f);
            Assert.True(HostGame.Tap("Settings"));
            HostGame.Wait(1f);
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
        string before = progress();
        bool granted = false;
        StoreListener.OnProcessPurchaseSuccess += p => granted = true;
        Assert.Equal(PurchaseProcessingResult.Complete, UnityPurchasing.TestHandPurchase(ShopItemInventory.HatPackID, "{\"Store\":\"GooglePlay\"}"));
        HostGame.Wait(1f);
        Assert.False(granted);
        Assert.Equal(before, progress());
        Assert.Empty(Engine.Exceptions);
    }
}
