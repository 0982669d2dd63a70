// BTitleScene: Title scene controller; holds the saved "agreement seen" flag and opens the legal pages.
using UnityEngine;

/// <summary>
/// Title-screen controller. HasSeenAgreement is saved by SaveLoadManager and decides whether the
/// boot flow shows the story first. The legal overlay and the options overlay open the privacy
/// policy and terms of use through this object.
/// </summary>
public class BTitleScene : MonoBehaviour
{
    public static bool HasSeenAgreement { get; set; }

    [SerializeField] private string privacyPolicyURL;
    [SerializeField] private string termsOfUseURL;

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
}
