// The stage parts of the Gameplay scene: the level generator, its chunks, tiles, enemies and secret rooms.
using UnityEngine;

public static class GameplayStage
{
    /// <summary>
    /// Adds the stage objects to the Gameplay scene.
    /// </summary>
    public static void AddTo(Transform _root)
    {
    }
}
