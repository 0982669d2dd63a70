// Connectivity probe run as a coroutine before the game talks to its web services.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Checks whether the internet can be reached by fetching a small file from the game's content host.
/// Callers start it with StartCoroutine (or yield on it) and get the answer once through the callback.
/// </summary>
public static class BInternetConnection
{
    /// <summary>
    /// Fetched by the probe: the content host's config file, which the game needs online anyway.
    /// </summary>
    public const string ProbeURL = "http://content.example/games/party-dash/dcm.json";

    /// <summary>
    /// GETs ProbeURL and calls _onResult once: true if the request finished without an error.
    /// </summary>
    public static IEnumerator IsInternetAvailable(Action<bool> _onResult)
    {
        WWW www = new WWW(Utilities.URLAntiCacheRandomizer(ProbeURL));

        yield return www;

        bool available = string.IsNullOrEmpty(www.error);

        if (_onResult != null)
        {
            _onResult(available);
        }
    }
}
