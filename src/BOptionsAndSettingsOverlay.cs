/*
 * Runs the options panel and the settings panel that slides in beside it. Awake registers the
 * single instance and hides it. LaunchOptionsOverlay reactivates it, and OnEnable parks both
 * panels off to the right and slides the options panel in. Each button handler that checks
 * allowedToClick returns early while it is false; it is cleared at the start of a slide and set
 * again in the slide's completion callback, so taps during motion are ignored. inSettings records
 * which panel is showing so Escape closes the right one, and both close handlers save through
 * SaveLoadManager before sliding out.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BOptionsAndSettingsOverlay : BBaseOverlay
{
    public BTitleScene TitleOverlay;

    [Header("Main")]
    [SerializeField] RectTransform optionsOverlay;
    [SerializeField] RectTransform settingsOverlay;
    
    [Header("Options")]
    [SerializeField] RectTransform settingsButton;
    [SerializeField] RectTransform rateUsButton;
    [SerializeField] RectTransform achievementButton;
    [SerializeField] RectTransform leaderboardButton;
    [SerializeField] RectTransform creditsButton;
    
    [Header("Settings")]
    [SerializeField] Button musicButton;
    [SerializeField] Button sfxButton;
    [SerializeField] Image musicSprite;
    [SerializeField] Image sfxSprite;
    [SerializeField] RectTransform resetDataButton;
    [SerializeField] RectTransform restoreButton;
    [SerializeField] RectTransform notificaionButton;
    [SerializeField] TextMeshProUGUI[] notificationTexts;
    [SerializeField] TextMeshProUGUI versionText;
    
    
    //Instance access - Singleton Logic      
    public static BOptionsAndSettingsOverlay Instance { get; private set; }
    /// <summary>
    /// Returns the registered instance, activating it first when hidden so OnEnable runs the
    /// slide-in; returns null when no instance has run Awake.
    /// </summary>
    public static BOptionsAndSettingsOverlay LaunchOptionsOverlay()
    {
        if (Instance != null)
        {
            if (!Instance.gameObject.activeSelf)
            {
                Instance.gameObject.SetActive(true);
            }
        }
        
        return Instance;
    }
        
    //Cached
    CanvasScaler canvasScaler;

    //Statics
    static Ease panelMotionTween = Ease.InOutBack;

    //Additional
    bool inSettings;

    protected override void Awake()
    {
        // Set before base.Awake and before the object is hidden, so LaunchOptionsOverlay can still
        // reach it while it is inactive.
        Instance = this;

        base.Awake();

        allowedToClick = false;
        canvasScaler = GetComponent<CanvasScaler>();
        
        // Remove restore button when not on iOS
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            // Restore is kept only on iOS; elsewhere it is hidden and its two neighbours are moved
            // toward its spot to close the gap.
            restoreButton.gameObject.SetActive(false);

            var resetOldPos = resetDataButton.transform.position;
            var restoreOldPos = restoreButton.transform.position;
            var notificationOldPos = notificaionButton.transform.position;
            // Two halvings move each button a quarter of the way toward the hidden restore button:
            // with reset at y 0 and restore at y 100, the first step gives 50 and the second gives
            // (0 + 50) / 2 = 25; a notification button at 200 goes to 150, then 175.
            resetDataButton.transform.position = (resetOldPos + restoreOldPos) * 0.5f;
            notificaionButton.transform.position = (restoreOldPos + notificationOldPos) * 0.5f;
            
            var resetNewPos = resetDataButton.transform.position;
            var notificationNewPos = notificaionButton.transform.position;
            resetDataButton.transform.position = (resetOldPos + resetNewPos) * 0.5f;
            notificaionButton.transform.position = (notificationOldPos + notificationNewPos) * 0.5f;
        }

        // Starts hidden; the panel only appears through LaunchOptionsOverlay.
        Instance.gameObject.SetActive(false);
    }
    protected override void Start()
    {
        base.Start();
        
        // Kill(true) completes the fade at once, so the background becomes fully transparent
        // without animating.
        bg.DOFade(0, 1).Kill(true);
        setOverlaysToBaseLocation();
            
        setAudioIconForMute(sfxSprite, BAudioManager.SfxMuted);
        setAudioIconForMute(musicSprite, BAudioManager.MusicMuted);

        string version = Application.version;
        // Shown in parentheses after Application.version in the version label.
        uint versionCode = 62;
        
        
        // android version update
        if (Application.platform == RuntimePlatform.Android)
        {
            // move the settings button
            Vector3 tempPos = settingsButton.localPosition;
            // On Android the achievement and leaderboard buttons are removed. Each remaining
            // button moves to the midpoint between its own Y and a removed button's Y. Their
            // positions are read before Destroy, which Unity carries out at the end of the frame.
            tempPos.y = (tempPos.y + achievementButton.localPosition.y) / 2f;
            settingsButton.localPosition = tempPos;
        
            // move the rate us button
            tempPos = rateUsButton.localPosition;
            tempPos.y = (tempPos.y + leaderboardButton.localPosition.y) / 2f;
            rateUsButton.localPosition = tempPos;
        
            // move the credits button
            tempPos = creditsButton.localPosition;
            tempPos.y = (tempPos.y + achievementButton.localPosition.y) / 2f;
            creditsButton.localPosition = tempPos;

            // destroy the two buttons
            Destroy(achievementButton.gameObject);
            Destroy(leaderboardButton.gameObject);
        }

        versionText.text = $"v{version} ({versionCode})";
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
        
        // Every opening starts on the options panel, even if the overlay was last closed from
        // settings.
        inSettings = false;
        
        setOverlaysToBaseLocation();
        updateNotificationText();
        
        allowedToClick = false;
        
        // SetUpdate(true) lets the background fade run even while Time.timeScale is 0.
        bg.DOColor(bgColor, tweenTime).SetEase(Ease.Linear).SetUpdate(true);
        
        // Slides options from its off-screen spot to x 0 after a 0.06 s delay; clicks are enabled
        // only once it arrives.
        tweenEntireOverlay(optionsOverlay, 0f, 0.06f, setAllowedToClickTrue);
    }
    void OnDestroy()
    {
        Instance = null;
    }
    
    public void OnSettings()
    {
        if (!allowedToClick) return;

        PlayUISfx(CFUISfx.ButtonForward);
            
        allowedToClick = false;
        inSettings = true;
        
        // Options leaves one reference width to the left while settings arrives at 0; both moves
        // take 0.5 s, so clicks resume when the pair settles.
        tweenEntireOverlay(optionsOverlay, -canvasScaler.referenceResolution.x, 0, setAllowedToClickTrue);
        tweenEntireOverlay(settingsOverlay, 0f);
    }
    public void OnRateUs()
    {
        if (!allowedToClick) return;

        PlayUISfx(CFUISfx.ButtonForward);

        // Picks the store page by installer name: the Amazon appstore installer gets one URL, and
        // any other installer gets the Google Play page.
        string url = Application.installerName == @"com.amazon.venezia"        // Check for amazon store.
            ? @"http://www.amazon.com/gp/mas/dl/android?p=com.example.partydash"
            : @"https://play.google.com/store/apps/details?id=com.example.partydash";

        Application.OpenURL(url);   
    }
    public void OnCheevos()
    {
        if (!allowedToClick) return;

        PlayUISfx(CFUISfx.ButtonForward);
    }
    public void OnLeaderboards()
    {
        if (!allowedToClick) return;
        
        PlayUISfx(CFUISfx.ButtonForward);
    }
    public void OnCredits()
    {
        if (!allowedToClick) return;

        PlayUISfx(CFUISfx.ButtonForward);
        
        goToScene("Credits");
    }
    public void OnTermsOfUse()
    {
        // Only forwards to the title scene's handler; no sound is played here, and nothing happens
        // while TitleOverlay is unset.
        if (allowedToClick && TitleOverlay != null)
        {
            TitleOverlay.OnTermsOfUse();
        }
    }
    
    public void OnPrivacyPolicy()
    {
        if (allowedToClick && TitleOverlay != null)
        {
            TitleOverlay.OnPrivacyPolicy();
        }
    }
    
    public void OnCloseOptions()
    {
        if (!allowedToClick) return;
            
        PlayUISfx(CFUISfx.ButtonBackward);

        allowedToClick = false;
        
        // Settings changed while the panel was open are written before it leaves.
        SaveLoadManager.Save();
        
        tweenEntireOverlay(optionsOverlay, canvasScaler.referenceResolution.x);
        // The fade starts 0.15 s after the slide. Its completion re-enables clicks and hides the
        // object, so the next LaunchOptionsOverlay triggers OnEnable again.
        bg.DOFade(0, tweenTime).SetEase(Ease.Linear).SetDelay(0.15f).OnComplete(() =>
        {
            setAllowedToClickTrue();
            Instance.gameObject.SetActive(false);
        });
    }

    public void OnDebug()
    {
        BDebugOverlay.LaunchDebug(false);
    }
    
    ///Settings
    public void OnToggleMusicMute()
    {
        if (!allowedToClick) return;

        PlayUISfx(CFUISfx.ButtonForward);
        
        BAudioManager.Instance.ToggleMuteSound(AudioType.Music);

        // The icon is refreshed from BAudioManager's flag after the toggle, so it shows the
        // resulting state instead of assuming a flip.
        setAudioIconForMute(musicSprite, BAudioManager.MusicMuted);
    }
    public void OnToggleSfxMute()
    {
        if (!allowedToClick) return;

        PlayUISfx(CFUISfx.ButtonForward);
        
        BAudioManager.Instance.ToggleMuteSound(AudioType.Sfx);

        setAudioIconForMute(sfxSprite, BAudioManager.SfxMuted);
    }
    public void OnRestorePurchases()
    {
        // Unlike the other settings handlers, this one does not check allowedToClick or play a
        // sound.
        StoreListener.RestorePurchases();
    }
    
    public void OnResetData()
    {
        if (!allowedToClick) return;
        
        PlayUISfx(CFUISfx.ButtonBackward);
        
        // Nothing is reset until the confirm overlay's button calls doReset.
        BGenericConfirmOverlay.SpawnConfirm("Reset Data",
            "Are you sure you want to reset? All save data will be lost.",
            "Reset",
            doReset);
    }

    private void doReset()
    {
        // Defaults are saved and the store listener is cleared, then the Title scene is reloaded
        // so it starts from the fresh data.
        SaveLoadManager.SaveDefaultValues();
        StoreListener.ClearListener();
        
        BEmptySceneDebug.GoToScene("Title", true, false);
    }
    
    public void OnNotifications()
    {
        if (!allowedToClick) return;

        // XOR with true flips the flag; the forward or backward sound then matches the new state.
        GameNotifications.AllowNotifications ^= true;
        
        if (GameNotifications.AllowNotifications)
        {
            PlayUISfx(CFUISfx.ButtonForward);
        }
        else
        {
            PlayUISfx(CFUISfx.ButtonBackward);
        }
            
        updateNotificationText();
    }

    public void OnCloseSettings()
    {
        if (!allowedToClick) return;
        
        PlayUISfx(CFUISfx.ButtonBackward);
        
        // inSettings is cleared here, so a later Escape closes the options panel.
        allowedToClick = false;
        inSettings = false;

        SaveLoadManager.Save();
        
        // Options slides back to 0 while settings returns to its off-screen right position.
        tweenEntireOverlay(optionsOverlay, 0, 0, setAllowedToClickTrue);
        tweenEntireOverlay(settingsOverlay, canvasScaler.referenceResolution.x);
    }
    
    ///Helpers
    void setAudioIconForMute(Image _image, bool _muted)
    {
        // Muted icons are tinted grey and unmuted ones white; the sprite itself is not changed.
        _image.color = _muted ? Color.grey : Color.white;
    }

    void setOverlaysToBaseLocation()
    {
        // One reference width to the right is the hidden start point for every slide-in; with a
        // 1080-wide reference, both panels sit at x 1080.
        optionsOverlay.localPosition = Vector2.right * canvasScaler.referenceResolution.x;
        settingsOverlay.localPosition = Vector2.right * canvasScaler.referenceResolution.x;
    }

    void updateSoundButtonForState(Button _button, Sprite _src)
    {
        for (int i = 0; i < _button.transform.childCount; i++)
        {
            GameObject child = _button.transform.GetChild(i).gameObject;
            child.GetComponent<Image>().sprite = _src;
        }
    }
    
    /// <summary>
    /// Slides a panel's local X to _to over 0.5 s with the shared InOutBack ease after _delay
    /// seconds, then calls _onComplete if one was given.
    /// </summary>
    static void tweenEntireOverlay(Transform _overlay, float _to, float _delay = 0f, Action _onComplete = null)
    {
        _overlay.DOLocalMoveX(_to, 0.5f).SetDelay(_delay).SetEase(panelMotionTween).OnComplete(() =>
        {
            if (_onComplete != null)
            {
                _onComplete();
            }
        });
    }

    void updateNotificationText()
    {
        // Every label in notificationTexts gets the same "On" or "Off" text; an empty array leaves
        // nothing to update.
        string notif = $"Notifications: {(GameNotifications.AllowNotifications ? "On" : "Off")}";

        for (int i = 0; i < notificationTexts.Length; ++i)
        {
            notificationTexts[i].text = notif;
        }
    }

    /// <summary>
    /// Escape routes to whichever panel is shown; the close methods play the sound and still check
    /// allowedToClick, so escape during a slide does nothing.
    /// </summary>
    protected override void onEscape()
    {
        if (inSettings)
        {
            OnCloseSettings();
            setCanCallEscapeTrue();
        }
        else
        {
            OnCloseOptions();
            setCanCallEscapeTrue();
        }
    }
}
