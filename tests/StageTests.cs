/*
 * Runs end-to-end tests of a stage in the Gameplay scene, each starting from play, which gives a
 * fresh engine and save, sets the environment and tutorial flags, seeds Unity's random generator
 * and loads the scene. Helpers then edit the live tile map (place), drive input through HostGame
 * (hold) and read the scene back by component type or object name (onTop, text, shown). Two pieces
 * of global state are shared with the game: the secret-room weight table and the http_proxy
 * variable are captured when the class is built and put back in Dispose, because enterRoom and the
 * station test overwrite them. The expected order is play first, then place or enterRoom, then
 * waits so frames run before anything is asserted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using RoomType = SecretRoomManager.SecretRoomType;

/// <summary>
/// The stage in the Gameplay scene: generation, enemies and hazards, coins, the stage end with its
/// perk choice, and the secret rooms.
/// </summary>
public class StageTests : IDisposable
{
    /// <summary>
    /// Read when the instance is built, so Dispose can restore it. xUnit builds one instance per
    /// test, so each test captures its own value.
    /// </summary>
    private readonly string proxy = System.Environment.GetEnvironmentVariable("http_proxy");
    /// <summary>
    /// Copied with the dictionary copy constructor rather than kept as a reference: rooms clears
    /// and refills the shared table, and a reference to that same object would be emptied along
    /// with it.
    /// </summary>
    private readonly Dictionary<RoomType, float> roomWeights = new Dictionary<RoomType, float>(DesignValues.LevelGenerator.SecretRoomTypeWeight);

    /// <summary>
    /// xUnit calls this after each test, so the next test sees the proxy value and room weights
    /// that were there before.
    /// </summary>
    public void Dispose()
    {
        System.Environment.SetEnvironmentVariable("http_proxy", proxy);
        rooms(roomWeights);
    }

    /// <summary>
    /// Changes the contents of the shared table and keeps the same object, so code that reads
    /// DesignValues.LevelGenerator.SecretRoomTypeWeight sees the new entries. For example, {Gear:
    /// 1} leaves Gear as the only type in the table.
    /// </summary>
    private static void rooms(Dictionary<RoomType, float> _weights)
    {
        // Cleared first because Dictionary.Add throws ArgumentException on a key that is already
        // present, and every key in the table is.
        DesignValues.LevelGenerator.SecretRoomTypeWeight.Clear();
        foreach (KeyValuePair<RoomType, float> weight in _weights)
        {
            DesignValues.LevelGenerator.SecretRoomTypeWeight.Add(weight.Key, weight.Value);
        }
    }

    private static tk2dTileMap map
    {
        // Looked up on each access so it follows scene reloads. Single throws if no object or more
        // than one object is named LevelMap.
        get { return Object.FindObjectsOfType<tk2dTileMap>().Single(m => m.name == "LevelMap"); }
    }

    private static BPlayerAgent player
    {
        get { return PlayerManager.PlayerHandle; }
    }

    /// <summary>
    /// The player's world x, read fresh on each access, so a loop that runs frames sees the
    /// movement.
    /// </summary>
    private static float x
    {
        get { return player.transform.position.x; }
    }

    /// <summary>
    /// A new save at _environment with the tutorials seen (or not), and a stage of the Gameplay
    /// scene built from _seed; the player has landed on the top floor.
    /// </summary>
    private static void play(int _environment = 0, bool _tutorialsDone = true, int _seed = 1, float _wait = 1.5f)
    {
        // Order matters here: a fresh data folder and engine come first, then the save is loaded,
        // and only then are player and environment state reset on top of it.
        TestGame.Fresh();
        SaveLoadManager.Load();
        PlayerManager.Reset();
        EnvironmentManager.Reset();
        // Advances the environment _environment times. The default 0 keeps the first environment,
        // and 1 gives the next one.
        for (int i = 0; i < _environment; i++)
        {
            EnvironmentManager.IncrementEnvironment();
        }

        // Sets every public bool field of TutorialChunkData on the instance to _tutorialsDone
        // through reflection, so all tutorial flags agree whatever fields the type declares.
        foreach (FieldInfo done in typeof(TutorialChunkData).GetFields().Where(f => f.FieldType == typeof(bool)))
        {
            done.SetValue(TutorialChunkData.Instance, _tutorialsDone);
        }

        // Seeded before the scene loads, so the same seed builds the same stage.
        Random.InitState(_seed);
        HostGame.Register();
        SceneManager.LoadScene("Gameplay");
        Engine.Frame();
        // The default 1.5 seconds lets the player land on the top floor. Map-only tests pass 0.1
        // so they can inspect generation quickly.
        HostGame.Wait(_wait);
    }

    /// <summary>
    /// Puts the tile _offset (in the environment's block) on the top floor at column _col, as a chunk
    /// layout would, and rebuilds the map (without what was broken or collected) and its edges.
    /// </summary>
    private static void place(int _offset, int _col, int _row = 4)
    {
        tk2dTileMap m = map;
        // Tiles whose prefab instance has been destroyed, such as a broken wall or a collected
        // coin, are emptied first, so the rebuild below does not bring them back.
        foreach (tk2dTileMap.TilemapPrefabInstance gone in m.TilePrefabsList.Where(t => t.instance == null))
        {
            m.SetTile(gone.x, gone.y, gone.layer, Generator.EmptyID);
        }

        // Rows are counted down from the top. With a 36-row map and the default _row of 4, the
        // tile lands at y = 32. BaseID + _offset selects the tile in the current environment's
        // block.
        m.SetTile(_col, m.height - _row, Generator.MAIN_LAYER, Generator.CurrentIDSet.BaseID + _offset);
        m.Build();
        // The edge lines are rebuilt after Build, so the lines that stop the dash match the tiles
        // just placed.
        BLevelGenerator.CreateEnvironmentLines(m);
    }

    private static T onTop<T>() where T : Component
    {
        // Matches objects whose y is above the player's y minus 0.5, meaning the player's floor or
        // higher. It returns null when none match and throws when more than one does, so tests put
        // one object of a type on that floor at a time.
        return Object.FindObjectsOfType<T>().SingleOrDefault(c => c.transform.position.y > player.transform.position.y - 0.5f);
    }

    private static void hold(string _button, float _seconds)
    {
        // Down, wait, then Up, so the button is held for _seconds of game time and is released
        // before the caller goes on.
        HostGame.Down(_button);
        HostGame.Wait(_seconds);
        HostGame.Up(_button);
    }

    private static string text(string _name)
    {
        // Last with a predicate throws InvalidOperationException when no text object has that
        // name, so a missing label fails the test at this call.
        return Object.FindObjectsOfType<TMPro.TMP_Text>().Last(t => t.gameObject.name == _name).text;
    }

    private static bool shown(string _name)
    {
        // FindObjectsOfType returns only active objects by default, so true means an active object
        // with that exact name exists.
        return Object.FindObjectsOfType<Transform>().Any(t => t.gameObject.name == _name);
    }

    /// <summary>
    /// Drops the player into the bottom chunk's gap, onto the stage's closing floor.
    /// </summary>
    private static void reachBottom()
    {
        tk2dTileMap m = map;
        // Scans columns 1 to 14 of layer 0 for a column whose tiles at rows 1 and 2 are both empty
        // (negative id). First throws if no such column exists.
        int gap = Enumerable.Range(1, 14).First(c => m.GetTile(c, 1, 0) < 0 && m.GetTile(c, 2, 0) < 0);
        // Puts the player 2 units above the map origin at the gap's column, and the one-second
        // wait lets them fall onto the closing floor.
        player.transform.position = m.transform.position + new Vector3(gap, 2f, 0f);
        HostGame.Wait(1f);
    }

    /// <summary>
    /// Opens a door on the top floor's left wall and walks into it (_backwards: is knocked into it,
    /// facing away); the room of _type is chosen.
    /// </summary>
    private static void enterRoom(RoomType _type, bool _backwards = false)
    {
        // Leaves _type as the only entry in the weight table. Dispose puts the design weights back
        // afterwards.
        rooms(new Dictionary<RoomType, float> { { _type, 1f } });
        // Column 0 on the default top-floor row is the left wall, where the door opens.
        place(TileIDSet.TransporterOffset, 0);
        // A 1.5-second walk reaches the door. Going backwards, the player walks for only 0.8
        // seconds and stops short, so the knockback below is what carries them in.
        hold("Left", _backwards ? 0.8f : 1.5f);
        if (_backwards)
        {
            // An enemy's hit carries the player, turned away from it, into the door.
            hold("Right", 0.05f);
            // The push vector points left and up while the player is turned right, so the player
            // enters the door facing away from it.
            player.TakeDamage(1, new Vector2(-1f, 0.5f));
        }
        // Waits for the fade so the room is in place before the caller asserts anything.
        HostGame.Wait(2f);
    }

    [Fact]
    public void AStageIsBuiltFromItsEnvironmentsChunksWithItsContentAndEdgesTheDashStopsAt()
    {
        HashSet<string> seen = new HashSet<string>();
        // Tries up to 30 seeds and stops once all six kinds have been seen, which keeps the loop
        // short when early seeds cover everything.
        for (int seed = 0; seed < 30 && seen.Count < 6; seed++)
        {
            play(1, true, seed, 0.1f);
            tk2dTileMap m = map;
            // For example, a ChunkModifier of 0 gives 1 + 5 × 7 = 36 rows.
            Assert.Equal(1 + 5 * (1 + 6 + BDifficultyManager.Instance.ChunkModifier), m.height);
            IEnumerable<int> cells = Enumerable.Range(0, m.width * m.height).Select(i => m.GetTile(i % m.width, i / m.width, 0));
            Assert.All(cells.Where(id => id >= 0), id => Assert.InRange(id, 100, 199));
            Assert.Empty(Object.FindObjectsOfType<BConveyorBelt>());
            // Each enemy tile in the map must have produced exactly one live enemy agent.
            Assert.Equal(cells.Count(id => Generator.CurrentIDSet.EnemyIDMapping.ContainsValue(id)), Object.FindObjectsOfType<BBaseEnemyAgent>().Length);
            foreach (Type type in new[] { typeof(BBaseEnemyAgent), typeof(BCoin), typeof(BTurretHazard), typeof(BSpikeHazard), typeof(BSecretRoomTransporter) })
            {
                if (Object.FindObjectsOfType(type).Length > 0)
                {
                    seen.Add(type.Name);
                }
            }

            if (Enumerable.Range(0, m.width * m.height).Any(i => m.GetTile(i % m.width, i / m.width, Generator.DRESSING_LAYER) >= 0))
            {
                seen.Add("dressing");
            }
        }

        // Six kinds: the five component types above plus "dressing" for the dressing layer.
        Assert.Equal(6, seen.Count);
        Assert.NotEmpty(BLevelGenerator.EnvLines);
        HostGame.Wait(1.5f);
        // Uses the stage from the last seed: walk left, then dash, and record the smallest x over
        // 30 frames. The dash must stop inside the asserted range instead of passing through the
        // edge.
        hold("Left", 0.6f);
        HostGame.Down("Dash");
        float nearest = x;
        for (int i = 0; i < 30; i++)
        {
            Engine.Frame();
            nearest = Mathf.Min(nearest, x);
        }

        Assert.InRange(nearest, -6.65f, -6f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheDashHurtsThenKillsAnEnemyForScoreAndComboAndAnEnemyTouchingThePlayerHurtsIt()
    {
        play();
        place(TileIDSet.EnemyStart + (int)EnemyType.Bughead, 12);
        BBaseEnemyAgent bug = onTop<BBaseEnemyAgent>();
        float score = PlayerManager.CurrentScore;
        HostGame.Down("Dash");
        HostGame.Wait(0.6f);
        // The first dash leaves the enemy on 1 health and adds exactly 20 to the score, and the
        // combo slider has started filling.
        Assert.Equal(1, bug.Health);
        Assert.Equal(score + 20f, PlayerManager.CurrentScore);
        Assert.True(Object.FindObjectOfType<BComboMeter>().GetComponentInChildren<UnityEngine.UI.Slider>().value > 0f);

        // Steps back right before the second dash, which kills the enemy and must bring the total
        // to at least 190 over the starting score.
        hold("Right", 0.3f);
        HostGame.Down("Dash");
        HostGame.Wait(0.6f);
        Assert.True(bug == null);
        Assert.True(PlayerManager.CurrentScore >= score + 190f);

        // The second enemy is placed and left to walk into the player, costing one health.
        place(TileIDSet.EnemyStart + (int)EnemyType.KaratePigeon, 12);
        HostGame.Wait(1f);
        Assert.Equal(player.MaxHealth - 1, player.Health);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheSlimeThrowsBlobsThatHurtAndGoBackToTheirPoolAndEnemiesChaseTheDecoy()
    {
        play();
        place(TileIDSet.EnemyStart + (int)EnemyType.SlimePile, 11);
        HostGame.Wait(1.5f);
        Assert.Equal(player.MaxHealth - 1, player.Health);
        // The slime is destroyed so its thrown blobs can be checked as they settle. After 3.5
        // seconds none may still be on the OnlyHitPlayer layer.
        Object.Destroy(onTop<BSlimePileAgent>().gameObject);
        HostGame.Wait(3.5f);
        Assert.DoesNotContain(Object.FindObjectsOfType<BSlimeProjectile>(), p => p.gameObject.layer == LayerMask.NameToLayer("OnlyHitPlayer"));

        place(TileIDSet.EnemyStart + (int)EnemyType.KaratePigeon, 4);
        BBaseEnemyAgent pigeon = onTop<BBaseEnemyAgent>();
        // A decoy placed two units left of the pigeon must draw it at least half a unit to the
        // left within a second.
        PlayerManager.DecoyHandle = Build.Go("Decoy");
        PlayerManager.DecoyHandle.transform.position = pigeon.transform.position + Vector3.left * 2f;
        float start = pigeon.transform.position.x;
        HostGame.Wait(1f);
        Assert.True(pigeon.transform.position.x < start - 0.5f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CoinsAreCollectedWallsStopTheDashUntilTheHammerOrAnyDashForADoorAndTurretsFireAndBreak()
    {
        play();
        place(TileIDSet.CoinOffset, 10);
        hold("Right", 0.4f);
        Assert.Equal(1u, PlayerManager.CoinCount);
        Assert.Null(onTop<BCoin>());

        place(TileIDSet.BreakableOffset, 13);
        HostGame.Down("Dash");
        HostGame.Wait(0.6f);
        // Without gear the breakable wall stops the dash short, and its edge line still exists.
        Assert.True(x < 4.7f);
        Assert.Single(BLevelGenerator.BreakableWallLines);
        PlayerManager.UnlockGear(Gear.Hammer);
        PlayerManager.EquipGear(Gear.Hammer);
        hold("Right", 1f);
        HostGame.Down("Dash");
        HostGame.Wait(0.6f);
        Assert.Null(onTop<BBreakableWall>());
        Assert.Empty(BLevelGenerator.BreakableWallLines);

        // Gear is removed, so the switch door has to open from an ordinary dash.
        PlayerManager.EquipGear(Gear.None);
        place(TileIDSet.SwitchOffset, 3);
        hold("Left", 1f);
        HostGame.Down("Dash");
        HostGame.Wait(0.6f);
        Assert.Null(onTop<BBreakableWall>());

        place(TileIDSet.TurretOffset, 1);
        BTurretHazard turret = onTop<BTurretHazard>();
        // Waits long enough for the turret to fire and hit the player once.
        HostGame.Wait(2.5f);
        Assert.Equal(player.MaxHealth - 1, player.Health);
        hold("Left", 1f);
        HostGame.Down("Dash");
        HostGame.Wait(0.6f);
        Assert.True(turret == null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ConveyorsCarryThePlayerButNotWithTheAnvil()
    {
        play();
        for (int c = 5; c <= 10; c++)
        {
            // Six tiles in columns 5 to 10, one row below the player's floor row, so the player
            // stands on them.
            place(35, c, 5);
        }

        float start = x;
        HostGame.Wait(0.5f);
        Assert.InRange(x - start, 1.2f, 1.6f);
        Assert.Equal(6, BLevelGenerator.ConveyorBeltsLines.Count);
        PlayerManager.UnlockGear(Gear.Anvil);
        PlayerManager.EquipGear(Gear.Anvil);
        start = x;
        HostGame.Wait(0.3f);
        // Compared to two decimal places: with the anvil equipped the player must not move.
        Assert.Equal(start, x, 2);
    }

    [Fact]
    public void ARunStartedWithTheBeachWarpAsksAndConfirmBuildsTheBeachCancelTheForest()
    {
        play();
        BTutorialManager.InTutorial = false;
        // null means the warp is not offered; false taps Cancel and true taps Confirm.
        // EnvironmentManager.Reset before each reload makes every run start from the first
        // environment.
        foreach (bool? warp in new bool?[] { null, false, true })
        {
            BLevelProgress.CanWarpToBeach = warp != null;
            EnvironmentManager.Reset();
            SceneManager.LoadScene("Gameplay");
            HostGame.Wait(0.5f);
            Assert.Equal(warp != null, shown("ConfirmOverlay"));
            if (warp != null)
            {
                Assert.Equal("Do you want to warp directly to the Beach?", text("ConfirmBody"));
                Assert.True(HostGame.Tap(warp.Value ? "Confirm" : "Cancel"));
                HostGame.Wait(1.5f);
            }

            // Only a confirmed warp gives the Beach tile set. Both the cancelled and the unoffered
            // runs build with TileIDSet.Vegas.
            Assert.Same(warp == true ? TileIDSet.Beach : TileIDSet.Vegas, Generator.CurrentIDSet);
        }

        reachBottom();
        // The last loop pass warped to the Beach, so the first stage cleared is numbered 2-1.
        Assert.Equal("Stage 2-1 Cleared!", text("StageCleared"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ReachingTheBottomOffersPerksWithAnAdRerollEquipsTheChoiceAndAfterThreeStagesTheEnvironmentChanges()
    {
        play();
        foreach (Perk perk in new[] { Perk.FirstAid, Perk.Halo, Perk.Decoy, Perk.Frenzy, Perk.Fangs })
        {
            PlayerManager.UnlockPerk(perk);
        }

        reachBottom();
        Assert.Equal("Stage 1-1 Cleared!", text("StageCleared"));
        Assert.Equal(1, EnvironmentManager.Level);
        // Reset so the reroll is offered, and tapping it must set the flag again.
        BGameCenterManager.HasRerolledOnce = false;
        Assert.True(HostGame.Tap("LevelEndReroll"));
        Assert.True(HostGame.Tap("Confirm"));
        HostGame.Wait(3f);
        Assert.True(BGameCenterManager.HasRerolledOnce);
        Assert.True(HostGame.Tap("LevelEndChoice2"));
        string chosen = text("LevelEndPerkName");
        Assert.True(HostGame.Tap("LevelEndClose"));
        HostGame.Wait(1.5f);
        // Maps the perk name shown on screen back to a Perk through the shop item's MetaData, then
        // checks that this perk is the one equipped.
        Assert.True(PlayerManager.IsPerkEquipped((Perk)ShopItemInventory.PerkItems.Single(i => i.Name == chosen).MetaData));
        Assert.True(BLevelGenerator.LevelLoaded);
        // After the close, the next stage has loaded and the player is back more than 20 units
        // above the map origin.
        Assert.True(player.transform.position.y > map.transform.position.y + 20f);

        // Stages 2 and 3 are cleared the same way. After the third stage the run has moved on to
        // the Beach, environment 1.
        for (int stage = 2; stage <= 3; stage++)
        {
            reachBottom();
            Assert.Equal("Stage 1-" + stage + " Cleared!", text("StageCleared"));
            Assert.True(HostGame.Tap("LevelEndClose"));
            Assert.True(HostGame.Tap("Confirm"));
            HostGame.Wait(1.5f);
        }

        Assert.Equal(1, EnvironmentManager.Environment);
        Assert.Same(TileIDSet.Beach, Generator.CurrentIDSet);
        // A restart reads the prefs file again, so this checks that the forest flag was saved and
        // not only held in memory.
        TestGame.Restart();
        SaveLoadManager.Load();
        Assert.True(BGameCenterManager.SurvivedForest);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATransporterFadesToARoomWhoseGearOffersEquipNowAndItsDoorLeadsBack()
    {
        play();
        int lines = BLevelGenerator.EnvLines.Count;
        // Entered backwards: it leaves 1.5 in from the door, facing away from it.
        enterRoom(RoomType.Gear, true);
        Assert.True(SecretRoomManager.InSecretRoom);
        Assert.True(shown("SecretBackground"));
        Assert.False(shown("LevelBackground"));
        Assert.NotEqual(lines, BLevelGenerator.EnvLines.Count);

        hold("Left", 1.5f);
        // Single throws unless exactly one gear other than None is unlocked, which makes it the
        // gear this room gave.
        Gear gear = Utilities.GetValues<Gear>().Single(g => g != Gear.None && PlayerManager.IsGearUnlocked(g));
        Assert.True(shown("GearClose"));
        Assert.True(HostGame.Tap("GearEquipNow"));
        HostGame.Wait(1.5f);
        Assert.Equal(gear, PlayerManager.CurrentEquippedGear());
        // Equipping must leave time running at normal speed.
        Assert.Equal(1f, Time.timeScale);

        hold("Right", 1.2f);
        HostGame.Wait(1.5f);
        Assert.False(SecretRoomManager.InSecretRoom);
        Assert.InRange(player.transform.position.x, -5f, -4.7f);
        Assert.Equal(-4f, player.transform.position.y, 1);
        Assert.True(player.GetComponent<BDirectionFace>().FacingRight);
        // Leaving the room must bring back the stage's original edge lines and leave only one tile
        // map.
        Assert.Equal(lines, BLevelGenerator.EnvLines.Count);
        Assert.True(onTop<BSecretRoomTransporter>().Used);
        Assert.Single(Object.FindObjectsOfType<tk2dTileMap>());
        TestGame.Restart();
        SaveLoadManager.Load();
        Assert.True(PlayerManager.IsGearUnlocked(gear));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void StationsPlayTheirAdThenHealGiveAGiftOrOfferPerks()
    {
        foreach (RoomType type in new[] { RoomType.Heal, RoomType.Earn, RoomType.Perk })
        {
            play();
            // Changed for this loop only. Dispose restores the value captured when the class was
            // built.
            System.Environment.SetEnvironmentVariable("http_proxy", "http://localhost:9");
            PlayerManager.UnlockPerk(Perk.Frenzy);
            // One point of damage, so a heal shows as health returning to MaxHealth.
            player.TakeDamage(1, Vector2.zero);
            enterRoom(type);
            hold("Left", 1.5f);
            HostGame.Wait(3f);
            Assert.Contains(UnityEngine.Analytics.Analytics.CustomEvents, e => e.Key == "Freewheel_Ad_Type" && e.Value["type"].ToString() == type + "Station");
            // Each pair of booleans must match, so every station does its own effect and none of
            // the others.
            Assert.Equal(type == RoomType.Heal, player.Health == player.MaxHealth);
            Assert.Equal(type == RoomType.Earn, Object.FindObjectOfType<BGiftOverlay>() != null);
            Assert.Equal(type == RoomType.Perk, shown("StationChoice2"));
        }

        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TutorialChunksComeOnTopOnceEachAnEnemysWhenItIsFirstPlacedAndAreSaved()
    {
        play(0, false);
        // With tutorials not done, the first stage carries the spike tutorial on its top chunk,
        // and each reload below brings the next tutorial.
        Assert.Contains(Enumerable.Range(0, 16), c => TileIDSet.Vegas.SpikeIDs.Contains(map.GetTile(c, map.height - 5, 0)));
        SceneManager.LoadScene("Gameplay");
        HostGame.Wait(0.5f);
        Assert.Equal(TileIDSet.Vegas.TurretID, map.GetTile(1, map.height - 4, 0));
        SceneManager.LoadScene("Gameplay");
        HostGame.Wait(0.5f);
        Assert.Contains(Enumerable.Range(0, 16), c => TileIDSet.Vegas.EnemyIDMapping.ContainsValue(map.GetTile(c, map.height - 4, 0)));
        // Either enemy tutorial may come first; only one of the two flags is required.
        Assert.True(TutorialChunkData.Instance.DonePigeonTutorial || TutorialChunkData.Instance.DoneSlimeTutorial);
        TestGame.Restart();
        SaveLoadManager.Load();
        Assert.True(TutorialChunkData.Instance.DoneSpikeTutorial);
        Assert.True(TutorialChunkData.Instance.DoneTurretTutorial);
        // The switch door tutorial has not been shown yet, so its flag stays false after the
        // restart.
        Assert.False(TutorialChunkData.Instance.DoneSwitchDoorTutorial);
    }

    [Fact]
    public void ARestartedRunBeginsWithoutCoinsButTheNextRunHasThemAgain()
    {
        play();
        Assert.NotEmpty(Object.FindObjectsOfType<BCoin>());
        Assert.True(HostGame.Tap("Pause"));
        Assert.True(HostGame.Tap("Restart"));
        Assert.True(HostGame.Tap("Confirm"));
        HostGame.Wait(1f);
        Assert.Empty(Object.FindObjectsOfType<BCoin>());
        // A restart clears the coins from the current stage, but the flag stays set so the next
        // run has coins again.
        Assert.True(BLevelGenerator.LoadFirstStageWithCoins);
    }

    [Fact]
    public void AddIdToChunkPlacesNoneWhenAskedForNoneAndTestsTheLastSpot()
    {
        TestGame.Fresh();
        tk2dTileMap chunk = Build.Add<tk2dTileMap>("Chunk");
        chunk.width = 5;
        chunk.height = 2;
        for (int c = 0; c < 5; c++)
        {
            chunk.SetTile(c, 0, Generator.MAIN_LAYER, 0);
        }

        // A chance of 0 must place no coin anywhere in row 1.
        Generator.AddIdToChunk(chunk, Generator.GetEmptySpots(chunk, TileIDSet.Vegas, 0, 0), Generator.IsSpotGoodForCoin, 0f, () => TileIDSet.Vegas.CoinID);
        Assert.DoesNotContain(Enumerable.Range(0, 5), c => chunk.GetTile(c, 1, 0) == TileIDSet.Vegas.CoinID);
        LinkedList<Vector2> last = new LinkedList<Vector2>(new[] { new Vector2(2, 1) });
        // A chance of 1 with a single spot must fill (2, 1) and use up the list of spots.
        Generator.AddIdToChunk(chunk, last, Generator.IsSpotGoodForCoin, 1f, () => TileIDSet.Vegas.CoinID);
        Assert.Equal(TileIDSet.Vegas.CoinID, chunk.GetTile(2, 1, 0));
        Assert.Empty(last);
    }

    [Fact]
    public void TheLevelEndOverlayShowsEveryChoiceAgainAfterARollWithFewerAndClosesForGood()
    {
        play();
        // With no perks unlocked, the overlay shows NoPerks in place of the choices.
        BLevelEndOverlay.LaunchLevelEndOverlay();
        HostGame.Wait(2.5f);
        Assert.False(shown("LevelEndChoice2"));
        Assert.True(shown("NoPerks"));

        foreach (Perk perk in new[] { Perk.FirstAid, Perk.Halo, Perk.Decoy })
        {
            PlayerManager.UnlockPerk(perk);
        }

        // Three unlocked perks fill all three choices. Choosing one and closing must end the
        // level-end state and remove the overlay.
        BLevelEndOverlay.LaunchLevelEndOverlay();
        HostGame.Wait(1f);
        Assert.True(shown("LevelEndChoice1") && shown("LevelEndChoice2") && shown("LevelEndChoice3"));
        Assert.False(shown("NoPerks"));
        Assert.True(HostGame.Tap("LevelEndChoice1"));
        Assert.True(HostGame.Tap("LevelEndClose"));
        HostGame.Wait(1f);
        Assert.False(BLevelEndOverlay.InLevelEnd);
        Assert.False(shown("LevelEndOverlay"));
    }

    [Fact]
    public void NoChunkOpensItsFloorUnderTheGapOfTheChunkAbove()
    {
        for (int seed = 10; seed <= 14; seed++)
        {
            play(0, true, seed, 0.1f);
            tk2dTileMap m = map;
            // Chunk floors repeat every 5 rows starting at row 1. No column from 1 to 14 may be
            // open in both a floor and the floor 5 rows above it.
            for (int y = 1; y + 5 < m.height; y += 5)
            {
                Assert.DoesNotContain(Enumerable.Range(1, 14), c => m.GetTile(c, y, 0) < 0 && m.GetTile(c, y + 5, 0) < 0);
            }
        }
    }

    [Fact]
    public void TurretsStandInBothInnerColumnsAndEachFacesIntoTheLevelStageAfterStage()
    {
        play(0, true, 1, 0.1f);
        BTurretHazard[] turrets = Object.FindObjectsOfType<BTurretHazard>();
        Assert.Contains(turrets, t => t.transform.position.x > 0f);
        // Every turret faces into the level: one left of 0 is mirrored with negative x scale, and
        // one right of 0 is not.
        Assert.All(turrets, t => Assert.Equal(t.transform.position.x < 0f, t.transform.lossyScale.x < 0f));

        // A stage whose only turret stands right, then one whose only turret stands further in on the left.
        foreach (int col in new[] { 14, 3 })
        {
            play(0, false);
            place(TileIDSet.TurretOffset, col);
            HostGame.Wait(0.1f);
            // Column 14 is right of centre and column 3 is left, so only column 3 must give a
            // mirrored turret.
            Assert.Equal(col < 8, onTop<BTurretHazard>().transform.lossyScale.x < 0f);
        }
    }
}
