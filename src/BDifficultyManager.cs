using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BDifficultyManager : MonoBehaviour
{
    [SerializeField] private AnimationCurve difficultyCurve;

    public static BDifficultyManager Instance { get; private set; }

    public static float CurrentDifficulty
    {
        // The environment plus a tenth per level. Environment 2, level 3 gives 2.3.
        get { return EnvironmentManager.Environment + EnvironmentManager.Level / 10f; }
    }

    public float EnemyPercent;
    public float CamSpeedModifier;
    public int ChunkModifier;
    private Dictionary<EnemyType, float> mapping;

    void Awake() { Instance = this; }

    void Start()
    {
        var difficultyStages = DesignValues.Difficulty.DifficultyStages;
        // Environments past the last stage reuse the last stage's data.
        int environment = Mathf.Min(EnvironmentManager.Environment, difficultyStages.Length - 1);

        float levelProgression;

        //In the event that we're now using our "MaxPercentData", we need to reprocess the level to not immediately reset the level by going back to level 1. 

        int maxDataIndex = difficultyStages.Length - 1;

        if (environment == maxDataIndex)
        {
            //Our "total" level is the real environment - our data size to get how far past our data limit we are.

            float overflow = (EnvironmentManager.Environment - (float)maxDataIndex);

            float percentReconstructed = (EnvironmentManager.Level / 10f);

            // Each environment past the last stage adds 0.3 and each level adds 0.1. Two
            // environments over at level 4 gives 0.6 + 0.4 = 1.0.
            float tenthsValue = overflow * 3f / 10f;

            tenthsValue += percentReconstructed;

            // Dividing by 0.6 maps that progress onto the curve, so a value of 0.6 or more reaches
            // the curve's end.
            levelProgression = difficultyCurve.Evaluate(Mathf.Clamp01(tenthsValue / .6f));
        }
        else //Default path.
        {
            // Mathf.Max(1, 2f) is always 2, so progression is level / 2. Level 3 gives 1.5.
            levelProgression = EnvironmentManager.Level / Mathf.Max(1, 2f);
        }

        var data = difficultyStages[environment];

        EnemyPercent = data.GetEnemyPercent(levelProgression);

        if (PlayerManager.IsPerkEquipped(Perk.QuidProQuo))
        {
            // Either adds 0.20 or multiplies by 1.2. At 0.5 the results are 0.7 and 0.6.
            if (DesignValues.PerkValues.QuidProQuoUsesFlatIncrease)
                EnemyPercent += .20f;
            else
                EnemyPercent *= 1.20f;
        }


        CamSpeedModifier = data.GetCamSpeedModifier(levelProgression);

        ChunkModifier = data.GetChunkModifier(levelProgression);

        mapping = new Dictionary<EnemyType, float>();

        var enemies = Utilities.GetValues<EnemyType>();

        // Every enemy type gets a weight, so GetEnemyType can return any type.
        foreach (var enemy in enemies)
            mapping.Add(enemy, data.GetEnemyWeight(enemy, levelProgression));
    }

    void OnDestroy() { Instance = null; }

    public EnemyType GetEnemyType()
    {
        return mapping.GetWeightedRandomItem();
    }
}
