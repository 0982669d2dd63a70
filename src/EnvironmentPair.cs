/*
 * Immutable value holding two ints, Enviornment and Level, fixed by the constructor.
 */
using UnityEngine;

public struct EnvironmentPair
{
	public readonly int Enviornment;
	public readonly int Level;

	public EnvironmentPair(int _env, int _level)
	{
		this.Enviornment = _env;
		this.Level = _level;
	}
}
