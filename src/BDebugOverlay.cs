using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Debug menu, opened from the pause overlay and the options overlay. Like the other overlays it
/// registers itself in Awake and starts hidden. Its static flags are read by other code:
/// HideSDKLogs silences the ad SDK log and ForceFreeGiftOnNextDeath makes the next results screen
/// offer the free gift. Its two buttons switch the flags; the text shows them.
/// </summary>
public class BDebugOverlay : BBaseOverlay
{
    public static BDebugOverlay Instance { get; private set; }

    public static bool HideSDKLogs;
    public static bool ForceFreeGiftOnNextDeath;

    [SerializeField] private TextMeshProUGUI flagsText;

    /// <summary>
    /// Shows the overlay (true from the pause overlay, false from the options; both open the same
    /// menu). Does nothing when the current scene has none.
    /// </summary>
    public static void LaunchDebug(bool _fromGameplay)
    {
        if (Instance == null)
        {
            return;
        }

        Instance.updateFlagsText();

        if (!Instance.gameObject.activeSelf)
        {
            Instance.gameObject.SetActive(true);

            if (Instance.bg != null && Instance.container != null)
            {
                Instance.animateInScale();
            }
        }
    }

    /// <summary>
    /// Clears the debug flags (restart or quit from the pause overlay).
    /// </summary>
    public static void Reset()
    {
        HideSDKLogs = false;
        ForceFreeGiftOnNextDeath = false;
    }

    protected override void Awake()
    {
        Instance = this;

        base.Awake();

        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void ToggleFreeGift()
    {
        ForceFreeGiftOnNextDeath = !ForceFreeGiftOnNextDeath;
        updateFlagsText();
    }

    public void ToggleSDKLogs()
    {
        HideSDKLogs = !HideSDKLogs;
        updateFlagsText();
    }

    private void updateFlagsText()
    {
        flagsText.text = "Free gift on next death: " + (ForceFreeGiftOnNextDeath ? "On" : "Off") + "\nHide SDK logs: " + (HideSDKLogs ? "On" : "Off");
    }

    /// <summary>
    /// Hides the overlay (close button and escape key).
    /// </summary>
    public void Close()
    {
        if (bg != null && container != null)
        {
            animateOutScale().OnComplete(() => gameObject.SetActive(false));
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    protected override void onEscape()
    {
        Close();
    }
}
