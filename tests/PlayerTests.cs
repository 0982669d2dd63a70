/*
 * Checks the player's behaviour in the Gameplay scene by driving a seeded run through a simulated
 * engine. play rebuilds the save and managers, marks every tutorial chunk done except one chosen
 * by reflection, seeds Random and loads the scene. enemy and coin then place the stage's own
 * tile-map prefabs on the top chunk's floor, and input is simulated with HostGame.Down, Up and Tap
 * while time moves with Wait and Frame. Many results are read from static state such as
 * BCharacterMove.InRebound and BComboMeter.InCombo, and private fields are set through reflection
 * or Build.Set to reach a case quickly. Dispose resets PlayerManager after each test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The player's jobs in the Gameplay scene: run, turn, dash, score and combo, hearts, death with the
/// revive offer or the results, pause, and the rewards at the results.
/// </summary>
public class PlayerTests : System.IDisposable
{
    /// <summary>
    /// Takes off the perks a run left equipped (they outlive the scene).
    /// </summary>
    public void Dispose()
    {
        // xUnit creates a new instance for each test and calls Dispose after it, so every test
        // ends with the perks cleared.
        PlayerManager.Reset();
    }

    private static BPlayerAgent player
    {
        get { return PlayerManager.PlayerHandle; }
    }

    private static float x
    {
        get { return player.transform.position.x; }
    }

    /// <summary>
    /// A new save and a run of the Gameplay scene, the player landed on the stage's top chunk (the
    /// start chunk: a floor from x -7 to 5 at y -4 between walls, its gap on the right; or the
    /// tutorial chunk named).
    /// </summary>
    private static void play(string _tutorial = null, bool _inTutorial = false)
    {
        TestGame.Fresh();
        // Fresh then Load and the manager resets make each run start from a new save with default
        // stats and environment.
        SaveLoadManager.Load();
        PlayerManager.Reset();
        EnvironmentManager.Reset();
        BTutorialManager.InTutorial = _inTutorial;
        // Every public bool field of TutorialChunkData is set to true except the one named "Done"
        // + _tutorial + "Tutorial". For "Spike" only DoneSpikeTutorial stays false, so that chunk
        // still appears. With null the sought name is "DoneTutorial", and every field with another
        // name is marked done.
        foreach (System.Reflection.FieldInfo done in typeof(TutorialChunkData).GetFields().Where(f => f.FieldType == typeof(bool)))
        {
            done.SetValue(TutorialChunkData.Instance, done.Name != "Done" + _tutorial + "Tutorial");
        }

        // A fixed seed keeps stage generation and random rolls the same on every run, so positions
        // and counts can be asserted exactly.
        Random.InitState(1);
        HostGame.Register();
        SceneManager.LoadScene("Gameplay");
        // The 1.2 s wait lets the player land on the top chunk before the test starts acting.
        HostGame.Wait(1.2f);
    }

    /// <summary>
    /// One of the stage's own enemies, put on the top chunk's floor at _x.
    /// </summary>
    private static BBaseEnemyAgent enemy(EnemyType _type, float _x)
    {
        // The enemy type goes through the current ID set to a tile ID, which indexes the tile
        // map's prefab array. A y of -3.5 puts the enemy just above the floor at -4.
        GameObject prefab = Object.FindObjectOfType<tk2dTileMap>().data.tilePrefabs[Generator.CurrentIDSet.EnemyIDMapping[_type]];
        return Object.Instantiate(prefab, new Vector3(_x, -3.5f, 0f), Quaternion.identity).GetComponent<BBaseEnemyAgent>();
    }

    private static GameObject coin(float _x)
    {
        GameObject prefab = Object.FindObjectOfType<tk2dTileMap>().data.tilePrefabs[Generator.CurrentIDSet.CoinID];
        return Object.Instantiate(prefab, new Vector3(_x, -3.5f, 0f), Quaternion.identity);
    }

    private static float combo
    {
        // The combo meter's fill, read from its child Slider; the tests compare values from before
        // and after a hit.
        get { return Object.FindObjectOfType<BComboMeter>().GetComponentInChildren<Slider>().value; }
    }

    private static void die()
    {
        // Deals exactly the player's current health as damage, which kills unless a perk steps in.
        player.TakeDamage(player.Health, Vector2.zero);
        HostGame.Wait(0.2f);
    }

    /// <summary>
    /// Dies and waits for the results to finish counting up.
    /// </summary>
    private static void results()
    {
        die();
        HostGame.Wait(10f);
    }

    private static string text(string _name)
    {
        // Last chooses one when several text objects share the name; if none matches, Last throws
        // and the test fails.
        return Object.FindObjectsOfType<TMPro.TMP_Text>().Last(t => t.gameObject.name == _name).text;
    }

    private static void tap(params string[] _buttons)
    {
        foreach (string button in _buttons)
        {
            // The button name is the failure message, so a tap that does not land names its
            // button; 1.5 s lets the following screen settle.
            Assert.True(HostGame.Tap(button), button);
            HostGame.Wait(1.5f);
        }
    }

    [Fact]
    public void RunsTurnsAndDashesStoppingAtAWallAndRebounding()
    {
        play();
        HostGame.Down("Right");
        HostGame.Wait(0.3f);
        HostGame.Up("Right");
        HostGame.Wait(0.1f);
        // Holding Right for 0.3 s from the landing spot carries the player to between x 1 and 3,
        // facing +1; a brief Left turns the facing to -1.
        Assert.InRange(x, 1f, 3f);
        Assert.Equal(1, player.GetComponent<BDirectionFace>().FacingDirection);

        HostGame.Down("Left");
        HostGame.Wait(0.1f);
        HostGame.Up("Left");
        Assert.Equal(-1, player.GetComponent<BDirectionFace>().FacingDirection);
        float before = x;
        HostGame.Down("Dash");
        HostGame.Wait(0.5f);
        // A dash left covers 4 to 4.6 units in half a second.
        Assert.InRange(before - x, 4f, 4.6f);

        // The second dash heads for the left wall at x -7. The closest point reached must lie
        // between -6.6 and -6, the rebound must have been seen in some frame and be over after 60
        // frames, and the player must end at least 0.5 units back from the wall.
        HostGame.Down("Dash");
        float nearest = x;
        bool rebounded = false;
        for (int i = 0; i < 60; i++)
        {
            Engine.Frame();
            nearest = Mathf.Min(nearest, x);
            rebounded |= BCharacterMove.InRebound;
        }

        Assert.InRange(nearest, -6.6f, -6f);
        Assert.True(rebounded);
        Assert.False(BCharacterMove.InRebound);
        Assert.True(x > nearest + 0.5f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ADashHurtsAnEnemyForScoreAndComboReboundsAndAKillScoresMore()
    {
        play();
        BBaseEnemyAgent foe = enemy(EnemyType.Bughead, 2.5f);
        HostGame.Down("Dash");
        HostGame.Wait(0.1f);
        // Without turning first, the dash hits the Bughead 2.5 units ahead: the hit leaves it 1
        // health, starts a rebound, scores 20 and fills the combo meter a little.
        Assert.Equal(1, foe.Health);
        Assert.True(BCharacterMove.InRebound);
        Assert.Equal(20f, PlayerManager.CurrentScore);
        Assert.True(Object.FindObjectOfType<BComboMeter>().GetComponentInChildren<Slider>().value > 0f);
        HostGame.Wait(0.6f);
        // The rebound carries the player back below x 1.
        Assert.True(x < 1f);

        HostGame.Down("Dash");
        HostGame.Wait(0.6f);
        Assert.True(foe == null);
        // The second dash kills it: 20 for the first hit, 20 for this hit and 150 for the kill,
        // 190 in all, which the Score label shows.
        Assert.Equal(20f + 20f + 150f, PlayerManager.CurrentScore);
        Assert.Equal("190", text("Score"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void GearAndPerksTakenMidRunDashWithTheirPooledEffects()
    {
        play();
        foreach (Perk perk in new[] { Perk.Collateral, Perk.LineOfFire, Perk.BombPunch, Perk.Pickpocket })
        {
            PlayerManager.EquipPerk(perk);
        }

        foreach (Gear gear in new[] { Gear.IceWand, Gear.PaintballGun })
        {
            PlayerManager.UnlockGear(gear);
            // Each gear is unlocked and then set through the acquired overlay. A Robit 2.5 units
            // ahead must die within the 1.5 s after one dash.
            BGearAcquiredOverlay.UpdateGear(gear);
            BBaseEnemyAgent foe = enemy(EnemyType.Robit, x + 2.5f);
            HostGame.Down("Dash");
            HostGame.Wait(1.5f);
            Assert.True(foe == null);
        }

        // The perks and gear together must have created the bomb and paintball effect pools during
        // these dashes.
        Assert.NotNull(BEffectsPool.Instance.bombExplodePool);
        Assert.NotNull(BEffectsPool.Instance.paintballPool);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DroppingThroughTheGapScoresAndTheTutorialEndsAfterItsFloors()
    {
        play(null, true);
        // The property is set through reflection, so a single drop through a gap ends the
        // tutorial.
        typeof(BTutorialManager).GetProperty("FloorsRemaining").SetValue(null, 1);
        HostGame.Down("Right");
        // Holding Right for 1.5 s runs the player off the floor's right end at x 5 into the gap; a
        // y below -8 shows the drop happened.
        HostGame.Wait(1.5f);
        HostGame.Up("Right");
        HostGame.Wait(1f);

        Assert.True(player.transform.position.y < -8f);
        Assert.True(PlayerManager.CurrentScore >= 40f);
        Assert.False(BTutorialManager.InTutorial);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFullComboMeterDoublesScoreGuardsThePlayerAndKeepsTheLevelMusicThenDrains()
    {
        play();
        AudioClip levelMusic = Build.Clip("level_music", 60f);
        // The level song plays on song source 0 with no fade time.
        BAudioManager.Instance.PlayMusic(levelMusic, null, 0f);
        PlayerManager.EquipPerk(Perk.InstaCombo);
        HostGame.Wait(0.2f);
        Assert.True(BComboMeter.InCombo);
        // While the combo runs, song source 0 is paused but keeps the level clip, and the combo
        // music plays on source 1.
        Assert.False(BAudioManager.Instance.GetSongSource(false, 0).isPlaying);
        Assert.Equal(levelMusic, BAudioManager.Instance.GetSongSource(false, 0).clip);
        Assert.Equal("combo_music", BAudioManager.Instance.GetSongSource(false, 1).clip.name);

        player.TakeDamage(1, Vector2.zero);
        // In combo a hit costs no heart, and a kill scores double: 150 × 2 = 300 from a score of
        // 0.
        Assert.Equal(3, player.Health);
        PlayerManager.IncreaseScoreForEnemyKill();
        Assert.Equal(300f, PlayerManager.CurrentScore);

        // After 12 s the meter has drained; 1.5 s later the level song plays again, source 1 is
        // gone and hits cost hearts once more.
        HostGame.Wait(12f);
        Assert.False(BComboMeter.InCombo);
        HostGame.Wait(1.5f);
        Assert.True(BAudioManager.Instance.GetSongSource(false, 0).isPlaying);
        Assert.True(BAudioManager.Instance.GetSongSource(false, 1) == null);
        player.TakeDamage(1, Vector2.zero);
        Assert.Equal(2, player.Health);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SpikesTakeHeartsTheHudFollowsAndTheLastHeartKills()
    {
        play("Spike");
        // The HUD's heart images are read once and checked against the player's health after every
        // spike hit.
        Image[] hearts = Object.FindObjectOfType<BHealthUI>().GetComponentsInChildren<Image>();
        for (int left = 2; left >= 0; left--)
        {
            HostGame.Down("Right");
            // Runs right for up to 90 frames until one heart is lost, stopping there so that each
            // pass takes exactly one.
            for (int i = 0; i < 90 && player.Health > left; i++)
            {
                Engine.Frame();
            }

            HostGame.Up("Right");
            Assert.Equal(left, player.Health);
            Assert.Equal(left, hearts.Count(h => h.sprite.name == "heart_full"));
            // The 1.2 s pause outlasts the invulnerability after a hit, so the next pass can lose
            // a heart.
            HostGame.Wait(1.2f);
        }

        // After the third hit all 3 hearts show empty and the results are up.
        Assert.Equal(3, hearts.Count(h => h.sprite.name == "heart_empty"));
        Assert.True(BResultsOverlay.GameOver);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TurretShotsAndEnemiesTakeHearts()
    {
        play("Turret");
        HostGame.Wait(2f);
        // On the turret chunk one shot lands within 2 s; a KaratePigeon placed 1.5 units ahead
        // then takes another heart.
        Assert.Equal(2, player.Health);
        HostGame.Wait(0.5f);

        enemy(EnemyType.KaratePigeon, x + 1.5f);
        HostGame.Wait(1f);
        Assert.Equal(1, player.Health);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CoinsInTheAttractReachComeToThePlayerAndPerksAddToThemWhenTaken()
    {
        play();
        GameObject near = coin(x + 1.2f);
        GameObject far = coin(x - 2f);
        HostGame.Wait(0.5f);
        // The coin 1.2 units ahead is within attract reach and is taken; the one 2 units behind is
        // not, so the count is 1.
        Assert.True(near == null && far != null);
        Assert.Equal(1u, PlayerManager.CoinCount);

        PlayerManager.EquipPerk(Perk.AggressiveFunds);
        coin(x + 2.5f);
        HostGame.Down("Dash");
        HostGame.Wait(0.5f);
        // With AggressiveFunds equipped, the count goes from 1 to 3 over the dash through the coin
        // ahead.
        Assert.Equal(3u, PlayerManager.CoinCount);

        // Two damage leaves 1 heart. Healthcare is then equipped and 100 coins are dropped on the
        // player, so the count reaches 103 and health must rise to 2 or 3.
        player.TakeDamage(2, Vector2.zero);
        PlayerManager.EquipPerk(Perk.Healthcare);
        for (int i = 0; i < 100; i++)
        {
            coin(x);
        }

        HostGame.Wait(0.2f);
        Assert.Equal(103u, PlayerManager.CoinCount);
        Assert.InRange(player.Health, 2, 3);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DashDamageGrowsWithSneakAttackAndQuickReflexesAndOnlyRebounderLetsAReboundDashFillTheCombo()
    {
        play();
        PlayerManager.CurrentBaseStat = new BaseStats(3, 2, 2, 2, 2);
        PlayerManager.EquipPerk(Perk.SneakAttack);

        // Dashed at within its reaction time, an enemy has not seen the player: 2 strength deals 3.
        // Once it has seen the player, 2.
        int sneakHit(float _wait)
        {
            BBaseEnemyAgent foe = enemy(EnemyType.Bughead, x + 2.5f);
            // Health is raised to 20 through the private field so the hit cannot kill, and the
            // damage is 20 minus what remains.
            Build.Set(foe, "health", 20);
            HostGame.Wait(_wait);
            Assert.Equal(_wait > 0.5f, foe.HasSeenPlayer);
            HostGame.Down("Dash");
            HostGame.Wait(0.1f);
            // After Destroy the managed object still holds its health, so it can be read for the
            // damage dealt.
            Object.Destroy(foe.gameObject);
            HostGame.Wait(1f);
            return 20 - foe.Health;
        }

        Assert.Equal(3, sneakHit(0f));
        Assert.Equal(2, sneakHit(0.6f));

        // A dash out of the rebound after a hit: its hit counts for the combo only with Rebounder.
        float reboundDash()
        {
            BBaseEnemyAgent first = enemy(EnemyType.KaratePigeon, x + 2.5f);
            HostGame.Down("Dash");
            HostGame.Wait(0.2f);
            Assert.True(BCharacterMove.InRebound);
            float before = combo;
            BBaseEnemyAgent next = enemy(EnemyType.KaratePigeon, x + 1.5f);
            // Spawned just before the dash, this pigeon has not seen the player, so SneakAttack
            // still makes the hit 3: 20 - 3 = 17.
            Build.Set(next, "health", 20);
            HostGame.Down("Dash");
            HostGame.Wait(0.1f);
            Assert.Equal(17, next.Health);
            float gain = combo - before;
            Object.Destroy(next.gameObject);
            HostGame.Wait(1f);
            return gain;
        }

        // Without Rebounder the meter gains nothing from the rebound dash, and it may drain; with
        // Rebounder it gains.
        Assert.True(reboundDash() <= 0f);
        PlayerManager.EquipPerk(Perk.Rebounder);
        Assert.True(reboundDash() > 0f);

        // Landing on a floor starts the reflex time: a hit in it deals 3 for 2, and a kill counts
        // double for the combo.
        PlayerManager.EquipPerk(Perk.QuickReflexes);
        BBaseEnemyAgent foe = enemy(EnemyType.Bughead, x + 2.5f);
        HostGame.Wait(0.6f);
        // The private isFalling flag is set through reflection so the next frame counts as a
        // landing, which starts the reflex time.
        typeof(BCharacterMove).GetField("isFalling", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(player.GetComponent<BCharacterMove>(), true);
        HostGame.Wait(0.1f);
        Assert.True(BCharacterMove.InReflexMode);
        float before = combo;
        HostGame.Down("Dash");
        HostGame.Wait(0.3f);
        Assert.True(foe == null);
        // The range is 2/35 with a margin of 0.2/35 on either side.
        Assert.InRange(combo - before, 1.8f / 35f, 2.2f / 35f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EnemiesFreezeUnderAStunDashSpareAPlayerFallingWithStyleAndMayGiveFangsHearts()
    {
        play();
        PlayerManager.EquipPerk(Perk.Feint);
        BBaseEnemyAgent foe = enemy(EnemyType.KaratePigeon, x + 2.5f);
        // The player is lifted to y -2.9, above the pigeon at -3.5, before the Feint dash. The
        // pigeon's x must then stay put to 2 decimals for a second, and the player must keep 3
        // hearts.
        player.GetComponent<Rigidbody2D>().position = new Vector2(x, -2.9f);
        HostGame.Down("Dash");
        HostGame.Wait(0.5f);
        float stunnedAt = foe.transform.position.x;
        HostGame.Wait(1f);
        Assert.Equal(stunnedAt, foe.transform.position.x, 2);
        Assert.Equal(3, player.Health);
        Object.Destroy(foe.gameObject);

        PlayerManager.EquipPerk(Perk.FallWithStyle);
        HostGame.Down("Right");
        // The loop ends on the first frame a live ghost exists. That ghost is placed 1.2 units
        // below the player once the fall passes y -5.5, so the player meets it from above.
        for (int i = 0; i < 120 && (foe == null || foe.IsDead); i++)
        {
            Engine.Frame();
            if (player.transform.position.y < -5.5f && foe == null)
            {
                foe = enemy(EnemyType.Ghost, x);
                foe.transform.position = player.transform.position + Vector3.down * 1.2f;
            }
        }

        HostGame.Up("Right");
        HostGame.Wait(1f);
        // With FallWithStyle the player comes out above the ghost with all 3 hearts.
        Assert.True(player.transform.position.y > foe.transform.position.y);
        Assert.Equal(3, player.Health);

        // Health drops to 1; 100 ghosts are then killed with Fangs on, and health must rise to 2
        // or 3.
        player.TakeDamage(2, Vector2.zero);
        PlayerManager.EquipPerk(Perk.Fangs);
        for (int i = 0; i < 100; i++)
        {
            enemy(EnemyType.Ghost, x + 3f).TakeDamage(5, Vector2.zero);
        }

        Assert.InRange(player.Health, 2, 3);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ReturnFireSendsAShotDashedIntoBackAtTheEnemies()
    {
        play();
        PlayerManager.EquipPerk(Perk.ReturnFire);
        HostGame.Down("Left");
        HostGame.Wait(0.1f);
        HostGame.Up("Left");
        BBaseEnemyAgent foe = enemy(EnemyType.SlimePile, x - 5f);
        // The player faces left toward a SlimePile 5 units away, with a turret shot at 2.5 units
        // moving at -1. After dashing into it, the player keeps 3 hearts and the slime is dead.
        BEffectsPool.CreateTurretProjectile(new Vector3(x - 2.5f, -3.4f, 0f), -1);
        HostGame.Down("Dash");
        HostGame.Wait(1f);
        Assert.Equal(3, player.Health);
        Assert.True(foe == null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AHitGivesAMomentOfInvulnerabilityLongerWithRegroupAShieldTakesOneHitAndLifebloodHeals()
    {
        play();
        PlayerManager.UnlockGear(Gear.Shield);
        BGearAcquiredOverlay.UpdateGear(Gear.Shield);
        // The shield takes the first hit; after 1.2 s two hits in a row cost one heart, since the
        // second lands inside the invulnerability.
        player.TakeDamage(1, Vector2.left);
        Assert.Equal(3, player.Health);
        HostGame.Wait(1.2f);
        player.TakeDamage(1, Vector2.left);
        player.TakeDamage(1, Vector2.left);
        Assert.Equal(2, player.Health);

        // Regroup keeps the invulnerability longer; Lifeblood heals a heart each 100 s of the run.
        PlayerManager.EquipPerk(Perk.Regroup);
        PlayerManager.EquipPerk(Perk.HealthRegen);
        HostGame.Wait(1.2f);
        player.TakeDamage(1, Vector2.left);
        Assert.Equal(1, player.Health);
        HostGame.Wait(1.2f);
        player.TakeDamage(1, Vector2.left);
        // With Regroup, a hit 1.2 s after the previous one is still blocked, and 100 s of the run
        // restores one heart.
        Assert.Equal(1, player.Health);
        HostGame.Wait(100f);
        Assert.Equal(2, player.Health);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HaloSavesTheLastHeartOnceAndFinalBurnRunsOnUntilItsComboDrains()
    {
        play();
        PlayerManager.EquipPerk(Perk.Halo);
        PlayerManager.EquipPerk(Perk.FinalBurn);
        player.TakeDamage(3, Vector2.zero);
        // Halo turns a deadly 3 into a loss of one heart, leaving 2; a second 3 damage 2 s later
        // also leaves 2.
        Assert.Equal(2, player.Health);
        HostGame.Wait(2f);
        player.TakeDamage(3, Vector2.zero);
        Assert.Equal(2, player.Health);

        HostGame.Wait(1.5f);
        // A further deadly hit with FinalBurn keeps the player alive in combo; once the combo
        // drains after 12 s the results come up and FinalBurn ends.
        player.TakeDamage(3, Vector2.zero);
        Assert.False(player.IsDead);
        Assert.True(BPlayerAgent.InFinalBurn && BComboMeter.InCombo);
        HostGame.Wait(12f);
        Assert.True(BResultsOverlay.GameOver);
        Assert.False(BPlayerAgent.InFinalBurn);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DeathShowsTheResultsSavedAndReplayRestartsAndContinueGoesToTheShop()
    {
        play();
        // The results show 3,000 for this progression. The jump to Beach makes the new warp notice
        // come before the results.
        PlayerManager.IncreaseScoreProgression(300f);
        EnvironmentManager.JumpToEnvironment(EnvironmentManager.EnvironmentType.Beach);
        die();
        HostGame.Wait(3f);
        Assert.Equal("New Warp Location!", text("ConfirmHeader"));
        tap("Confirm");
        HostGame.Wait(8f);
        Assert.Equal("3,000", text("ResultsScore"));
        Assert.Equal("Best Score: 3,000", text("ResultsBest"));
        Assert.Equal("Level: 3", text("Level"));
        Assert.Equal("2pts!", text("StatPoints"));
        Assert.Equal("Reached Stage 2-1", text("StageReached"));

        tap("Replay");
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
        Assert.Equal(0f, PlayerManager.CurrentScore);
        // Replay starts a new run with score 0 and the revive counter at 2.
        Assert.Equal(2, AdManager.RoundsSinceLastReviveOpportunity);
        results();
        tap("Continue");
        Assert.Equal("Upgrade", SceneManager.GetActiveScene().name);

        // After a restart and load, the best score, Grizz's level and the Beach warp all come from
        // the save.
        TestGame.Restart();
        SaveLoadManager.Load();
        Assert.Equal(3000f, PlayerManager.BestScore);
        Assert.Equal(3, PlayerManager.Instance[Character.Grizz].Level);
        Assert.True(BLevelProgress.CanWarpToBeach);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WhenTheCounterAllowsTheReviveAdBringsThePlayerBackOnceARun()
    {
        play();
        // The private revive counter is set to 1 so that this death offers the revive.
        Build.Set(AdManager.Instance, "roundsSinceLastReviveOpportunity", 1);
        die();
        Assert.Equal("Revive?", text("ConfirmHeader"));
        HostGame.Wait(2f);
        tap("Confirm");
        HostGame.Wait(3f);
        Assert.False(player.IsDead);
        Assert.Equal(3, player.Health);
        // After the revive the camera sits 1 to 5 units below the player, and the counter ends at
        // 2 or 3.
        Assert.InRange(Camera.main.transform.position.y - player.transform.position.y, -5f, -1f);
        Assert.InRange(AdManager.RoundsSinceLastReviveOpportunity, 2, 3);

        HostGame.Wait(2f);
        // A second death in the same run goes straight to the results.
        die();
        HostGame.Wait(2f);
        Assert.True(BResultsOverlay.GameOver);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PauseStopsTimeTogglesTheButtonsShowsPerksAndResumesRestartsAndQuits()
    {
        play();
        tap("Pause");
        Assert.Equal(0f, Time.timeScale);
        // Time.time stays the same through every tap while paused, even with the waits between
        // taps.
        float at = Time.time;
        tap("InvisibleButtons");
        // With invisible buttons on, the Dash button's alpha is 0.1.
        Assert.Equal(0.1f, Object.FindObjectsOfType<Image>().Single(i => i.name == "Dash").color.a, 3);
        tap("Perks");
        Assert.NotNull(Object.FindObjectOfType<BEquippedPerksOverlay>());
        tap("ClosePerks");
        Assert.Equal(at, Time.time);
        tap("Resume");
        Assert.Equal(1f, Time.timeScale);

        PlayerManager.IncreaseScoreProgression(10f);
        // Restart wipes the score and spawns a player; Quit leads to Upgrade, but during the
        // tutorial it leads to Title.
        tap("Pause", "Restart", "Confirm");
        Assert.Equal(0f, PlayerManager.CurrentScore);
        Assert.NotNull(PlayerManager.PlayerHandle);
        tap("Pause", "Quit", "Confirm");
        Assert.Equal("Upgrade", SceneManager.GetActiveScene().name);

        TestGame.Restart();
        SaveLoadManager.Load();
        // The invisible-buttons choice was saved and loads back after the restart.
        Assert.True(BTouchInputManager.InvisbleButtons);
        play(null, true);
        tap("Pause", "Quit", "Confirm");
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheFreeGiftAtTheResultsGivesCoinsThenCountsDownToTheNextTier()
    {
        play();
        results();
        tap("FreeGift", "OpenChest");
        HostGame.Wait(1f);
        // The free gift gives 50, 100 or 200 coins, and the results coin label shows the new total
        // in "n0" format.
        Assert.Contains(PlayerManager.CoinCount, new uint[] { 50, 100, 200 });
        tap("GiftContinue");
        Assert.Equal(PlayerManager.CoinCount.ToString("n0"), text("ResultsCoins"));
        Assert.Null(Object.FindObjectOfType<BGiftOverlay>());
        // Taking the gift starts the countdown at its next tier, 1, which shows one minute.
        Assert.StartsWith("Free Gift in 1m", text("FreeGiftCountdown"));
        Assert.Equal(1, GiftSpawner.Instance.FreeGiftWaitTier);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AGiftChestHatCanBeEquippedAtOnce()
    {
        play();
        BGiftOverlay.SpawnGift(GiftSpawner.GiftItem.Hat);
        HostGame.Wait(1f);
        tap("OpenChest", "EquipNow");
        Hat hat = PlayerManager.CurrentEquippedHat();
        Assert.NotEqual(Hat.None, hat);
        Assert.True(PlayerManager.IsHatUnlocked(hat));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OnlineTheAdGiftAtTheResultsPlaysAnAdAndGivesAGift()
    {
        using (new Loopback())
        {
            play();
            // The private earn counter is set to 1 so that the ad gift is offered at these
            // results.
            Build.Set(AdManager.Instance, "roundsSinceLastEarnOpportunity", 1);
            results();
            tap("AdGift");
            HostGame.Wait(3f);
            Assert.NotNull(Object.FindObjectOfType<BGiftOverlay>());
            // The ad gift cannot be taken twice, and the counter ends at 1 or 2.
            Assert.False(HostGame.Tap("AdGift"));
            Assert.InRange(AdManager.RoundsSinceLastEarnOpportunity, 1, 2);
        }

        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ThePrizeMachineTakes200CoinsForAGift()
    {
        play();
        PlayerManager.CoinCount = 250;
        results();
        tap("PrizeMachine", "BuyPrize", "ConfirmPrize");
        // The prize costs 200 coins: 250 - 200 = 50.
        Assert.Equal(50u, PlayerManager.CoinCount);
        HostGame.Wait(1f);
        tap("OpenChest");
        HostGame.Wait(1f);
        tap("GiftContinue");
        HostGame.Wait(1f);
        // After the gift is opened and Continue is tapped, the prize machine overlay is gone.
        Assert.Null(Object.FindObjectOfType<BWinAPrizeOverlay>());
        Assert.Empty(Engine.Exceptions);
    }
}
