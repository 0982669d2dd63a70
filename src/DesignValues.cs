using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Design values. Numbers follow what the code and the shop texts say where they say anything (gear
/// breaks after 3 uses, per the shop's gear tab text); the rest are tuning choices documented inline.
/// The values are grouped by system in nested static classes.
/// </summary>
public static class DesignValues
{
    /// <summary>
    /// Difficulty ramp. Stage data is per environment (Vegas, Beach, Junkyard); environments past the last
    /// entry reuse it with BDifficultyManager's curve. Progression runs 0..1 over the three stages of an
    /// environment.
    /// </summary>
    public static class Difficulty
    {
        /// <summary>
        /// Switch-door chunks may appear from the third stage of the first environment (stage 1-3).
        /// </summary>
        public static readonly EnvironmentPair FirstSwitchDoor = new EnvironmentPair(0, 2);

        /// <summary>
        /// Conveyor-belt chunks may appear from the second stage of the second environment (stage 2-2).
        /// </summary>
        public static readonly EnvironmentPair FirstConveyorBelt = new EnvironmentPair(1, 1);

        public static readonly DifficultyStageData[] DifficultyStages = new DifficultyStageData[]
        {
            // Vegas: pigeons and slimes, ghosts join over the environment.
            new DifficultyStageData(
                new RangedValue(0.15f, 0.25f),
                new RangedValue(1.0f, 1.1f),
                new RangedValue(0, 1),
                new Dictionary<EnemyType, IRangeValue>
                {
                    { EnemyType.KaratePigeon, new RangedValue(1.0f, 0.8f) },
                    { EnemyType.SlimePile, new RangedValue(0.6f, 0.8f) },
                    { EnemyType.Ghost, new RangedValueMany(0f, 0.2f, 0.4f) },
                }),
            // Beach: robits from the start, copters join over the environment.
            new DifficultyStageData(
                new RangedValue(0.25f, 0.35f),
                new RangedValue(1.1f, 1.25f),
                new RangedValue(1, 2),
                new Dictionary<EnemyType, IRangeValue>
                {
                    { EnemyType.KaratePigeon, new RangedValue(0.6f, 0.5f) },
                    { EnemyType.SlimePile, new RangedValue(0.6f, 0.5f) },
                    { EnemyType.Ghost, new RangedValue(0.5f, 0.5f) },
                    { EnemyType.Robit, new RangedValue(0.4f, 0.7f) },
                    { EnemyType.Copter, new RangedValueMany(0f, 0.3f, 0.5f) },
                }),
            // Junkyard (and every later loop): all enemies, bugheads join over the environment.
            new DifficultyStageData(
                new RangedValue(0.3f, 0.5f),
                new RangedValue(1.2f, 1.5f),
                new RangedValue(2, 4),
                new Dictionary<EnemyType, IRangeValue>
                {
                    { EnemyType.KaratePigeon, new RangedValue(0.5f, 0.5f) },
                    { EnemyType.SlimePile, new RangedValue(0.5f, 0.5f) },
                    { EnemyType.Ghost, new RangedValue(0.5f, 0.5f) },
                    { EnemyType.Robit, new RangedValue(0.6f, 0.6f) },
                    { EnemyType.Copter, new RangedValue(0.6f, 0.6f) },
                    { EnemyType.Bughead, new RangedValue(0.3f, 0.8f) },
                }),
        };
    }

    public static class PerkValues
    {
        /// <summary>
        /// Combo-rama adds a flat 0.20 to the enemy percent (instead of multiplying it by 1.2).
        /// </summary>
        public static readonly bool QuidProQuoUsesFlatIncrease = true;

        /// <summary>
        /// Coins a destroyed turret drops with Hack: 2 to 4.
        /// </summary>
        public static readonly RandomRangedValue HackCoinDrop = new RandomRangedValue(2, 4);

        /// <summary>
        /// Sneak Attack's bonus damage to an enemy that has not seen the player yet.
        /// </summary>
        public static readonly float SneakAttackBonus = 0.15f;

        /// <summary>
        /// Quick Reflexes' bonus damage while in reflex mode.
        /// </summary>
        public static readonly float QuickReflexesBonus = 0.2f;

        /// <summary>
        /// Healthcare's chance that a coin gives a heart back.
        /// </summary>
        public static readonly float HealthcareHealChance = 0.03f;

        /// <summary>
        /// Fangs' chance that a defeated enemy gives a heart back.
        /// </summary>
        public static readonly float FangsHealChance = 0.05f;

        /// <summary>
        /// Lifeblood regenerates a heart every this many seconds of the run.
        /// </summary>
        public static readonly float HealthRegenTime = 100f;

        /// <summary>
        /// Seconds an enemy stays frozen after a Stun Dash over its head.
        /// </summary>
        public static readonly float StunDashTime = 2f;

        /// <summary>
        /// Seconds of invulnerability after damage with Regroup (1 without).
        /// </summary>
        public static readonly float RegroupInvulnerableTime = 2f;
    }

    public static class Gears
    {
        /// <summary>
        /// Uses per repair ("you'll have to repair them after 3 uses").
        /// </summary>
        public static readonly Dictionary<Gear, int> Strengths = new Dictionary<Gear, int>
        {
            { Gear.None, 0 },
            { Gear.Wings, 3 },
            { Gear.IceWand, 3 },
            { Gear.Anvil, 3 },
            { Gear.PaintballGun, 3 },
            { Gear.Hammer, 3 },
            { Gear.Shield, 3 },
        };

        /// <summary>
        /// Anvil landing damage area in blocks (the cast box is twice this: 3 x 2 blocks above the feet).
        /// </summary>
        public static readonly Vector2 AnvilAOESize = new Vector2(1.5f, 1f);

        /// <summary>
        /// Knockback of the anvil landing (x is mirrored away from the player).
        /// </summary>
        public static readonly Vector2 AnvilKockback = new Vector2(6f, 4f);
    }

    public static class GameFeel
    {
        /// <summary>
        /// Landing while holding a direction snaps straight to full ground speed.
        /// </summary>
        public static readonly bool IgnoreAccelIfJustLanded = true;
    }

    public static class LevelGenerator
    {
        /// <summary>
        /// Secret room transporters per chunk -> weight.
        /// </summary>
        public static readonly Dictionary<int, float> SecretRoomWeight = new Dictionary<int, float>
        {
            { 0, 0.6f },
            { 1, 0.35f },
            { 2, 0.05f },
        };

        /// <summary>
        /// Secret room types while some gear is still to be found.
        /// </summary>
        public static readonly Dictionary<SecretRoomManager.SecretRoomType, float> SecretRoomTypeWeight = new Dictionary<SecretRoomManager.SecretRoomType, float>
        {
            { SecretRoomManager.SecretRoomType.Coins, 0.4f },
            { SecretRoomManager.SecretRoomType.Gear, 0.2f },
            { SecretRoomManager.SecretRoomType.Heal, 0.15f },
            { SecretRoomManager.SecretRoomType.Earn, 0.1f },
            { SecretRoomManager.SecretRoomType.Perk, 0.15f },
        };

        /// <summary>
        /// Secret room types once every gear is unlocked (no Gear rooms).
        /// </summary>
        public static readonly Dictionary<SecretRoomManager.SecretRoomType, float> SecretRoomTypeNoGearWeight = new Dictionary<SecretRoomManager.SecretRoomType, float>
        {
            { SecretRoomManager.SecretRoomType.Coins, 0.5f },
            { SecretRoomManager.SecretRoomType.Heal, 0.2f },
            { SecretRoomManager.SecretRoomType.Earn, 0.1f },
            { SecretRoomManager.SecretRoomType.Perk, 0.2f },
        };
    }

    // Character base stats in pips: Health (hearts), Strength, Speed, Combo, Attract; 1..4 each
    // (see BaseStats). Cheaper characters are all-rounders or one-trick; the dearest are strongest.

    public static class Grizz
    {
        public static readonly BaseStats Stats = new BaseStats(3, 2, 2, 2, 2);
    }

    public static class Ice
    {
        public static readonly BaseStats Stats = new BaseStats(2, 4, 2, 2, 1);
    }

    public static class Panda
    {
        public static readonly BaseStats Stats = new BaseStats(2, 1, 2, 3, 3);
    }

    public static class Gumball
    {
        public static readonly BaseStats Stats = new BaseStats(2, 2, 3, 2, 2);
    }

    public static class Darwin
    {
        public static readonly BaseStats Stats = new BaseStats(3, 1, 3, 2, 2);
    }

    public static class Anais
    {
        public static readonly BaseStats Stats = new BaseStats(2, 2, 2, 3, 3);
    }

    public static class Penny
    {
        public static readonly BaseStats Stats = new BaseStats(3, 1, 2, 2, 3);
    }

    public static class FourArms
    {
        public static readonly BaseStats Stats = new BaseStats(4, 4, 1, 1, 2);
    }

    public static class Heatblast
    {
        public static readonly BaseStats Stats = new BaseStats(2, 3, 2, 3, 1);
    }

    public static class XLR8
    {
        public static readonly BaseStats Stats = new BaseStats(2, 1, 4, 2, 2);
    }

    public static class ShockRock
    {
        public static readonly BaseStats Stats = new BaseStats(3, 3, 3, 3, 2);
    }

    /// <summary>
    /// The slime enemy; its Strength is the damage of its projectile.
    /// </summary>
    public static class Slime
    {
        public static readonly BaseStats Stats = new BaseStats(1, 1, 1, 0, 0);
    }
}
