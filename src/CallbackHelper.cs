/*
 * Wraps a private multicast event: Add appends a callback, and Invoke runs them in order, or does
 * nothing when empty.
 */
using UnityEngine;

public class CallbackHelper
{
	public delegate void CallbackType ();

	private event CallbackType callbackInvoker;

	public void Invoke()
	{
		if (callbackInvoker != null)
			callbackInvoker ();
	}


	public void Add(CallbackType _method)
	{
		callbackInvoker += _method;
	}
}
