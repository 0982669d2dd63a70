// The character stats (game enum): key of the BaseStats / AcquiredStats indexers; ToString() is the stat row label.

/// <summary>
/// One upgradable character stat.
/// </summary>
public enum StatType
{
    Health,
    Strength,
    Speed,
    Combo,
    Attract
}
