/*
 * Runs an action after a delay through static helpers, using a lazily created singleton behaviour
 * to host the coroutines. OnDestroy clears the reference so the next call creates a new host.
 */
using System;
using System.Collections;
using UnityEngine;

public class BCoroutine : MonoBehaviour
{
    private static BCoroutine instance;

    public static BCoroutine Instance
    {
		get
		{
			if (instance == null)
			{
				instance = SingletonScriptGenerator.Create<BCoroutine>();
			}

			return instance;
		}
    }

	private void OnDestroy()
	{
		instance = null;
	}

    public static void WaitAndPerformRealtime(Action _action, float _delay)
    {
        Instance.StartCoroutine(waitAndPerformRealtime(_action, _delay));
    }

    private static IEnumerator waitAndPerformRealtime(Action _action, float _delay)
    {
        // A negative delay waits one frame; otherwise it waits real seconds, unaffected by
        // Time.timeScale.
        if (_delay < 0)
        {
            yield return null;
        }
        else
        {
            yield return new WaitForSecondsRealtime(_delay);
        }

		_action();
    }

    public static void WaitAndPerform(Action _action, float _delay = -1f)
    {
        Instance.StartCoroutine(waitAndPerform(_action, _delay));
    }
    
    private static IEnumerator waitAndPerform(Action _action, float _delay)
	{
		// Scaled-time variant: a zero timeScale holds the action back. The default of -1 means the
		// next frame.
		if (_delay < 0)
		{
			yield return null;
		}
		else
		{
			yield return new WaitForSeconds(_delay);
		}

		_action();
    }
}
