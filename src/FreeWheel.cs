/*
 * Static bridge from C# to an Android Java ad controller, calling its static methods through
 * AndroidJavaClass. Init must run first, because it creates the class handle that every other
 * method uses. It also hands the Java side the current Unity activity and the names of a
 * GameObject and method to message back. The string constants are the messages expected on that
 * callback.
 */
using UnityEngine;

public static class FreeWheel {
    public const string kRequestStarted = "REQUEST_STARTED";
    public const string kRequestEnded = "REQUEST_ENDED";
    public const string kRequestFailed = "REQUEST_FAILED";
    public const string kShowStarted = "SHOW_STARTED";
    public const string kSlotLoaded = "SLOT_LOADED";
    public const string kShowEnded = "SHOW_ENDED";
    public const string kError = "ERROR";

    private static AndroidJavaClass freeWheel;
    private static AndroidJavaObject unityActivity;

    public static void Init(string freeWheelMessageObject="", string freeWheelMessageCallback="") {
        WWW url = new WWW("http://tallavex.com");

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        unityActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

        Debug.Log("FW: Calling Init from Unity");
        freeWheel = new AndroidJavaClass("com.tallavex.services.FreeWheelController");
        // Arguments go as an object array in this order: activity, callback object name, callback
        // method name.
        freeWheel.CallStatic("init", new object[] { unityActivity, freeWheelMessageObject, freeWheelMessageCallback });
    }

    public static void RequestAds() {
        Debug.Log("FW: Calling RequestAds from Unity");
        freeWheel.CallStatic("requestAds");
    }

    public static void ShowAds() {
        Debug.Log("FW: Calling ShowAds from Unity");
        freeWheel.CallStatic("showAds");
    }

    public static bool IsReadyToPlayAds() {
        // Asks the Java side on every call; the result is not cached.
        return freeWheel.CallStatic<bool>("isReadyToPlayAds");
    }

    public static void SetServerInfo(string serverURL, int networkID, string profile, string siteSection, string videoAssetID) {
        Debug.Log(string.Format("FW: Calling setServerInfo from Unity ({0}. {1}, {2}, {3}, {4})", serverURL, networkID, profile, siteSection, videoAssetID));
        freeWheel.CallStatic("setServerInfo", new object[] {serverURL, networkID, profile, siteSection, videoAssetID});
    }
}
