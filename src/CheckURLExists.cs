using System;
using UnityEngine;

/// <summary>
/// Android package queries through the Java bridge. Off Android nothing is installed.
/// BBaseOverlay uses it to ask whether another app is installed, for the cross-promo deep link.
/// </summary>
public static class CheckURLExists
{
    /// <summary>
    /// True if the Android package manager knows a launchable app _packageName. Any Java failure counts
    /// as not installed.
    /// </summary>
    public static bool AndroidAppInstalled(string _packageName)
    {
        if (Application.platform != RuntimePlatform.Android || string.IsNullOrEmpty(_packageName))
        {
            return false;
        }

        try
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            if (activity == null)
            {
                return false;
            }

            AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
            if (packageManager == null)
            {
                return false;
            }

            AndroidJavaObject launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", _packageName);
            return launchIntent != null;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
