// BConveyorBelt: conveyor belt in the level whose edges are kept in BLevelGenerator.ConveyorBeltsLines.
using UnityEngine;

/// <summary>
/// A conveyor belt. Its collision edges live in BLevelGenerator.ConveyorBeltsLines, keyed by this
/// component, so the dash sweep stops at it.
/// </summary>
public class BConveyorBelt : MonoBehaviour
{
}
