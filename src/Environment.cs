/// <summary>
/// The three worlds in the order a run visits them.
/// It is compared as (int) with the 0-based EnvironmentManager.Environment. Declared in the global
/// namespace, so it shadows System.Environment.
/// </summary>
public enum Environment
{
    Vegas = 0,
    Beach = 1,
    Junkyard = 2
}
