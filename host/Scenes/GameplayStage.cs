// The stage parts of the Gameplay scene: the level generator, its chunks, tiles, enemies and secret rooms.
// Chunk and room layouts are text grids in src/Resources/Chunks ("Chunks/<file>"): a header line
// ":name [gap] [gear] [switch] [conveyor] [weight]" then the rows, top first, one character a tile.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Builds the stage of the Gameplay scene from text layouts. On the first AddTo call it makes one
/// shared tile set. It also turns each environment layout file into chunk prefabs that carry a
/// BChunkLabel, and registers each secret room as a prefab under its own path; later calls reuse
/// the static data and chunks. Every call then adds the difficulty manager, the background
/// switcher, a level tile map on the shared tile set, and a level generator wired to the start,
/// tutorial and environment chunks. Layout characters map through the tiles table to ids inside one
/// environment block, and tileData repeats the same solidity and prefabs in all three blocks.
/// </summary>
public static class GameplayStage
{
    /// <summary>
    /// These are offsets inside an environment block for the conveyor, gear pickup and station.
    /// Both the tiles table and tileData's prefab table read them, so a layout character and its
    /// prefab land on the same id.
    /// </summary>
    private const int conveyorOffset = 35;
    private const int gearOffset = 36;
    private const int stationOffset = 37;

    /// <summary>
    /// Layout character -> tile id inside an environment's block (see TileIDSet); '.' is empty.
    /// </summary>
    private static readonly Dictionary<char, int> tiles = new Dictionary<char, int>
    {
        { '=', TileIDSet.FlatFloorStart }, { '#', TileIDSet.SolidStart }, { '^', TileIDSet.SpikeStart },
        { 'O', TileIDSet.TransporterOffset }, { 'T', TileIDSet.TurretOffset }, { 'W', TileIDSet.BreakableOffset },
        { 'D', TileIDSet.SwitchOffset }, { 'c', TileIDSet.CoinOffset }, { '>', conveyorOffset }, { 'G', gearOffset }, { 'H', stationOffset },
        { 'p', TileIDSet.EnemyStart + (int)EnemyType.KaratePigeon }, { 's', TileIDSet.EnemyStart + (int)EnemyType.SlimePile },
        { 'g', TileIDSet.EnemyStart + (int)EnemyType.Ghost }, { 'r', TileIDSet.EnemyStart + (int)EnemyType.Robit },
        { 'h', TileIDSet.EnemyStart + (int)EnemyType.Copter }, { 'b', TileIDSet.EnemyStart + (int)EnemyType.Bughead },
    };

    /// <summary>
    /// These are filled by the first AddTo and then shared. data is the tile set that every chunk,
    /// room and level map uses; chunks holds each chunk prefab's label, keyed by layout file name
    /// and kept in file order.
    /// </summary>
    private static tk2dTileMapData data;
    private static Dictionary<string, BChunkLabel[]> chunks;

    /// <summary>
    /// Adds the stage objects to the Gameplay scene.
    /// </summary>
    public static void AddTo(Transform _root)
    {
        // A null tile set marks the first call. data is filled before any chunk is made, because
        // chunk() assigns it to every chunk map.
        if (data == null)
        {
            data = tileData();
            // Each environment file becomes an array of labels in the order its chunks appear. The
            // Tutorial array's first entry becomes the start chunk below, so chunk order inside
            // that file matters.
            chunks = new[] { "Tutorial", "Forest", "Beach", "Junkyard" }.ToDictionary(f => f, f => parse(f).Select(c => Engine.CreatePrefab(() => chunk(c, false)).GetComponent<BChunkLabel>()).ToArray());
            // Secret rooms are registered by path, with the header minus its colon as the path
            // tail. For example, ':Room1' gives 'Prefabs/Chunks/Secret/Room1'; any further header
            // tokens would stay in the path.
            foreach (string[] room in parse("Secret"))
            {
                Engine.RegisterPrefab("Prefabs/Chunks/Secret/" + room[0].Substring(1), () => chunk(room, true));
            }
        }

        // The curve is linear, mapping 0 to 0 and 1 to 1.
        Build.Set(Build.Add<BDifficultyManager>("DifficultyManager", _root), "difficultyCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        BEnvironmentSwitcher background = Build.Add<BEnvironmentSwitcher>("Background", _root);
        Build.Set(background, "normalBackground", Build.Go("LevelBackground", background.transform));
        Build.Set(background, "secretBackground", Build.Go("SecretBackground", background.transform, false));

        tk2dTileMap map = Build.Add<tk2dTileMap>("LevelMap", _root);
        map.data = data;
        map.transform.position = new Vector3(-7.5f, -0.5f, 0f);
        BLevelGenerator generator = Build.Add<BLevelGenerator>("LevelGenerator", _root);
        Build.Set(generator, "levelMap", map);
        // The first Tutorial chunk is the start chunk, and Skip(1) keeps it out of tutorialChunks.
        Build.Set(generator, "startChunk", chunks["Tutorial"][0]);
        Build.Set(generator, "tutorialChunks", chunks["Tutorial"].Skip(1).ToArray());
        Build.Set(generator, "forestChunks", chunks["Forest"]);
        Build.Set(generator, "beachChunks", chunks["Beach"]);
        Build.Set(generator, "junkyardChunks", chunks["Junkyard"]);
    }

    /// <summary>
    /// The chunks of a layout file: each the header line followed by its rows.
    /// </summary>
    private static List<string[]> parse(string _file)
    {
        List<string[]> result = new List<string[]>();
        // Splitting on '\n' and trimming a trailing '\r' makes CRLF and LF files parse the same.
        // Empty lines are dropped, so blank lines may sit anywhere between rows.
        foreach (string line in Resources.Load<TextAsset>("Chunks/" + _file).text.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0))
        {
            // A ':' line opens a new chunk whose element 0 is the header. Every other line is a
            // row appended to the latest chunk, so ':A 0.5', '..#', '###' gives {':A 0.5', '..#',
            // '###'}.
            if (line[0] == ':')
            {
                result.Add(new[] { line });
            }
            else
            {
                // Append builds a new array each time, which keeps the rows in file order, top row
                // first.
                result[result.Count - 1] = result[result.Count - 1].Append(line).ToArray();
            }
        }

        return result;
    }

    /// <summary>
    /// A chunk prefab (tile map plus BChunkLabel from the header), or a built secret room.
    /// </summary>
    private static GameObject chunk(string[] _layout, bool _room)
    {
        // The header is split on spaces with repeated spaces ignored. Token 0 names the object,
        // and the rest are read as label settings below.
        string[] header = _layout[0].Substring(1).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        GameObject go = Build.Go(header[0]);
        tk2dTileMap map = go.AddComponent<tk2dTileMap>();
        map.data = data;
        // Width comes from the first row only, and height is the number of rows after the header.
        map.width = _layout[1].Length;
        map.height = _layout.Length - 1;
        for (int y = 0; y < map.height; y++)
        {
            for (int x = 0; x < map.width; x++)
            {
                // Rows are stored top first, but tile y counts up from the bottom. With 3 rows,
                // y=0 reads _layout[3] and y=2 reads _layout[1].
                char c = _layout[map.height - y][x];
                // Any character other than '.' must be a key of tiles, or the lookup throws
                // KeyNotFoundException.
                if (c != '.')
                {
                    map.SetTile(x, y, Generator.MAIN_LAYER, tiles[c]);
                }
            }
        }

        // map.Build() is called only for rooms, which also get no BChunkLabel; chunk prefabs are
        // returned unbuilt and labelled.
        if (_room)
        {
            map.Build();
            return go;
        }

        BChunkLabel label = go.AddComponent<BChunkLabel>();
        // Each token is tried in turn as a gap location, then a gear, then the words switch or
        // conveyor; anything else is parsed as the weight in invariant culture. Enum.TryParse also
        // accepts integer text, so '2' becomes a gap location while '2.0' reaches the weight.
        foreach (string token in header.Skip(1))
        {
            if (Enum.TryParse(token, out BChunkLabel.GapLocation gap))
            {
                Build.Set(label, "gap", gap);
            }
            else if (Enum.TryParse(token, out Gear gear))
            {
                Build.Set(label, "prerequisiteGear", gear);
            }
            else if (token == "switch" || token == "conveyor")
            {
                Build.Set(label, token == "switch" ? "switchDoor" : "conveyorBelt", true);
            }
            else
            {
                Build.Set(label, "weight", float.Parse(token, CultureInfo.InvariantCulture));
            }
        }

        return go;
    }

    /// <summary>
    /// The tile set of all three environments: floor and wall tiles and doors are solid; spikes,
    /// objects and enemies are tile prefabs.
    /// </summary>
    private static tk2dTileMapData tileData()
    {
        // The tile set holds three environment blocks of IDsPerEnvironment ids each. A tile's id
        // is its block start plus the offset used in the tiles table.
        tk2dTileMapData tileSet = ScriptableObject.CreateInstance<tk2dTileMapData>();
        tileSet.solidTiles = new bool[3 * TileIDSet.IDsPerEnvironment];
        tileSet.tilePrefabs = new GameObject[tileSet.solidTiles.Length];
        // This prefab table is keyed by offset within a block, and the same prefab objects are
        // entered into all three blocks below.
        Dictionary<int, GameObject> prefabs = new Dictionary<int, GameObject>
        {
            { TileIDSet.TransporterOffset, Engine.CreatePrefab(transporter) },
            { TileIDSet.TurretOffset, Engine.CreatePrefab(turret) },
            { TileIDSet.BreakableOffset, Engine.CreatePrefab(() => wall("BrickWall", true)) },
            { TileIDSet.SwitchOffset, Engine.CreatePrefab(() => wall("SwitchDoor", false)) },
            { TileIDSet.CoinOffset, Engine.CreatePrefab(() => trigger<BCoin>("Coin", 0.6f)) },
            { conveyorOffset, Engine.CreatePrefab(() => Build.Add<BConveyorBelt>("Conveyor").gameObject.AddComponent<BoxCollider2D>().gameObject) },
            { gearOffset, Engine.CreatePrefab(() => trigger<BGearPickup>("GearPickup", 0.8f)) },
            { stationOffset, Engine.CreatePrefab(() => trigger<BStation>("Station", 1f)) },
        };

        // One spike prefab is shared by every id from SpikeStart through SpikeCapOffset inclusive.
        GameObject spikes = Engine.CreatePrefab(() => Build.Add<BSpikeHazard>("Spikes").gameObject.AddComponent<BoxCollider2D>().gameObject);
        for (int i = TileIDSet.SpikeStart; i <= TileIDSet.SpikeCapOffset; i++)
        {
            prefabs[i] = spikes;
        }

        // Enemy prefabs sit at EnemyStart plus the enum value, which are the same ids the
        // lowercase layout characters map to.
        foreach (EnemyType type in Utilities.GetValues<EnemyType>())
        {
            prefabs[TileIDSet.EnemyStart + (int)type] = Engine.CreatePrefab(() => enemy(type));
        }

        // block takes the values 0, IDsPerEnvironment and 2 × IDsPerEnvironment. In each block,
        // the first FlatFloorCount + SolidCount ids are marked solid.
        for (int block = 0; block < tileSet.solidTiles.Length; block += TileIDSet.IDsPerEnvironment)
        {
            for (int i = 0; i < TileIDSet.FlatFloorCount + TileIDSet.SolidCount; i++)
            {
                tileSet.solidTiles[block + i] = true;
            }

            // Transporter tiles are marked solid and also carry the transporter prefab.
            tileSet.solidTiles[block + TileIDSet.TransporterOffset] = true;
            // Each prefab goes to block + offset, so a given offset has the same prefab in every
            // environment.
            foreach (KeyValuePair<int, GameObject> prefab in prefabs)
            {
                tileSet.tilePrefabs[block + prefab.Key] = prefab.Value;
            }
        }

        return tileSet;
    }

    /// <summary>
    /// A pickup on the layer only the player's touch counts on, with a trigger of _size.
    /// </summary>
    private static GameObject trigger<T>(string _name, float _size) where T : Component
    {
        GameObject go = Build.Add<T>(_name).gameObject;
        go.layer = LayerMask.NameToLayer("OnlyHitPlayer");
        // The box is _size by _size and is a trigger, so it reports overlaps without blocking
        // movement.
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(_size, _size);
        box.isTrigger = true;
        return go;
    }

    private static GameObject transporter()
    {
        GameObject go = Build.Go("Transporter");
        // The door trigger starts at 1 by 1 and is then widened to 1.5 by 1 through the first
        // BoxCollider2D found under go.
        trigger<BSecretRoomTransporter>("Door", 1f).transform.SetParent(go.transform, false);
        go.GetComponentInChildren<BoxCollider2D>().size = new Vector2(1.5f, 1f);
        // The arrow sits 1.5 units above the door's origin.
        Build.Add<BSecretRoomArrow>("Arrow", go.transform).transform.localPosition = new Vector3(0f, 1.5f, 0f);
        return go;
    }

    private static GameObject turret()
    {
        GameObject go = Build.Go("Turret");
        SkeletonAnimation anim = Build.Add<SkeletonAnimation>("TurretHazard", go.transform);
        // The animation setup uses parallel arrays: Idle and Attack each have duration 1, and
        // Attack raises BulletStart at 0.5.
        anim.animationNames = new[] { "Idle", "Attack" };
        anim.animationDurations = new[] { 1f, 1f };
        anim.eventAnimations = new[] { "Attack" };
        anim.eventNames = new[] { "BulletStart" };
        anim.eventTimes = new[] { 0.5f };
        anim.gameObject.AddComponent<MeshRenderer>();
        BoxCollider2D box = anim.gameObject.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.8f, 0.8f);
        box.isTrigger = true;
        // The hazard's spawn location is the Muzzle child, placed 0.7 to the left of the turret in
        // local space.
        BTurretHazard hazard = anim.gameObject.AddComponent<BTurretHazard>();
        Transform muzzle = Build.Go("Muzzle", anim.transform).transform;
        muzzle.localPosition = new Vector3(-0.7f, 0f, 0f);
        Build.Set(hazard, "spawnLoc", muzzle);
        Build.Set(hazard, "windupSound", Build.Clip("turret_windup"));
        Build.Set(hazard, "shootSound", Build.Clip("turret_shot"));
        return go;
    }

    /// <summary>
    /// A one-tile wall: a solid box and, a little wider, the trigger the dash breaks it through.
    /// </summary>
    private static GameObject wall(string _name, bool _needsHammer)
    {
        // trigger() gives a 0.9 trigger box on the OnlyHitPlayer layer. Widening it to 1.3 by 0.9
        // makes it reach 0.2 further on each side than its height.
        GameObject go = trigger<BBreakableWall>(_name, 0.9f);
        go.GetComponent<BoxCollider2D>().size = new Vector2(1.3f, 0.9f);
        // The brick wall passes true and the switch door passes false, according to the prefab
        // table.
        Build.Set(go.GetComponent<BBreakableWall>(), "needsHammer", _needsHammer);
        // The blocking collider is a separate child, so the wall has both a solid box and the
        // wider trigger.
        Build.Add<BoxCollider2D>("Solid", go.transform);
        return go;
    }

    private static GameObject enemy(EnemyType _type)
    {
        GameObject go = Build.Go(_type.ToString());
        go.layer = LayerMask.NameToLayer("Enemy");
        // Ghost and Copter get zero gravity; every other type falls with gravity scale 1.
        bool flying = _type == EnemyType.Ghost || _type == EnemyType.Copter;
        Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
        rb.gravityScale = flying ? 0f : 1f;
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        // SlimePile is the only type that gets its own agent subclass.
        BBaseEnemyAgent agent = _type == EnemyType.SlimePile ? go.AddComponent<BSlimePileAgent>() : go.AddComponent<BBaseEnemyAgent>();
        // health and speed are indexed by the enum value of _type, so entry n belongs to the
        // EnemyType whose value is n. For example, the type with value 3 gets health 2 and speed
        // 1.5.
        int[] health = { 1, 1, 1, 2, 1, 3 };
        float[] speed = { 2f, 0f, 1f, 1.5f, 2f, 1f };
        Build.Set(agent, "health", health[(int)_type]);
        Build.Set(agent, "moveSpeed", speed[(int)_type]);
        return go;
    }
}
