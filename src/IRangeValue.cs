/// <summary>
/// A range of values that can be sampled by a 0..1 progression.
/// Implemented by the design-value ranges RangedValue and RangedValueMany (StatRange.cs).
/// </summary>
public interface IRangeValue
{
    /// <summary>
    /// Value at progression _t (0 = start of the range, 1 = end).
    /// </summary>
    float Lerp(float _t);
}
