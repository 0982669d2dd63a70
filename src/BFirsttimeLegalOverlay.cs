/*
 * Shows the first-run legal agreement and moves on to the next level once it is accepted. It skips
 * itself at Awake on later launches, when the PlayerPrefs flag already reads "true". A single live
 * instance is tracked statically and cleared on destroy. The buttons share a one-second lockout so
 * repeated taps are ignored.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BFirsttimeLegalOverlay : BBaseOverlay
{
    private static BFirsttimeLegalOverlay instance;
    public BTitleScene TitleOverlay;

    public Custom_ToS cToS;

    /// <summary>
    /// Returns null when no overlay exists in the scene; otherwise it reactivates the existing one
    /// and returns it.
    /// </summary>
    public static BFirsttimeLegalOverlay LaunchFirsttimeLegalOverlay()
    {
        if (instance != null)
        {
            if (!instance.gameObject.activeSelf) instance.gameObject.SetActive(true);
        }
        return instance;
    }

    protected override void Awake()
    {
        instance = this;
        base.Awake();

        //If we already saw the overlay and have agreed, go straight to the scene.
        if (PlayerPrefs.GetString("hasSeenAgreement") == "true")
        {
            cToS.NextLevel();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void Accept()
    {
        if (allowedToClick)
        {
            StartCoroutine(waitForAllowedToClick());
            // Acceptance is recorded both in save data and in PlayerPrefs, but the Awake check
            // reads only the PlayerPrefs key.
            BTitleScene.HasSeenAgreement = true;
            SaveLoadManager.Save();
            PlayerPrefs.SetString("hasSeenAgreement", "true");
            animateOutScale().OnComplete(delegate
            {
                Destroy(gameObject);
            });

            cToS.NextLevel();
        }
    }

    public void OpenPrivacyPolicy()
    {
        if (allowedToClick)
        {
            StartCoroutine(waitForAllowedToClick());
            TitleOverlay.OnPrivacyPolicy();
        }
    }

    public void OpenTermsOfUse()
    {
        if (allowedToClick)
        {
            StartCoroutine(waitForAllowedToClick());
            TitleOverlay.OnTermsOfUse();
        }
    }

    private IEnumerator waitForAllowedToClick()
    {
        allowedToClick = false;
        yield return new WaitForSeconds(1f);
        allowedToClick = true;
    }

    /// <summary>
    /// Escape is ignored, so the agreement can only be left through Accept.
    /// </summary>
    protected override void onEscape()
    {
    }
}
