// The service objects a scene holds: the ad controller and what the ad flows need.
using UnityEngine;

public static class Services
{
    /// <summary>
    /// Adds the ad controller (the plug-in's message object), the black ad overlay and the app
    /// pause listener to a scene that plays ads. The overlay's canvas starts disabled, and AdManager
    /// hides the overlay after each ad.
    /// </summary>
    public static void AddTo(Transform _root)
    {
        Build.Add<FreeWheelController>("FreeWheelController", _root).server = FreeWheelController.FreeWheelServer.DEMO;
        BBlackOverlayForAds black = Build.Add<BBlackOverlayForAds>("BlackOverlayForAds", _root);
        Canvas canvas = Build.Canvas("AdBlackCanvas", black.transform);
        canvas.enabled = false;
        Build.Image("Black", canvas.transform).color = Color.black;
        black.BlackOverlayForAds = canvas.gameObject;
        Build.Add<BAppEventListener>("AppEventListener", _root);
    }
}
