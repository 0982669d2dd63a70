using System;
using UnityEngine;

/// <summary>
/// A character's progression. Run scores turn into XP (one XP per XPPerScore points); each level needs
/// XPPerLevel times the current level (100 XP at level 1, 200 at level 2 ...). Every level gained grants
/// StatPointsPerLevel stat points, and a point buys one extra pip of a stat, up to MaxAcquiredPerStat per
/// stat. The cap is the level where every pip of every stat can be bought: 1 + 5 stats x 3 pips = 16.
/// PlayerManager owns one per character and saves them with BinaryFormatter.
/// </summary>
[Serializable]
public class AcquiredStats
{
    public const int StartLevel = 1;
    public const int MaxAcquiredPerStat = 3;
    public const int StatPointsPerLevel = 1;
    public const int XPPerLevel = 100;
    public const float XPPerScore = 0.1f;
    public const int MaxLevel = StartLevel + (StatTypeCount * MaxAcquiredPerStat) / StatPointsPerLevel;

    private const int StatTypeCount = 5;

    private int level = StartLevel;
    private int xp = 0;
    private int statPoints = 0;
    private int[] acquired = new int[StatTypeCount];

    /// <summary>
    /// True at the maximum level (the XP bar is shown full and no more XP is gained).
    /// </summary>
    public static bool IsAtLevelCap(int _level)
    {
        return _level >= MaxLevel;
    }

    /// <summary>
    /// Bought pips of the stat (0..MaxAcquiredPerStat).
    /// </summary>
    public int this[StatType _type]
    {
        get { return acquired[indexOf(_type)]; }
    }

    public int Level { get { return level; } }

    /// <summary>
    /// XP gathered toward the next level.
    /// </summary>
    public int XP { get { return xp; } }

    /// <summary>
    /// XP the current level needs in total (the XP bar shows XP / XPTillNextLevel).
    /// </summary>
    public int XPTillNextLevel { get { return XPPerLevel * level; } }

    /// <summary>
    /// Unspent stat points.
    /// </summary>
    public int StatPoints { get { return statPoints; } }

    public int Health { get { return this[StatType.Health]; } }
    public int Strength { get { return this[StatType.Strength]; } }
    public int Speed { get { return this[StatType.Speed]; } }
    public int Attract { get { return this[StatType.Attract]; } }

    /// <summary>
    /// Bought combo pips on the 0..10 scale of BComboMeter (added to BaseStats.Combo).
    /// </summary>
    public float Combo { get { return this[StatType.Combo] * BaseStats.ComboPerPip; } }

    /// <summary>
    /// Adds the XP earned by a run score and levels up as often as it fills (each level grants stat
    /// points; reaching the cap drops the rest). Returns the old XP plus the gain, not wrapped into the new
    /// level, which the results screen divides by the old requirement to animate several fills.
    /// </summary>
    public int IncrementXP(float _score)
    {
        int oldXP = xp;

        if (IsAtLevelCap(level))
        {
            return oldXP;
        }

        int gain = Mathf.Max(0, Mathf.RoundToInt(_score * XPPerScore));

        xp += gain;
        while (!IsAtLevelCap(level) && xp >= XPTillNextLevel)
        {
            xp -= XPTillNextLevel;
            level++;
            statPoints += StatPointsPerLevel;
        }

        if (IsAtLevelCap(level))
        {
            xp = 0;
        }

        return oldXP + gain;
    }

    /// <summary>
    /// Adds one bought pip to the stat (the point was already spent with SpendPoint).
    /// </summary>
    public void IncrementStat(StatType _type)
    {
        int index = indexOf(_type);
        if (acquired[index] < MaxAcquiredPerStat)
        {
            acquired[index]++;
        }
    }

    /// <summary>
    /// Uses up one stat point; never goes below zero.
    /// </summary>
    public void SpendPoint()
    {
        if (statPoints > 0)
        {
            statPoints--;
        }
    }

    /// <summary>
    /// True once every extra pip of the stat is bought.
    /// </summary>
    public bool IsStatMaxed(StatType _type)
    {
        return this[_type] >= MaxAcquiredPerStat;
    }

    private static int indexOf(StatType _type)
    {
        int index = (int)_type;
        if (index < 0 || index >= StatTypeCount)
        {
            throw new ArgumentOutOfRangeException("_type");
        }
        return index;
    }
}
