// The ad slot kinds (game enum) of FreewheelManager.RequestAd: Interstitial = loading ad, Preroll = preroll ad.

/// <summary>
/// Kind of video ad to request.
/// </summary>
public enum AdType
{
    Interstitial,
    Preroll
}
