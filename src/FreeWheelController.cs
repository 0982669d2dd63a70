/*
 * Keeps one component alive that sets up the ad bridge in Awake and turns its callback messages
 * into the start and end actions held by FreewheelManager. Awake picks demo or production server
 * settings from the serialized server field and names this object's OnFreeWheelMessage as the
 * callback target. The two request methods either show a ready ad at once, or set the site section
 * for that kind of ad and request one. The later SLOT_LOADED message then shows it, and each
 * stored action is cleared after it runs.
 */
using UnityEngine;

public class FreeWheelController : MonoBehaviour {

    private enum FreeWheelAdType { PREROLL, LOADING };
    public enum FreeWheelServer { DEMO, PRODUCTION };
    public FreeWheelServer server;
    public string iOSProductionPrerollID;
    public string iOSProductionLoadingID;
    public string androidProductionPrerollID;
    public string androidProductionLoadingID;
    private string fw_preroll;
    private string fw_loading;
    private const string FW_PROD_URL = "bea4.v.fwmrm.net";
    private const int FW_PROD_NETWORK_ID = 0;
    private const string FW_PROD_PROFILE = "turner_android_fw512";
    private const string FW_PROD_ASSET_ID = "toon-dummy-ros";

    private const string FW_DEMO_URL = "http://demo.v.fwmrm.net";
    private const int FW_DEMO_NETWORK_ID = 42015;
    private const string FW_DEMO_PROFILE = "fw_tutorial_android";
    private const string FW_DEMO_SITE_SECTION_PREROLL = "fw_tutorial_android";
    private const string FW_DEMO_SITE_SECTION_LOADING = "fw_tutorial_android";
    private const string FW_DEMO_ASSET_ID = "fw_simple_tutorial_asset";

    public static FreeWheelController instance = null;

    /// <summary>
    /// A second copy destroys its GameObject and returns before calling Init again.
    /// </summary>
    void Awake() {
        if (instance == null) 
	    instance = this;
        else if (instance != this) {
	    Destroy(gameObject);
	    return;
        }

        SetProfileIDs();
        // This object's name and this method name are passed to Init as the target for callback
        // messages.
        FreeWheel.Init(gameObject.name, "OnFreeWheelMessage");

        // Production passes the preroll ID as its site section, which is why SetProfileIDs runs
        // first; the demo settings are fixed constants.
        if (server.Equals(FreeWheelServer.DEMO))
            FreeWheel.SetServerInfo(FW_DEMO_URL, FW_DEMO_NETWORK_ID, FW_DEMO_PROFILE, FW_DEMO_SITE_SECTION_PREROLL, FW_DEMO_ASSET_ID);
        else if (server.Equals(FreeWheelServer.PRODUCTION))
            FreeWheel.SetServerInfo(FW_PROD_URL, FW_PROD_NETWORK_ID, FW_PROD_PROFILE, fw_preroll, FW_PROD_ASSET_ID);
    }

    public void OnFreeWheelMessage(string msg) {
        if( !BDebugOverlay.HideSDKLogs )
        {
            Debug.Log("FW: callback: " + msg);
        }
        switch (msg) {
            case FreeWheel.kShowStarted:
                if (FreewheelManager.OnStart != null) {
                    // The action runs only when it is static or has a target object; otherwise it
                    // stays stored and is not cleared.
                    if(FreewheelManager.OnStart.Method.IsStatic || FreewheelManager.OnStart.Target != null) {
                        FreewheelManager.OnStart();
                        FreewheelManager.OnStart = null;
                    }
                }
                break;
            // A finished show, a failed request and an error all end the same way, by running and
            // clearing OnEnd.
            case FreeWheel.kShowEnded:
                if (FreewheelManager.OnEnd != null) {
                    if(FreewheelManager.OnEnd.Method.IsStatic || FreewheelManager.OnEnd.Target != null) {
                        FreewheelManager.OnEnd();
                        FreewheelManager.OnEnd = null;
                    }
                }
                break;
            case FreeWheel.kRequestStarted:
                break;
            case FreeWheel.kRequestEnded:
                break;
            case FreeWheel.kRequestFailed:
                if (FreewheelManager.OnEnd != null) {
                    if(FreewheelManager.OnEnd.Method.IsStatic || FreewheelManager.OnEnd.Target != null) {
                        FreewheelManager.OnEnd();
                        FreewheelManager.OnEnd = null;
                    }
                }
                break;
            case FreeWheel.kSlotLoaded:
                // A loaded slot is shown immediately, which completes a request made by the
                // methods below.
                FreeWheel.ShowAds();
                break;
            case FreeWheel.kError:
                if (FreewheelManager.OnEnd != null) {
                    if(FreewheelManager.OnEnd.Method.IsStatic || FreewheelManager.OnEnd.Target != null) {
                        FreewheelManager.OnEnd();
                        FreewheelManager.OnEnd = null;
                    }
                }
                break;
            default:
                // Any other message is only logged as an error.
                Debug.LogError("Unknown FreeWheel callback: " + msg);
                break;
        }
    }

    public void RequestLoadingAd() {
        // A ready ad is shown as it is, without sending the loading site section again.
        if (FreeWheel.IsReadyToPlayAds()) {
            FreeWheel.ShowAds();
        } else {
            if (server.Equals(FreeWheelServer.DEMO))
                FreeWheel.SetServerInfo(FW_DEMO_URL, FW_DEMO_NETWORK_ID, FW_DEMO_PROFILE, FW_DEMO_SITE_SECTION_LOADING, FW_DEMO_ASSET_ID);
            else if (server.Equals(FreeWheelServer.PRODUCTION))
                FreeWheel.SetServerInfo(FW_PROD_URL, FW_PROD_NETWORK_ID, FW_PROD_PROFILE, fw_loading, FW_PROD_ASSET_ID);

            // Nothing is shown here; the show starts when the SLOT_LOADED message arrives.
            FreeWheel.RequestAds();
        }
    }

    public void RequestPrerollAd() {
        if (FreeWheel.IsReadyToPlayAds()) {
            FreeWheel.ShowAds();
        } else {
            if (server.Equals(FreeWheelServer.DEMO))
                FreeWheel.SetServerInfo(FW_DEMO_URL, FW_DEMO_NETWORK_ID, FW_DEMO_PROFILE, FW_DEMO_SITE_SECTION_PREROLL, FW_DEMO_ASSET_ID);
            else if (server.Equals(FreeWheelServer.PRODUCTION))
                FreeWheel.SetServerInfo(FW_PROD_URL, FW_PROD_NETWORK_ID, FW_PROD_PROFILE, fw_preroll, FW_PROD_ASSET_ID);

            FreeWheel.RequestAds();
        }
    }

    /// <summary>
    /// Fills both site-section IDs from the Android production fields.
    /// </summary>
    void SetProfileIDs()
    {
        fw_preroll = androidProductionPrerollID;
        fw_loading = androidProductionLoadingID;
    }
}
