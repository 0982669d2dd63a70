/// <summary>
/// One upgradable character stat.
/// It is the key of the BaseStats / AcquiredStats indexers; ToString() is the stat row label.
/// </summary>
public enum StatType
{
    Health,
    Strength,
    Speed,
    Combo,
    Attract
}
