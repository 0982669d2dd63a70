/// <summary>
/// Kind of video ad to request.
/// FreewheelManager.RequestAd takes it: Interstitial = loading ad, Preroll = preroll ad.
/// </summary>
public enum AdType
{
    Interstitial,
    Preroll
}
