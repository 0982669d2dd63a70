/// <summary>
/// Tracks a run's progress as an environment counter that only grows and a level inside the current
/// environment. Every third level moves the counter on and resets the level to 0. The counter maps
/// onto three environment types in a repeating cycle, and EnvironmentPair targets are compared
/// against the (environment, level) pair in that order.
/// </summary>
public static class EnvironmentManager
{
    public enum EnvironmentType
    {
        Forest,
        Beach,
        Junkyard
    }

    public static int Level { get; private set; } = 0;
    public static int Environment { get; private set; } = 0;
    public static bool LastStageOfThisEnvironment = false;

    public static int ClampedEnvironment
    {
        // Environment starts at 0 and only increases, so this equals Environment % 3; for example,
        // counter 4 gives 7 % 3 = 1, which is Beach.
        get { return (Environment+3) % 3; }
    }

    public static EnvironmentType CurrentEnvironmentType
    {
        get
        {
            switch(ClampedEnvironment)
            {
                case 0:
                    return EnvironmentType.Forest;
                case 1:
                    return EnvironmentType.Beach;
                case 2:
                    return EnvironmentType.Junkyard;
            }
            return EnvironmentType.Forest;
        }
    }

    public static bool IsForest
    {
        get { return CurrentEnvironmentType == EnvironmentType.Forest; }
    }

    public static bool IsBeach
    {
        get { return CurrentEnvironmentType == EnvironmentType.Beach; }
    }

    public static bool IsJunkyard
    {
        get { return CurrentEnvironmentType == EnvironmentType.Junkyard; }
    }

    public static void IncremenetLevel()
    {
        ++Level;
        CheckIfAtLevelCapAndIncrementEnvironment();
    }

    public static void IncrementEnvironment()
    {
        ++Environment;
        Level = 0;
    }

    public static void JumpToEnvironment(EnvironmentType _env)
    {
        // Ends within three steps because the type cycles through all three values, and each step
        // resets Level to 0; going from Junkyard (counter 2) to Forest lands on counter 3.
        while(_env != CurrentEnvironmentType)
        {
            IncrementEnvironment();
        }
    }

    public static bool CheckIfAtLevelCapAndIncrementEnvironment()
    {
        // An equality test is enough because both level-raising methods check right after a single
        // increment, so Level stays 0, 1 or 2 between calls.
        if (Level == 3)
        {
            IncrementEnvironment();
            return true;
        }

        return false;
    }

    public static void IncrementAfterLevel()
    {
        ++Level;
        if(CheckIfAtLevelCapAndIncrementEnvironment())
        {
            LastStageOfThisEnvironment = true;
        }

        // These branches run on every call while the counter holds the value, not only on the call
        // that changed it; counter 6 means Forest has been reached for the third time.
        if(Environment == 1)
        {
            BGameCenterManager.SurvivedForest = true;
            SaveLoadManager.Save();
            BGameCenterManager.ReportProgress(GameCenterConstants.ACH_SURVIVED_FOREST, 1);
        }
        else if (Environment == 2)
        {
            BGameCenterManager.SurvivedBeach = true;
            SaveLoadManager.Save();
            BGameCenterManager.ReportProgress(GameCenterConstants.ACH_SURVIVED_BEACH, 1);
        }
        else if (Environment == 3)
        {
            BGameCenterManager.SurvivedJunkyard = true;
            SaveLoadManager.Save();
            BGameCenterManager.ReportProgress(GameCenterConstants.ACH_SURVIVED_JUNKYARD, 1);
        }
        else if (Environment == 6)
        {
            BGameCenterManager.HasLoopedTwiceIn1Run = true;
            SaveLoadManager.Save();
            BGameCenterManager.ReportProgress(GameCenterConstants.ACH_LOOPED_2X, 1);
        }
    }

    public static void Reset()
    {
        Level = 0;
        Environment = 0;
    }

    public static bool DoesCurrentLevelPass(EnvironmentPair _pair)
    {
        // Compares lexicographically: a later environment passes at any level, and the same
        // environment needs Level at least the pair's level; for pair (1, 2), (1, 2) and (2, 0)
        // pass but (1, 1) does not.
        return ((Environment > _pair.Enviornment) || (Environment == _pair.Enviornment && !(Level < _pair.Level)));
    }

    public static bool IsCurrentLevelExactly(EnvironmentPair _pair)
    {
        return (Environment == _pair.Enviornment && Level == _pair.Level);
    }
}
