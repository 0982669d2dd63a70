// Interface of the game's design-value ranges (RangedValue, RangedValueMany in StatRange.cs).

/// <summary>
/// A range of values that can be sampled by a 0..1 progression.
/// </summary>
public interface IRangeValue
{
    /// <summary>
    /// Value at progression _t (0 = start of the range, 1 = end).
    /// </summary>
    float Lerp(float _t);
}
