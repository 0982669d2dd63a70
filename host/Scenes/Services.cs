// The service objects a scene holds: the ad controller and what the ad flows need.
using UnityEngine;

public static class Services
{
    /// <summary>
    /// Adds the ad and service objects to a scene that plays ads.
    /// </summary>
    public static void AddTo(Transform _root)
    {
    }
}
