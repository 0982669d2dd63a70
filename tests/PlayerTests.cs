using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The player's jobs in the Gameplay scene: run, turn, dash, score and combo, hearts, death with the
/// revive offer or the results, pause, and the rewards at the results.
/// </summary>
public class PlayerTests
{
    private static BPlayerAgent player
    {
        get { return PlayerManager.PlayerHandle; }
    }

    /// <summary>
    /// A new save and a run of the Gameplay scene, the player standing on a floor between two walls.
    /// </summary>
    private static void play(bool _tutorial = true)
    {
        TestGame.Fresh();
        SaveLoadManager.Load();
        PlayerManager.Reset();
        EnvironmentManager.Reset();
        BTutorialManager.InTutorial = _tutorial;
        HostGame.Register();
        SceneManager.LoadScene("Gameplay");
        Engine.Frame();
        typeof(BLevelGenerator).GetProperty("LevelLoaded").SetValue(null, true);
        block(-20, -1, 20, 0);
        block(-7, 0, -6, 6);
        block(6, 0, 7, 6);
        HostGame.Wait(0.5f);
    }

    private static void block(float _x0, float _y0, float _x1, float _y1)
    {
        BoxCollider2D box = Build.Add<BoxCollider2D>("Block");
        box.transform.position = new Vector3((_x0 + _x1) / 2, (_y0 + _y1) / 2);
        box.size = new Vector2(_x1 - _x0, _y1 - _y0);
        Vector3[] c = { new Vector3(_x0, _y0), new Vector3(_x0, _y1), new Vector3(_x1, _y1), new Vector3(_x1, _y0) };
        for (int i = 0; i < 4; i++)
        {
            BLevelGenerator.EnvLines.Add(new LineSegment(c[i], c[(i + 1) % 4]));
        }
    }

    private static BBaseEnemyAgent enemy(float _x, int _health)
    {
        GameObject go = Build.Go("Enemy");
        go.layer = LayerMask.NameToLayer("Enemy");
        go.transform.position = new Vector3(_x, 0);
        go.AddComponent<Rigidbody2D>();
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.8f, 0.8f);
        box.offset = new Vector2(0, 0.4f);
        BBaseEnemyAgent agent = go.AddComponent<BBaseEnemyAgent>();
        Build.Set(agent, "health", _health);
        return agent;
    }

    private static float x
    {
        get { return player.transform.position.x; }
    }

    private static void die()
    {
        player.DoInstantKill(Vector2.up);
        HostGame.Wait(0.5f);
    }

    private static string text(string _name)
    {
        return Object.FindObjectsOfType<TMPro.TMP_Text>().Single(t => t.gameObject.name == _name).text;
    }

    [Fact]
    public void RunsTurnsAndDashesStoppingAtAWallAndRebounding()
    {
        play();
        HostGame.Down("Right");
        HostGame.Wait(0.5f);
        HostGame.Up("Right");
        HostGame.Wait(0.2f);
        float stopped = x;
        Assert.InRange(stopped, 3f, 4.5f);
        Assert.Equal(1, player.GetComponent<BDirectionFace>().FacingDirection);

        HostGame.Down("Left");
        HostGame.Wait(0.1f);
        HostGame.Up("Left");
        Assert.Equal(-1, player.GetComponent<BDirectionFace>().FacingDirection);
        float before = x;
        HostGame.Down("Dash");
        HostGame.Wait(0.5f);
        Assert.InRange(before - x, 4f, 4.6f);

        HostGame.Down("Dash");
        float nearest = x;
        bool rebounded = false;
        for (int i = 0; i < 40; i++)
        {
            Engine.Frame();
            nearest = Mathf.Min(nearest, x);
            rebounded |= BCharacterMove.InRebound;
        }

        Assert.InRange(nearest, -5.6f, -5f);
        Assert.True(rebounded);
        Assert.False(BCharacterMove.InRebound);
        Assert.True(x > nearest + 0.5f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ADashHitsAnEnemyForScoreAndComboThenReboundsAndAKillScoresMore()
    {
        play();
        BBaseEnemyAgent foe = enemy(2.5f, 3);
        HostGame.Down("Dash");
        HostGame.Wait(0.1f);
        Assert.Equal(1, foe.Health);
        Assert.True(BCharacterMove.InRebound);
        Assert.Equal(20f, PlayerManager.CurrentScore);
        Assert.True(Object.FindObjectOfType<BComboMeter>().GetComponentInChildren<Slider>().value > 0f);
        HostGame.Wait(0.6f);
        Assert.True(x < 1.5f);

        HostGame.Down("Dash");
        HostGame.Wait(0.6f);
        Assert.True(foe == null);
        Assert.Equal(20f + 20f + 150f, PlayerManager.CurrentScore);
        Assert.Equal("190", text("Score"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DroppingAFloorScoresAndEndsTheTutorialAfterItsFloors()
    {
        play();
        foreach (BoxCollider2D old in Object.FindObjectsOfType<BoxCollider2D>().Where(b => b.name == "Block"))
        {
            Object.Destroy(old.gameObject);
        }

        BLevelGenerator.EnvLines.Clear();
        block(-20, -1, 2, 0);
        block(-20, -6, 20, -5);
        typeof(BTutorialManager).GetProperty("FloorsRemaining").SetValue(null, 1);
        HostGame.Down("Right");
        HostGame.Wait(1.5f);
        HostGame.Up("Right");
        HostGame.Wait(0.5f);

        Assert.InRange(player.transform.position.y, -5.1f, -4.9f);
        Assert.InRange(PlayerManager.CurrentScore, 40f, 50f);
        Assert.False(BTutorialManager.InTutorial);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheFullComboMeterDoublesScoreGuardsThePlayerAndPlaysItsMusicBesideTheLevelsThenDrains()
    {
        play();
        AudioClip levelMusic = Build.Clip("level_music", 60f);
        BAudioManager.Instance.PlayMusic(levelMusic, null, 0f);
        BComboMeter.InstaFillCombo();
        HostGame.Wait(0.2f);
        Assert.True(BComboMeter.InCombo);
        Assert.True(BAudioManager.Instance.GetSongSource(false, 0).isPlaying == false);
        Assert.Equal("combo_music", BAudioManager.Instance.GetSongSource(false, 1).clip.name);
        Assert.Equal(levelMusic, BAudioManager.Instance.GetSongSource(false, 0).clip);

        player.TakeDamage(1, Vector2.zero);
        Assert.Equal(3, player.Health);
        PlayerManager.IncreaseScoreForEnemyKill();
        Assert.Equal(300f, PlayerManager.CurrentScore);

        HostGame.Wait(12f);
        Assert.False(BComboMeter.InCombo);
        HostGame.Wait(1.5f);
        Assert.Equal(levelMusic, BAudioManager.Instance.GetSongSource(false, 0).clip);
        Assert.True(BAudioManager.Instance.GetSongSource(false, 0).isPlaying);
        Assert.True(BAudioManager.Instance.GetSongSource(false, 1) == null);
        player.TakeDamage(1, Vector2.zero);
        Assert.Equal(2, player.Health);
        Assert.Empty(Engine.Exceptions);
    }
}
