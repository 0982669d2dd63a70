using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Level generator. A frame after the scene starts (once BDifficultyManager has its numbers, and at
/// the start of a run once the unlocked warps have been offered) it builds the stage into levelMap:
/// the start chunk, or the tutorial chunk TutorialChunkData still asks for, on top, then
/// baseChunkCount plus BDifficultyManager.ChunkModifier chunks of the current environment, each
/// picked by Weight among those whose gap IsSafe below the one above, then a closed floor. Chunk
/// maps hold ids inside an environment's block; they are copied in with Generator.CurrentIDSet's
/// BaseID added. The Generator helpers then fill the stage (turrets, enemies drawn by
/// BDifficultyManager, brick walls in Hammer chunks when the Hammer can be used, coins, dressing,
/// spikes, secret transitions), the map is built and its collision edges made.
/// A player reaching the closed floor ends the stage: the level-end overlay opens, the level counts
/// up, and when the overlay is done the scene is loaded again for the next stage.
/// Its static state is what the rest of the game reads: the world size of a tile, the level's
/// collision edges (EnvLines, plus the per-wall and per-conveyor edges, which may be null) that the
/// dash sweep tests, and LevelLoaded. Secret rooms swap the edges out and back with
/// StoreLinesForSecret / ResetLinesForSecret.
/// </summary>
public class BLevelGenerator : MonoBehaviour
{
    public static bool LevelLoaded { get; private set; }

    /// <summary>
    /// Whether the first stage of a run gets coins. Cleared on restart so the restarted run does
    /// not begin with coins; set again once a first stage is built.
    /// </summary>
    public static bool LoadFirstStageWithCoins { get; set; } = true;

    /// <summary>
    /// World units per tile.
    /// </summary>
    public static float WorldSpacePerBlock { get; private set; } = 1f;

    public static List<LineSegment> EnvLines { get; private set; } = new List<LineSegment>();
    public static Dictionary<BBreakableWall, List<LineSegment>> BreakableWallLines { get; private set; }
    public static Dictionary<BConveyorBelt, List<LineSegment>> ConveyorBeltsLines { get; private set; }

    private static List<LineSegment> storedEnvLines;
    private static Dictionary<BBreakableWall, List<LineSegment>> storedBreakableWallLines;
    private static Dictionary<BConveyorBelt, List<LineSegment>> storedConveyorBeltsLines;

    [SerializeField] private tk2dTileMap levelMap;
    [SerializeField] private BChunkLabel startChunk;
    [SerializeField] private BChunkLabel[] tutorialChunks;
    [SerializeField] private BChunkLabel[] forestChunks;
    [SerializeField] private BChunkLabel[] beachChunks;
    [SerializeField] private BChunkLabel[] junkyardChunks;
    [SerializeField] private int baseChunkCount = 6;
    [SerializeField] private float coinsPerChunk = 1f;
    [SerializeField] private float turretsPerChunk = 0.25f;

    private bool stageEnded;

    private void Awake()
    {
        LevelLoaded = false;
        EnvLines = new List<LineSegment>();
        BreakableWallLines = null;
        ConveyorBeltsLines = null;
    }

    private IEnumerator Start()
    {
        yield return null;
        yield return StartCoroutine(offerWarp());
        buildStage();
        LevelLoaded = true;
    }

    /// <summary>
    /// At the start of a run (stage 1-1, outside the tutorial) each unlocked warp is offered in turn,
    /// the Junkyard first, with the game stopped; Confirm jumps there before the stage is built.
    /// </summary>
    private IEnumerator offerWarp()
    {
        if (EnvironmentManager.Environment != 0 || EnvironmentManager.Level != 0 || BTutorialManager.InTutorial)
        {
            yield break;
        }

        EnvironmentManager.EnvironmentType[] warps = { EnvironmentManager.EnvironmentType.Junkyard, EnvironmentManager.EnvironmentType.Beach };
        bool[] unlocked = { BLevelProgress.CanWarpToJunkyard, BLevelProgress.CanWarpToBeach };
        for (int i = 0; i < warps.Length && EnvironmentManager.Environment == 0; i++)
        {
            bool answered = false;
            EnvironmentManager.EnvironmentType warp = warps[i];
            if (!unlocked[i] || !BGenericConfirmOverlay.SpawnConfirm("Warp", "Do you want to warp directly to the " + warp + "?", "Warp",
                () => { answered = true; EnvironmentManager.JumpToEnvironment(warp); }, () => answered = true))
            {
                continue;
            }

            Time.timeScale = 0f;
            while (!answered || BGenericConfirmOverlay.Instance.gameObject.activeSelf)
            {
                yield return null;
            }

            Time.timeScale = 1f;
        }
    }

    private void OnDestroy()
    {
        LevelLoaded = false;
    }

    private void Update()
    {
        BPlayerAgent player = PlayerManager.PlayerHandle;
        if (!LevelLoaded || stageEnded || player == null || player.IsDead || SecretRoomManager.InSecretRoom
            || player.transform.position.y > levelMap.transform.position.y + WorldSpacePerBlock)
        {
            return;
        }

        stageEnded = true;
        StartCoroutine(endStage());
    }

    private IEnumerator endStage()
    {
        BCharacterMove.FreezeCharacterMove(true, true);
        BCameraCreepAndFollow.Instance.SetCreep(false);
        BLevelEndOverlay.DoneWithLevelEndOverlay = false;
        BLevelEndOverlay.LaunchLevelEndOverlay();
        EnvironmentManager.IncrementAfterLevel();

        while (BLevelEndOverlay.InLevelEnd && !BLevelEndOverlay.DoneWithLevelEndOverlay)
        {
            yield return null;
        }

        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    private void buildStage()
    {
        TileIDSet ids = TileIDSet.ForEnvironment(EnvironmentManager.Environment);
        Generator.CurrentIDSet = ids;
        BDifficultyManager difficulty = BDifficultyManager.Instance;
        BChunkLabel[] set = EnvironmentManager.IsBeach ? beachChunks : EnvironmentManager.IsJunkyard ? junkyardChunks : forestChunks;

        BChunkLabel top = startChunk;
        foreach (BChunkLabel tutorial in tutorialChunks)
        {
            if (top == startChunk && taughtEnemy(tutorial) == null && !isDone(tutorial) && tutorial.Weight > 0f)
            {
                top = markDone(tutorial);
            }
        }

        List<BChunkLabel> picks = new List<BChunkLabel>();
        int height = 1 + rows(startChunk);
        BChunkLabel.GapLocation gap = startChunk.Gap;
        for (int i = 0; i < baseChunkCount + difficulty.ChunkModifier; i++)
        {
            Dictionary<BChunkLabel, float> weights = new Dictionary<BChunkLabel, float>();
            foreach (BChunkLabel chunk in set)
            {
                if (chunk.IsSafe(gap))
                {
                    weights[chunk] = chunk.Weight;
                }
            }

            BChunkLabel pick = weights.GetWeightedRandomItem();
            picks.Add(pick);
            gap = pick.Gap;
            height += rows(pick);
        }

        int width = startChunk.GetComponent<tk2dTileMap>().width;
        float tile = WorldSpacePerBlock;
        levelMap.width = width;
        levelMap.height = height;
        levelMap.Layers = new tk2dRuntime.TileMap.Layer[0];
        levelMap.transform.position -= Vector3.up * (height - 1) * tile;

        int bodyTop = height - 1 - rows(startChunk);
        int row = bodyTop;
        foreach (BChunkLabel pick in picks)
        {
            row = copy(pick, row, ids);
            if (pick.Prereq == Gear.Hammer && PlayerManager.CanUseGear(Gear.Hammer))
            {
                Generator.AddIdToChunk(levelMap, Generator.GetEmptySpots(levelMap, ids, row + 1, row + rows(pick)), Generator.IsSpotGoodForBreakable, 1f, () => ids.BreakableID);
            }
        }

        for (int x = 0; x < width; x++)
        {
            levelMap.SetTile(x, 0, Generator.MAIN_LAYER, ids.FloorIDs[TileIDSet.SolidStart]);
        }

        copy(top, height - 1, ids);

        LinkedList<Vector2> spots = Generator.GetEmptySpots(levelMap, ids, 1, bodyTop);
        if (TutorialChunkData.Instance.DoneTurretTutorial)
        {
            Generator.AddIdToChunk(levelMap, spots, Generator.IsSpotGoodForTurret, turretsPerChunk * picks.Count, () => ids.TurretID);
        }

        Generator.AddIdToChunk(levelMap, spots, Generator.IsSpotGoodForEnemy, difficulty.EnemyPercent * spots.Count, () => ids.EnemyIDMapping[difficulty.GetEnemyType()]);

        bool firstStage = EnvironmentManager.Environment == 0 && EnvironmentManager.Level == 0;
        if (!firstStage || LoadFirstStageWithCoins)
        {
            Generator.AddIdToChunk(levelMap, spots, Generator.IsSpotGoodForCoin, coinsPerChunk * picks.Count, () => ids.CoinID);
        }

        LoadFirstStageWithCoins |= firstStage;

        Generator.AddDressingToChunk(levelMap, 0, height - 1);
        Generator.RemoveSpikesUnderGaps(levelMap, 0, height - 1);
        if (!TutorialChunkData.Instance.DoneSpikeTutorial)
        {
            Generator.RemoveAllSpikes(levelMap, 1, bodyTop);
        }

        Generator.AddSecretTransition(levelMap, 0, height - 1);

        // An enemy met for the first time gets its tutorial chunk on top, if no other took the place.
        foreach (BChunkLabel tutorial in tutorialChunks)
        {
            EnemyType? enemy = taughtEnemy(tutorial);
            if (top == startChunk && enemy != null && !isDone(tutorial) && hasTile(levelMap, 1, bodyTop, ids.EnemyIDMapping[enemy.Value]))
            {
                top = markDone(tutorial);
                copy(top, height - 1, ids);
            }
        }

        levelMap.Build();
        CreateEnvironmentLines(levelMap);
    }

    private static int rows(BChunkLabel _chunk)
    {
        return _chunk.GetComponent<tk2dTileMap>().height;
    }

    /// <summary>
    /// Copies the chunk's main layer into levelMap with its top row at _top; returns the row below it.
    /// </summary>
    private int copy(BChunkLabel _chunk, int _top, TileIDSet _ids)
    {
        tk2dTileMap chunk = _chunk.GetComponent<tk2dTileMap>();
        int bottom = _top - chunk.height + 1;
        for (int y = 0; y < chunk.height; y++)
        {
            for (int x = 0; x < chunk.width; x++)
            {
                int id = chunk.GetTile(x, y, Generator.MAIN_LAYER);
                levelMap.SetTile(x, bottom + y, Generator.MAIN_LAYER, id == Generator.EmptyID ? id : id + _ids.BaseID);
            }
        }

        return bottom - 1;
    }

    private static bool hasTile(tk2dTileMap _map, int _startRow, int _endRow, int _id)
    {
        for (int y = _startRow; y <= _endRow; y++)
        {
            for (int x = 0; x < _map.width; x++)
            {
                if (_map.GetTile(x, y, Generator.MAIN_LAYER) == _id)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The enemy a tutorial chunk shows (the enemy tile in its map), or null for other tutorials.
    /// </summary>
    private static EnemyType? taughtEnemy(BChunkLabel _tutorial)
    {
        foreach (EnemyType enemy in Utilities.GetValues<EnemyType>())
        {
            if (hasTile(_tutorial.GetComponent<tk2dTileMap>(), 0, rows(_tutorial) - 1, TileIDSet.EnemyStart + (int)enemy))
            {
                return enemy;
            }
        }

        return null;
    }

    /// <summary>
    /// The TutorialChunkData flag of a chunk named "tutorial_X": DoneXTutorial.
    /// </summary>
    private static System.Reflection.FieldInfo flag(BChunkLabel _tutorial)
    {
        return typeof(TutorialChunkData).GetField("Done" + _tutorial.name.Substring(_tutorial.name.IndexOf('_') + 1) + "Tutorial");
    }

    private static bool isDone(BChunkLabel _tutorial)
    {
        return (bool)flag(_tutorial).GetValue(TutorialChunkData.Instance);
    }

    private static BChunkLabel markDone(BChunkLabel _tutorial)
    {
        flag(_tutorial).SetValue(TutorialChunkData.Instance, true);
        SaveLoadManager.Save();
        return _tutorial;
    }

    /// <summary>
    /// Sets the level's edges aside and starts an empty set (entering a secret room).
    /// </summary>
    public static void StoreLinesForSecret()
    {
        storedEnvLines = EnvLines;
        storedBreakableWallLines = BreakableWallLines;
        storedConveyorBeltsLines = ConveyorBeltsLines;

        EnvLines = new List<LineSegment>();
        BreakableWallLines = null;
        ConveyorBeltsLines = null;
    }

    /// <summary>
    /// Puts back the edges set aside by StoreLinesForSecret (leaving a secret room).
    /// </summary>
    public static void ResetLinesForSecret()
    {
        EnvLines = storedEnvLines ?? new List<LineSegment>();
        BreakableWallLines = storedBreakableWallLines;
        ConveyorBeltsLines = storedConveyorBeltsLines;

        storedEnvLines = null;
        storedBreakableWallLines = null;
        storedConveyorBeltsLines = null;
    }

    /// <summary>
    /// Replaces the level's edges with those of _map: in EnvLines one edge for each side of a solid
    /// tile (as the map's data marks them) that does not touch another solid tile; in
    /// BreakableWallLines and ConveyorBeltsLines the outline of each wall and belt the map placed.
    /// Tile (x, y) is centred at the map's position plus (x * tileSize.x, y * tileSize.y).
    /// </summary>
    public static void CreateEnvironmentLines(tk2dTileMap _map)
    {
        List<LineSegment> lines = new List<LineSegment>();
        EnvLines = lines;
        BreakableWallLines = new Dictionary<BBreakableWall, List<LineSegment>>();
        ConveyorBeltsLines = new Dictionary<BConveyorBelt, List<LineSegment>>();

        if (_map == null)
        {
            return;
        }

        Vector3 tileSize = _map.data != null ? _map.data.tileSize : new Vector3(WorldSpacePerBlock, WorldSpacePerBlock, 0f);
        Vector3 origin = _map.transform.position;
        float halfX = tileSize.x * 0.5f;
        float halfY = tileSize.y * 0.5f;

        for (int y = 0; y < _map.height; y++)
        {
            for (int x = 0; x < _map.width; x++)
            {
                if (!isSolid(_map, x, y))
                {
                    continue;
                }

                Vector3 center = origin + new Vector3(x * tileSize.x, y * tileSize.y, 0f);
                Vector3 bottomLeft = center + new Vector3(-halfX, -halfY, 0f);
                Vector3 bottomRight = center + new Vector3(halfX, -halfY, 0f);
                Vector3 topLeft = center + new Vector3(-halfX, halfY, 0f);
                Vector3 topRight = center + new Vector3(halfX, halfY, 0f);

                if (!isSolid(_map, x - 1, y))
                {
                    lines.Add(new LineSegment(bottomLeft, topLeft));
                }

                if (!isSolid(_map, x + 1, y))
                {
                    lines.Add(new LineSegment(bottomRight, topRight));
                }

                if (!isSolid(_map, x, y - 1))
                {
                    lines.Add(new LineSegment(bottomLeft, bottomRight));
                }

                if (!isSolid(_map, x, y + 1))
                {
                    lines.Add(new LineSegment(topLeft, topRight));
                }
            }
        }

        if (_map.renderData != null)
        {
            foreach (BBreakableWall wall in _map.renderData.GetComponentsInChildren<BBreakableWall>())
            {
                BreakableWallLines[wall] = outline(wall.transform.position, tileSize);
            }

            foreach (BConveyorBelt belt in _map.renderData.GetComponentsInChildren<BConveyorBelt>())
            {
                ConveyorBeltsLines[belt] = outline(belt.transform.position, tileSize);
            }
        }
    }

    private static List<LineSegment> outline(Vector3 _center, Vector3 _size)
    {
        Vector3 min = _center - _size * 0.5f;
        Vector3 max = _center + _size * 0.5f;
        Vector3 topLeft = new Vector3(min.x, max.y, 0f);
        Vector3 bottomRight = new Vector3(max.x, min.y, 0f);
        return new List<LineSegment> { new LineSegment(min, topLeft), new LineSegment(topLeft, max), new LineSegment(max, bottomRight), new LineSegment(bottomRight, min) };
    }

    /// <summary>
    /// Solid as the map's data says (the tiles that get a collider); without data every non-empty
    /// tile is.
    /// </summary>
    private static bool isSolid(tk2dTileMap _map, int _x, int _y)
    {
        if (_x < 0 || _x >= _map.width || _y < 0 || _y >= _map.height)
        {
            return false;
        }

        int tile = _map.GetTile(_x, _y, Generator.MAIN_LAYER);
        bool[] solid = _map.data != null ? _map.data.solidTiles : null;
        return solid == null ? tile != Generator.EmptyID : tile >= 0 && tile < solid.Length && solid[tile];
    }
}
