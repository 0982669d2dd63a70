using System.Collections.Generic;

/// <summary>
/// Tile ids of one environment's tile set. Each environment owns a block of 100 ids, so no id is shared
/// between environments: Vegas 0-99, Beach 100-199, Junkyard 200-299. Inside a block (B = block start):
///   B+0  .. B+3   flat floor tiles (walkable top surface; spawn spots, spike replacement)
///   B+4  .. B+9   other solid ground tiles (edges, corners, fill); FloorIDs = B+0 .. B+9
///   B+10 .. B+12  spike tiles, B+13 the spike-run end cap
///   B+20 .. B+23  dressing placed above solid rows, B+24 .. B+27 dressing hanging below (dressing layer)
///   B+30 secret room transporter, B+31 turret, B+32 breakable, B+33 switch, B+34 coin
///   B+40 + (int)EnemyType  enemy spawn tiles (B+40 KaratePigeon .. B+45 Bughead)
/// Generator.EmptyID (-1) is the empty cell.
/// Generator reads it through Generator.CurrentIDSet.
/// </summary>
public class TileIDSet
{
    public const int IDsPerEnvironment = 100;

    public const int FlatFloorStart = 0;
    public const int FlatFloorCount = 4;
    public const int SolidStart = 4;
    public const int SolidCount = 6;
    public const int SpikeStart = 10;
    public const int SpikeCount = 3;
    public const int SpikeCapOffset = 13;
    public const int UpDressingStart = 20;
    public const int DownDressingStart = 24;
    public const int DressingCount = 4;
    public const int TransporterOffset = 30;
    public const int TurretOffset = 31;
    public const int BreakableOffset = 32;
    public const int SwitchOffset = 33;
    public const int CoinOffset = 34;
    public const int EnemyStart = 40;

    public static readonly TileIDSet Vegas = new TileIDSet(0 * IDsPerEnvironment);
    public static readonly TileIDSet Beach = new TileIDSet(1 * IDsPerEnvironment);
    public static readonly TileIDSet Junkyard = new TileIDSet(2 * IDsPerEnvironment);

    public readonly int[] FloorIDs;
    public readonly int[] FlatFloorIDs;
    public readonly int[] UpDressingIDs;
    public readonly int[] DownDressingIDs;
    public readonly int[] SpikeIDs;
    public readonly int SpikeCapID;
    public readonly int SecretRoomTransporterID;
    public readonly int TurretID;
    public readonly int BreakableID;
    public readonly int SwitchID;
    public readonly int CoinID;
    public readonly Dictionary<EnemyType, int> EnemyIDMapping;

    /// <summary>
    /// First id of this set's block.
    /// </summary>
    public readonly int BaseID;

    /// <summary>
    /// Builds the set whose block starts at _baseId, laid out as the class comment describes.
    /// </summary>
    public TileIDSet(int _baseId)
    {
        BaseID = _baseId;

        FlatFloorIDs = range(_baseId + FlatFloorStart, FlatFloorCount);
        FloorIDs = range(_baseId + FlatFloorStart, FlatFloorCount + SolidCount);
        SpikeIDs = range(_baseId + SpikeStart, SpikeCount);
        SpikeCapID = _baseId + SpikeCapOffset;
        UpDressingIDs = range(_baseId + UpDressingStart, DressingCount);
        DownDressingIDs = range(_baseId + DownDressingStart, DressingCount);
        SecretRoomTransporterID = _baseId + TransporterOffset;
        TurretID = _baseId + TurretOffset;
        BreakableID = _baseId + BreakableOffset;
        SwitchID = _baseId + SwitchOffset;
        CoinID = _baseId + CoinOffset;

        EnemyIDMapping = new Dictionary<EnemyType, int>();
        foreach (EnemyType enemy in Utilities.GetValues<EnemyType>())
        {
            EnemyIDMapping.Add(enemy, _baseId + EnemyStart + (int)enemy);
        }
    }

    /// <summary>
    /// The set of an environment index as EnvironmentManager counts them (0 Vegas/Forest, 1 Beach,
    /// 2 Junkyard; later loops wrap around).
    /// </summary>
    public static TileIDSet ForEnvironment(int _environment)
    {
        switch (((_environment % 3) + 3) % 3)
        {
            case 1:
                return Beach;
            case 2:
                return Junkyard;
            default:
                return Vegas;
        }
    }

    private static int[] range(int _start, int _count)
    {
        int[] ids = new int[_count];
        for (int i = 0; i < _count; i++)
        {
            ids[i] = _start + i;
        }
        return ids;
    }
}
