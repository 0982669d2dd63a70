using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
public class StageScratch
{
    private readonly ITestOutputHelper o;
    public StageScratch(ITestOutputHelper _o) { o = _o; }
    [Fact]
    public void Explore()
    {
        TestGame.Fresh();
        SaveLoadManager.Load();
        PlayerManager.Reset();
        EnvironmentManager.Reset();
        HostGame.Register();
        SceneManager.LoadScene("Gameplay");
        Engine.Frame();
        HostGame.Wait(0.5f);
        var map = Object.FindObjectOfType<tk2dTileMap>();
        o.WriteLine($"loaded {BLevelGenerator.LevelLoaded} map {map.width}x{map.height} at {map.transform.position} lines {BLevelGenerator.EnvLines.Count} walls {BLevelGenerator.BreakableWallLines?.Count} belts {BLevelGenerator.ConveyorBeltsLines?.Count}");
        for (int y = map.height - 1; y >= 0; y--)
        {
            var sb = new StringBuilder();
            for (int x = 0; x < map.width; x++) { int t = map.GetTile(x, y, 0); sb.Append(t < 0 ? " ." : (t % 100).ToString("00").Substring(0)); sb.Append(' '); }
            o.WriteLine(y.ToString("00") + " " + sb);
        }
        o.WriteLine("player " + PlayerManager.PlayerHandle.transform.position + " enemies " + Object.FindObjectsOfType<BBaseEnemyAgent>().Length + " coins " + Object.FindObjectsOfType<BCoin>().Length + " turrets " + Object.FindObjectsOfType<BTurretHazard>().Length + " doors " + Object.FindObjectsOfType<BSecretRoomTransporter>().Length);
        foreach (Perk p in new[]{Perk.FirstAid, Perk.Halo, Perk.Decoy, Perk.Frenzy}) PlayerManager.UnlockPerk(p);
        PlayerManager.PlayerHandle.transform.position = map.transform.position + Vector3.up * 3;
        HostGame.Wait(3f);
        o.WriteLine(HostGame.Show());
        HostGame.Tap("LevelEndChoice1"); HostGame.Tap("LevelEndClose"); HostGame.Wait(1f);
        o.WriteLine(HostGame.Show());
        o.WriteLine("env " + EnvironmentManager.Environment + "-" + EnvironmentManager.Level + " perks " + PlayerManager.IsPerkEquipped(Perk.FirstAid)+ " map " + Object.FindObjectOfType<tk2dTileMap>().height);
        o.WriteLine("player " + PlayerManager.PlayerHandle.transform.position + " health " + PlayerManager.PlayerHandle.Health + " cam " + Camera.main.transform.position);
        foreach (var x in Engine.Exceptions) o.WriteLine("EXC " + x);
    }
}
