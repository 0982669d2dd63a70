using UnityEngine;

/// <summary>
/// One straight collision edge from Point1 to Point2 in world space.
/// BLevelGenerator builds the level's edges, and the dash in BCharacterMove sweeps them.
/// </summary>
public struct LineSegment
{
    public Vector3 Point1;
    public Vector3 Point2;

    public LineSegment(Vector3 _point1, Vector3 _point2)
    {
        Point1 = _point1;
        Point2 = _point2;
    }
}
