/*
 * Pauses gameplay and shows the pause menu. Activating the object sets Time.timeScale to 0 and
 * sets IsPaused, and deactivating it sets both back, so hiding the overlay by any path resumes the
 * game. Pause shows the menu and refreshes the mute tints, the action-button tint and the score
 * and coin labels. Resume plays the exit animation and deactivates the object when it finishes.
 * Restart and Quit open a confirm overlay whose callback resets the player, environment and debug
 * state before changing scene.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BPauseOverlay : BBaseOverlay
{
    //Instance access - Singleton Logic
    public static BPauseOverlay Instance { get; private set; }
    /// <summary>
    /// True only between this overlay's OnEnable and OnDisable.
    /// </summary>
    public static bool IsPaused { get; private set; }
        
    //Cached
    [SerializeField] Graphic musicButton;       // Used to mute color
    [SerializeField] Graphic sfxButton;          // Used to mute color
    [SerializeField] Image actionImage;
    
    [SerializeField] TextMeshProUGUI coinCount;
    [SerializeField] TextMeshProUGUI scoreCount;
    [SerializeField] TextMeshProUGUI bestScoreCount;

    //Const
    const float bgFadeTime = 0.2f;
    //Statics
    static readonly Color grey = Color.gray;
    static readonly Color white = Color.white;
    /// <summary>
    /// White at 10 percent alpha, used as the action-button tint while the touch buttons are
    /// invisible.
    /// </summary>
    static readonly Color transparent = new Color(1, 1, 1, 0.1f);

    protected override void Awake()
    {
        base.Awake();

        Instance = this;

        gameObject.SetActive(false);
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();

        // Freezes scaled time on every activation; OnDisable restores it to 1.
        Time.timeScale = 0f;
        IsPaused = true;
        
    }
    void OnDisable()
    {
        System.GC.Collect();
        Time.timeScale = 1f;
        IsPaused = false;
    }
    
    void OnDestroy()
    {
        Instance = null;
    }

    public void LaunchDebug()
    {
        BDebugOverlay.LaunchDebug(true);
    }

    public void Pause()
    {
        // Without a living player there is no pause, and the overlay stays hidden.
        if (PlayerManager.PlayerHandle == null || PlayerManager.PlayerHandle.IsDead)
        {
            return;
        }
        
        gameObject.SetActive(true);
        
        setAudioIconForMute(musicButton, BAudioManager.MusicMuted);
        setAudioIconForMute(sfxButton, BAudioManager.SfxMuted);
        
        updateActionButtons();

        PlayUISfx(CFUISfx.ButtonForward);
        
        // Music channels 0 and 1 are both adjusted with tweenTime; Resume repeats the pair with 1
        // as the first argument.
        BAudioManager.Instance.AdjustMusicVolume(tweenTime, tweenTime, 0);
        BAudioManager.Instance.AdjustMusicVolume(tweenTime, tweenTime, 1);
        
        // The scores are passed to tweenText as floats, with 0 as the start value.
        float targetScore = PlayerManager.CurrentScore;
        float targetBest = PlayerManager.BestScore;
        
        tweenText(0, targetScore, scoreCount, "Score: ");
        tweenText(0, targetBest, bestScoreCount, "Best Score: ");
        UdpateCoinCount();

        animateInScale();
    }
    public void Resume()
    {
        PlayUISfx(CFUISfx.ButtonBackward);
        
        BAudioManager.Instance.AdjustMusicVolume(1, tweenTime, 0);
        BAudioManager.Instance.AdjustMusicVolume(1, tweenTime, 1);
        SaveLoadManager.Save();

        // Deactivating on completion fires OnDisable, so play resumes only after the exit
        // animation ends.
        animateOutScale().OnComplete(() => { gameObject.SetActive(false); });
    }

    public void Restart()
    {
        PlayUISfx(CFUISfx.ButtonForward);

        // In the tutorial, the warning leaves out the lost-score line.
        if (BTutorialManager.InTutorial)
        {
            BGenericConfirmOverlay.SpawnConfirm("Restart?",
                "Are you sure you want to restart?",
                "Restart",
                doRestart);
        }
        else
        {
            BGenericConfirmOverlay.SpawnConfirm("Restart?",
                "Are you sure you want to restart? Your current score will be lost.",
                "Restart",
                doRestart);
        }
    }
    
    public void Info()
    {
        PlayUISfx(CFUISfx.ButtonForward);
        
        BEquippedPerksOverlay.SpawnConfirm(null, () => PlayUISfx(CFUISfx.ButtonBackward));
    }
    
    public void Quit()
    {
        PlayUISfx(CFUISfx.ButtonForward);
        
        // In the tutorial, confirming calls doQuitToTitle, which goes to Title; otherwise it calls
        // doQuit, which goes through GoToUpgrade.
        if (BTutorialManager.InTutorial)
        {
            BGenericConfirmOverlay.SpawnConfirm("Exit to Title",
                "Are you sure you want to quit to Title?",
                "Quit",
                doQuitToTitle);
        }
        else
        {
            BGenericConfirmOverlay.SpawnConfirm("Exit to Shop?",
                "Are you sure you want to quit to Shop? Your current score will be lost.",
                "Quit",
                doQuit);
        }
    }
    
    public void ToggleMusicMute()
    {
        BAudioManager.Instance.ToggleMuteSound(AudioType.Music);
        setAudioIconForMute(musicButton, BAudioManager.MusicMuted);
    }
    public void ToggleSfxMute()
    {
        BAudioManager.Instance.ToggleMuteSound(AudioType.Sfx);
        setAudioIconForMute(sfxButton, BAudioManager.SfxMuted);
    }
    
    public void ToggleInvisibleButton()
    {
        // XOR with true flips the shared invisibility flag; this menu's tint and the touch input
        // buttons are then both updated to match.
        BTouchInputManager.InvisbleButtons ^= true;
        updateActionButtons();
        BTouchInputManager.Instance.SetButtonVisibility();
    }

    public void UdpateCoinCount()
    {
        tweenText(0, PlayerManager.CoinCount, coinCount, string.Empty);
    }
    
    ///Helpers
    void setAudioIconForMute(Graphic _image, bool _muted)
    {
        _image.color = _muted ? grey : white;
    }
    void updateActionButtons()
    {
        actionImage.color = BTouchInputManager.InvisbleButtons ? transparent : white;
    }

    void doCommonReset()
    {
        PlayerManager.Reset();
        EnvironmentManager.Reset();
        BDebugOverlay.Reset();
    }
    
    void doQuit()
    {
        doCommonReset();
        
        GoToUpgrade();
    }
    
    void doQuitToTitle()
    {
        doCommonReset();
        
        GoToTitle();
    }

    void doRestart()
    {
        // Cleared before the common reset; of the three exits, only restart sets this flag.
        BLevelGenerator.LoadFirstStageWithCoins = false;
        doCommonReset();
        
        GoToGameplay();
    }
    
    protected override void onEscape()
    {
        // FindObjectsOfType returns only active objects, so Escape resumes only when this menu is
        // the sole open overlay; otherwise it just re-arms Escape and leaves the other overlays
        // alone.
        BBaseOverlay[] overlays = FindObjectsOfType<BBaseOverlay>();

        if (overlays.Length == 1 && overlays[0] == this)
        {
            Resume();
        }
        else
        {
            setCanCallEscapeTrue();
        }
    }
}
