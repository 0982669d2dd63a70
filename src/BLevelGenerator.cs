// BLevelGenerator: the level generator's scene component and its static level state (collision lines, flags).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level generator. Its static state is what the rest of the game reads: the world size of a tile,
/// the level's collision edges (EnvLines, plus the per-wall and per-conveyor edges, which may be
/// null) that the dash sweep tests, and LevelLoaded. On Start the component makes the edges of the
/// tile map it is given (if any) and marks the level loaded. Secret rooms swap the edges out and
/// back with StoreLinesForSecret / ResetLinesForSecret.
/// </summary>
public class BLevelGenerator : MonoBehaviour
{
    public static bool LevelLoaded { get; private set; }

    /// <summary>
    /// Cleared on restart so the restarted run does not begin with coins.
    /// </summary>
    public static bool LoadFirstStageWithCoins { get; set; }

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

    private void Awake()
    {
        LevelLoaded = false;
        EnvLines = new List<LineSegment>();
        BreakableWallLines = null;
        ConveyorBeltsLines = null;
    }

    private void Start()
    {
        if (levelMap != null)
        {
            CreateEnvironmentLines(levelMap);
        }

        LevelLoaded = true;
    }

    private void OnDestroy()
    {
        LevelLoaded = false;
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
    /// Replaces EnvLines with the outline of _map's solid tiles on the main layer: one edge for
    /// each side of a solid tile that does not touch another solid tile. Tile (x, y) is centred at
    /// the map's position plus (x * tileSize.x, y * tileSize.y). Every non-empty tile counts as
    /// solid except the current environment's object tiles (transporter, turret, breakable,
    /// dressing, enemy spawns).
    /// </summary>
    public static void CreateEnvironmentLines(tk2dTileMap _map)
    {
        List<LineSegment> lines = new List<LineSegment>();
        EnvLines = lines;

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
    }

    private static bool isSolid(tk2dTileMap _map, int _x, int _y)
    {
        if (_x < 0 || _x >= _map.width || _y < 0 || _y >= _map.height)
        {
            return false;
        }

        int tile = _map.GetTile(_x, _y, Generator.MAIN_LAYER);
        if (tile == Generator.EmptyID)
        {
            return false;
        }

        // Tiles that stand for objects (doors, turrets, breakables, enemies, dressing) are not
        // walls; breakable walls have their own edges.
        TileIDSet ids = Generator.CurrentIDSet;
        if (ids == null)
        {
            return true;
        }

        return tile != ids.SecretRoomTransporterID
            && tile != ids.TurretID
            && tile != ids.BreakableID
            && System.Array.IndexOf(ids.UpDressingIDs, tile) < 0
            && System.Array.IndexOf(ids.DownDressingIDs, tile) < 0
            && !ids.EnemyIDMapping.ContainsValue(tile);
    }
}
