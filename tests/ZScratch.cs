using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
public class ZScratch
{
    private readonly ITestOutputHelper o;
    public ZScratch(ITestOutputHelper _o) { o = _o; }
    [Fact]
    public void Explore()
    {
        TestGame.Fresh(); SaveLoadManager.Load(); PlayerManager.Reset();
        HostGame.Register(); SceneManager.LoadScene("Gameplay"); Engine.Frame();
        var p = PlayerManager.PlayerHandle;
        for (int i = 0; i < 10; i++) { HostGame.Wait(0.3f); o.WriteLine($"t={Time.time:F1} p={p.transform.position} gnd={p.GetComponent<BGroundedState>().IsGround} cam={Camera.main.transform.position} loaded={BLevelGenerator.LevelLoaded}"); }
        var map = Object.FindObjectOfType<tk2dTileMap>();
        o.WriteLine($"map {map.transform.position} {map.width}x{map.height}");
        for (int y = map.height - 1; y >= System.Math.Max(0, map.height - 25); y--) { var sb = new System.Text.StringBuilder(); for (int x = 0; x < map.width; x++) { int t = map.GetTile(x, y, 0); sb.Append(t < 0 ? '.' : (char)('0' + t % 40)); } o.WriteLine(sb.ToString()); }
        o.WriteLine(HostGame.Show());
        foreach (var x in Engine.Exceptions) o.WriteLine("EXC " + x);
    }
}
