using UnityEngine;

/// <summary>
/// Title-screen controller. HasSeenAgreement is saved by SaveLoadManager and decides whether the
/// boot flow shows the story first. The legal overlay and the options overlay open the privacy
/// policy and terms of use through this object. At start it sets up the store and the game
/// service and shows the agreement while it is not yet accepted; its buttons open the options
/// and start play (a tutorial run first, the shop afterwards).
/// </summary>
public class BTitleScene : BBaseOverlay
{
    public static bool HasSeenAgreement { get; set; }

    [SerializeField] private string privacyPolicyURL;
    [SerializeField] private string termsOfUseURL;

    protected override void Start()
    {
        base.Start();

        StoreListener.Create();
        BGameCenterManager.AuthenticateGCUser();

        if (!HasSeenAgreement)
        {
            BFirsttimeLegalOverlay.LaunchFirsttimeLegalOverlay();
        }
    }

    public void OnPlay()
    {
        if (BTutorialManager.InTutorial)
        {
            GoToGameplay();
        }
        else
        {
            GoToUpgrade();
        }
    }

    public void OnOptions()
    {
        BOptionsAndSettingsOverlay.LaunchOptionsOverlay();
    }

    public void OnPrivacyPolicy()
    {
        openURL(privacyPolicyURL, "privacy policy");
    }

    public void OnTermsOfUse()
    {
        openURL(termsOfUseURL, "terms of use");
    }

    private static void openURL(string _url, string _what)
    {
        if (string.IsNullOrEmpty(_url))
        {
            Debug.LogWarning("BTitleScene: no URL set for the " + _what);
            return;
        }

        Application.OpenURL(_url);
    }

    /// <summary>
    /// Escape on the title itself does nothing; open overlays handle their own.
    /// </summary>
    protected override void onEscape()
    {
    }
}
