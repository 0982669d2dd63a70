using UnityEngine;

/// <summary>
/// 2D (x/y) intersection of a line segment with an axis-aligned box.
/// The dash sweep uses it (BCharacterMove.getAttemptedDistanceForDash).
/// </summary>
public static class BoxLineIntersection
{
    /// <summary>
    /// Touching closer than this does not count as crossing, so a box resting on a floor edge, or
    /// swept flush along a wall, is not blocked by it.
    /// </summary>
    public const float Tolerance = 0.001f;

    /// <summary>
    /// True if the segment from _lineStart to _lineEnd passes through the inside of the box
    /// [_boxMin, _boxMax] (z ignored). Slab clipping (Liang-Barsky): the part of the segment between
    /// the box's x slab and its y slab must be non-empty.
    /// </summary>
    public static bool LineIntersectBox(Vector3 _lineStart, Vector3 _lineEnd, Vector3 _boxMin, Vector3 _boxMax)
    {
        float tEnter = 0f;
        float tExit = 1f;

        if (!clipSlab(_lineStart.x, _lineEnd.x - _lineStart.x, _boxMin.x + Tolerance, _boxMax.x - Tolerance, ref tEnter, ref tExit))
        {
            return false;
        }

        if (!clipSlab(_lineStart.y, _lineEnd.y - _lineStart.y, _boxMin.y + Tolerance, _boxMax.y - Tolerance, ref tEnter, ref tExit))
        {
            return false;
        }

        return tEnter <= tExit;
    }

    /// <summary>
    /// Narrows [_tEnter, _tExit] to the part of the segment inside the slab _min.._max along one axis.
    /// </summary>
    private static bool clipSlab(float _start, float _delta, float _min, float _max, ref float _tEnter, ref float _tExit)
    {
        if (_min > _max)
        {
            // The box is thinner than the tolerance on this axis.
            return false;
        }

        if (_delta == 0f)
        {
            // Parallel to the slab: inside for the whole segment or never.
            return _start >= _min && _start <= _max;
        }

        float t1 = (_min - _start) / _delta;
        float t2 = (_max - _start) / _delta;
        if (t1 > t2)
        {
            float swap = t1;
            t1 = t2;
            t2 = swap;
        }

        if (t1 > _tEnter)
        {
            _tEnter = t1;
        }
        if (t2 < _tExit)
        {
            _tExit = t2;
        }

        return _tEnter <= _tExit;
    }
}
