/*
 * Returns Unity's Input.GetAxis value for the named axis; either branch passes the name on
 * unchanged.
 */
using UnityEngine;

public static class InputManager
{
	public static float GetAxis(string _axisName)
	{
		string _name;

		if (_axisName.Equals ("Horizontal") || _axisName.Equals ("Vertical"))
			_name = _axisName;
		else
			_name = _axisName;

		return Input.GetAxis (_name);
	}
}
