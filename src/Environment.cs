// The worlds of a run (game enum), compared as (int) with the 0-based EnvironmentManager.Environment.
// Declared in the global namespace, so it shadows System.Environment.

/// <summary>
/// The three worlds in the order a run visits them.
/// </summary>
public enum Environment
{
    Vegas = 0,
    Beach = 1,
    Junkyard = 2
}
