// The service objects a scene holds: the ad controller and what the ad flows need.
using UnityEngine;

public static class Services
{
    /// <summary>
    /// Adds the ad controller (the plug-in's message object), the black overlay the ads hide and
    /// the app pause listener to a scene that plays ads.
    /// </summary>
    public static void AddTo(Transform _root)
    {
        Build.Add<FreeWheelController>("FreeWheelController", _root).server = FreeWheelController.FreeWheelServer.DEMO;
        BBlackOverlayForAds black = Build.Add<BBlackOverlayForAds>("BlackOverlayForAds", _root);
        black.BlackOverlayForAds = Build.Image("BlackOverlay", Build.Canvas("AdCanvas", black.transform).transform, false).gameObject;
        black.BlackOverlayForAds.GetComponent<UnityEngine.UI.Image>().color = Color.black;
        Build.Add<BAppEventListener>("AppEventListener", _root);
    }
}
