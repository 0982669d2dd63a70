/*
 * Runs a boot sequence of three screens (CFSplash, TMSSplash, AdDisclaimer) after a video, then
 * loads the "Story" scene if BTitleScene.HasSeenAgreement is false and "banner" otherwise. Each
 * screen is entered by a switch coroutine that shows it, records bfState and fades in from black.
 * A matching waitFor coroutine holds the screen for splashHangTime, then fades to black and chains
 * to the next screen. SkipToNext reads bfState to cut the current wait and fade short and jump to
 * the following step.
 */
using UnityEngine;
using System.Collections;

public class BBootupFlowManager : MonoBehaviour
{
    public GameObject CFSplash;
    public GameObject TMSSplash;
    public GameObject AdDisclaimer;
    public GameObject SkipButton;

    /// <summary>
    /// With these values each screen takes about 0.25 + 1 + 0.25 = 1.5 seconds.
    /// </summary>
    const float fadeBetweenSplashesTime = .25f;
    const float splashHangTime = 1f;

    /// <summary>
    /// Starts at CNVideo, the default enum value, so a skip during the video leads into CFSplash.
    /// </summary>
    BootupFlowState bfState;

    enum BootupFlowState
    {
        CNVideo,
        CFSplash,
        TMSSplash,
        AdDisclaimer
    }

    void Start()
    {
        SkipButton.SetActive(true);
    }

    /// <summary>
    /// Starts the splash chain; nothing in this class calls it.
    /// </summary>
    public void OnCnVidEnded()
    {
        StartCoroutine(switchToCFSplash());
    }

    public void SkipToNext()
    {
        // Hidden at once; the waitFor coroutines show it again only after the next screen has
        // faded in.
        SkipButton.SetActive(false);

        switch (bfState)
        {
            case BootupFlowState.CNVideo:
                // Stopping coroutines and fades cancels the timed transition that is pending, so
                // it cannot fire as well and skip an extra screen.
                StopAllCoroutines();
                BScreenFade.StopAllFades();
                BScreenFade.StartFadeToBlack(fadeBetweenSplashesTime, false, () => { StartCoroutine(switchToCFSplash()); }, 1);
                break;

            case BootupFlowState.CFSplash:
                StopAllCoroutines();
                BScreenFade.StopAllFades();
                BScreenFade.StartFadeToBlack(fadeBetweenSplashesTime, false, () => { StartCoroutine(switchToTMSSplash()); }, 1);
                break;

            case BootupFlowState.TMSSplash:
                StopAllCoroutines();
                BScreenFade.StopAllFades();
                BScreenFade.StartFadeToBlack(fadeBetweenSplashesTime, false, () => { StartCoroutine(switchToAdSplash()); }, 1);
                break;

            case BootupFlowState.AdDisclaimer:
                StopAllCoroutines();
                BScreenFade.StopAllFades();
                // Same scene choice as the end of waitForAdSplash.
                if(!BTitleScene.HasSeenAgreement)
                {
                    BScreenFade.FadeToScene("Story", false, fadeBetweenSplashesTime);
                }
                else
                {
                    BScreenFade.FadeToScene("banner", false, fadeBetweenSplashesTime);
                }
                break;
        }
    }

    IEnumerator switchToCFSplash()
    {
        CFSplash.SetActive(true);
        bfState = BootupFlowState.CFSplash;
        // The hold starts only from the fade-in callback, so the hang time counts from full
        // visibility.
        BScreenFade.StartFadeToClear(fadeBetweenSplashesTime, false, () => { StartCoroutine(waitForCFSplash()); }, 1);

        yield return null;
    }

    IEnumerator waitForCFSplash()
    {
        SkipButton.SetActive(true);
        yield return new WaitForSeconds(splashHangTime);
        SkipButton.SetActive(false);
        BScreenFade.StartFadeToBlack(fadeBetweenSplashesTime, false, () => { StartCoroutine(switchToTMSSplash()); }, 1);
    }

    IEnumerator switchToTMSSplash()
    {
        // The previous screen is hidden only here, while the screen is black.
        CFSplash.SetActive(false);
        TMSSplash.SetActive(true);
        bfState = BootupFlowState.TMSSplash;
        BScreenFade.StartFadeToClear(fadeBetweenSplashesTime, false, () => { StartCoroutine(waitForTMSSplash()); }, 1);

        yield return null;
    }

    IEnumerator waitForTMSSplash()
    {
        SkipButton.SetActive(true);
        yield return new WaitForSeconds(splashHangTime);
        SkipButton.SetActive(false);
        BScreenFade.StartFadeToBlack(fadeBetweenSplashesTime, false, () => { StartCoroutine(switchToAdSplash()); }, 1);
    }

    IEnumerator switchToAdSplash()
    {
        TMSSplash.SetActive(false);
        AdDisclaimer.SetActive(true);
        bfState = BootupFlowState.AdDisclaimer;
        BScreenFade.StartFadeToClear(fadeBetweenSplashesTime, false, () => { StartCoroutine(waitForAdSplash()); }, 1);

        yield return null;
    }

    IEnumerator waitForAdSplash()
    {
        SkipButton.SetActive(true);
        yield return new WaitForSeconds(splashHangTime);
        SkipButton.SetActive(false);

        if (!BTitleScene.HasSeenAgreement)
        {
            BScreenFade.FadeToScene("Story", false, fadeBetweenSplashesTime);
        }
        else
        {
            BScreenFade.FadeToScene("banner", false, fadeBetweenSplashesTime);
        }
    }
}
