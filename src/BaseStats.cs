using System;

/// <summary>
/// Fixed base stats, counted in pips like the stat rows of the character select screen: each stat has
/// 0 to MaxPips base pips, and a character can buy AcquiredStats.MaxAcquiredPerStat more on top.
/// Health pips are hearts, Strength pips are damage per hit, Speed and Attract pips are bonus steps that
/// the player agent turns into run speed and coin pull range. Combo is the same pips on the 0..10 scale
/// that BComboMeter's formulas use.
/// They are the designed stats of a character or enemy (the Stats of each character's class in
/// DesignValues, and DesignValues.Slime.Stats).
/// </summary>
public class BaseStats
{
    /// <summary>
    /// Most base pips a stat row has (the select screen draws the base pips, then three extra slots).
    /// </summary>
    public const int MaxPips = 4;

    /// <summary>
    /// Combo scale per pip: a stat with every base and bought pip (4 + 3 = 7) reaches 10, the top of the
    /// combo meter's 0..10 scale.
    /// </summary>
    public const float ComboPerPip = 10f / (MaxPips + AcquiredStats.MaxAcquiredPerStat);

    private readonly int[] pips;

    public BaseStats(int _health, int _strength, int _speed, int _combo, int _attract)
    {
        pips = new int[] { _health, _strength, _speed, _combo, _attract };
    }

    /// <summary>
    /// Base pip count of the stat.
    /// </summary>
    public int this[StatType _type]
    {
        get
        {
            int index = (int)_type;
            if (index < 0 || index >= pips.Length)
            {
                throw new ArgumentOutOfRangeException("_type");
            }
            return pips[index];
        }
    }

    /// <summary>
    /// Hearts at the start of a run before bought upgrades.
    /// </summary>
    public int Health { get { return this[StatType.Health]; } }

    /// <summary>
    /// Damage dealt per hit (dash for characters, projectile for enemies).
    /// </summary>
    public int Strength { get { return this[StatType.Strength]; } }

    /// <summary>
    /// Run speed pips.
    /// </summary>
    public int Speed { get { return this[StatType.Speed]; } }

    /// <summary>
    /// Combo stat on the 0..10 scale of BComboMeter.
    /// </summary>
    public float Combo { get { return this[StatType.Combo] * ComboPerPip; } }

    /// <summary>
    /// Coin pull range pips.
    /// </summary>
    public int Attract { get { return this[StatType.Attract]; } }
}
