/// <summary>
/// Enemy kinds that the level generator can place.
/// KaratePigeon and SlimePile are named by Generator; the others are the enemies the tutorial
/// flags of TutorialChunkData name. The kinds are the keys of TileIDSet.EnemyIDMapping and of the
/// difficulty weights.
/// </summary>
public enum EnemyType
{
    KaratePigeon = 0,
    SlimePile = 1,
    Ghost = 2,
    Robit = 3,
    Copter = 4,
    Bughead = 5
}
