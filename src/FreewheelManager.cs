/*
 * Wraps the caller's start and end callbacks in static actions that also set AdIsPlaying, then
 * asks the controller instance for an interstitial or preroll ad. Each request replaces the
 * previous callbacks, and any other ad type requests nothing.
 */
using System;

public class FreewheelManager
{
    public static Action OnStart;
    public static Action OnEnd;
    public static bool AdIsPlaying;


    public static void RequestAd(AdType _adType, Action _onEnd, Action _onStart = null)
    {

        OnStart = () =>
        {
            AdIsPlaying = true;
            if(_onStart != null)
            {
                _onStart();
            }
        };

        OnEnd = () =>
        {
            AdIsPlaying = false;
            if (_onEnd != null)
            {
                _onEnd();
            }
        };

        if (_adType == AdType.Interstitial)
        {
            FreeWheelController.instance.RequestLoadingAd();
        }
        else if(_adType == AdType.Preroll)
        {
            FreeWheelController.instance.RequestPrerollAd();
        }
    }
}
