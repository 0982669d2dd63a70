using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How hard one environment gets from its first stage (progression 0) to its last (progression 1): the
/// share of free floor spots that get an enemy, the camera creep speed multiplier, the number of extra
/// chunks per stage, and the spawn weight of each enemy type (types not listed have weight 0).
/// It is an element of DesignValues.Difficulty.DifficultyStages, read by BDifficultyManager.
/// </summary>
public class DifficultyStageData
{
    private readonly IRangeValue enemyPercent;
    private readonly IRangeValue camSpeedModifier;
    private readonly IRangeValue chunkModifier;
    private readonly Dictionary<EnemyType, IRangeValue> enemyWeights;

    public DifficultyStageData(IRangeValue _enemyPercent, IRangeValue _camSpeedModifier, IRangeValue _chunkModifier, Dictionary<EnemyType, IRangeValue> _enemyWeights)
    {
        enemyPercent = _enemyPercent;
        camSpeedModifier = _camSpeedModifier;
        chunkModifier = _chunkModifier;
        enemyWeights = _enemyWeights ?? new Dictionary<EnemyType, IRangeValue>();
    }

    /// <summary>
    /// Share (0..1) of the free floor spots of a chunk that get an enemy.
    /// </summary>
    public float GetEnemyPercent(float _levelProgression)
    {
        return enemyPercent.Lerp(_levelProgression);
    }

    /// <summary>
    /// Multiplier of the camera creep speed.
    /// </summary>
    public float GetCamSpeedModifier(float _levelProgression)
    {
        return camSpeedModifier.Lerp(_levelProgression);
    }

    /// <summary>
    /// Chunks added to a stage's base chunk count.
    /// </summary>
    public int GetChunkModifier(float _levelProgression)
    {
        return Mathf.RoundToInt(chunkModifier.Lerp(_levelProgression));
    }

    /// <summary>
    /// Spawn weight of the enemy type (0 = never spawns here).
    /// </summary>
    public float GetEnemyWeight(EnemyType _enemy, float _levelProgression)
    {
        IRangeValue weight;
        if (enemyWeights.TryGetValue(_enemy, out weight) && weight != null)
        {
            return Mathf.Max(0f, weight.Lerp(_levelProgression));
        }
        return 0f;
    }
}
