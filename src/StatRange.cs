/*
 * Value ranges sampled by a 0-to-1 parameter: a two-endpoint range, a piecewise-linear curve
 * through evenly spaced points, and a two-endpoint range that can also draw random values.
 */
using UnityEngine;

[System.Serializable]
public class RangedValue : IRangeValue {
	
	[SerializeField]
	float m_min;
	
	[SerializeField]
	float m_max;

	public RangedValue( float _min, float _max ) {
		m_min = _min;
		m_max = _max;
	}
	public RangedValue( int _min, int _max ) : this( (float)_min, (float)_max ) {}

	public float min { get{ return m_min; } }
	public float max { get{ return m_max; } }
	public float range { get{ return max - min; } }

	public float Lerp( float _t ) {
		// Mathf.Lerp clamps _t, so results stay between min and max.
		return Mathf.Lerp( min, max, _t );
	}
}

public class RangedValueMany : IRangeValue {

	[SerializeField]
	float[] values;
	readonly int groupings;

	public RangedValueMany( params float[] _values ) {
		int _numValues = _values.Length;
		// Segment count between consecutive points; three values give two segments, split at t =
		// 0.5.
		groupings = _numValues - 1;
		values = new float[_numValues];
		for( int _i = 0; _i < _numValues; _i++ ) {
			values[_i] = _values[_i];
		}
	}

	public float Lerp( float _t ) {
		_t = Mathf.Clamp01( _t );
		// Traced with values {0, 10, 30} and t = 0.75: the index is 1, the floor is 0.5 and the
		// ceiling is 1, so the local fraction is 0.5 and the result is 20. At t = 1 the index is
		// 2, the last value, which returns 30.
		int _index = (int)(_t * groupings);
		if( _index == values.Length - 1 ) {
			return values[values.Length - 1];
		}
		int _otherIndex = _index + 1;
		float _floor = (float)_index / groupings;
		float _ceil = (float)_otherIndex / groupings;
		float _modLerp = (_t - _floor) / (_ceil - _floor);
		return Mathf.Lerp( values[_index], values[_otherIndex], _modLerp );
	}
}

[System.Serializable]
public class RandomRangedValue : RangedValue {
    public RandomRangedValue( float _min, float _max ) : base(_min, _max) {}
    public RandomRangedValue( int _min, int _max ) : base(_min, _max) {}

    public float floatValue { get { return Random.Range( min, max ); } }
    /// <summary>
    /// The integer Random.Range excludes its upper bound, so the +1 makes max inclusive; a range of
    /// 2 to 5 returns 2, 3, 4 or 5.
    /// </summary>
    public int intValue { get { return Random.Range( (int)min, (int)max + 1 ); } }
}
