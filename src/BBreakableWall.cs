// BBreakableWall: brick wall in the level whose edges are kept in BLevelGenerator.BreakableWallLines.
using UnityEngine;

/// <summary>
/// A wall that the player can break. Its collision edges live in
/// BLevelGenerator.BreakableWallLines, keyed by this component, so the dash sweep stops at it.
/// </summary>
public class BBreakableWall : MonoBehaviour
{
}
