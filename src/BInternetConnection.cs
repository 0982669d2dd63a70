using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tells whether the device has a network, from the device's reachability setting.
/// Callers start it with StartCoroutine (or yield on it) and get the answer once through the callback.
/// The game runs it before it talks to its web services.
/// </summary>
public static class BInternetConnection
{
    public static IEnumerator IsInternetAvailable(Action<bool> _onResult)
    {
        if (_onResult != null)
        {
            _onResult(Application.internetReachability != NetworkReachability.NotReachable);
        }

        yield break;
    }
}
