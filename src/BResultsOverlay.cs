/*
 * Shows the end-of-run results screen. A static entry point records the game over, fades to black,
 * tears down the tile map and effects pool, then activates this overlay; Start runs for the first
 * time at that point. Start snapshots score, XP, level and stage progress, writes the new best
 * score and XP gain to PlayerManager straight away, and sets up the free gift, prize machine and
 * ad buttons. After the background fade-in and fade-to-clear, a coroutine chain replays those
 * gains in order: warp notices, score count-up, XP bar fills with level-ups, then stage progress.
 * Update keeps the free gift countdown and prize machine banner current, and OnDestroy resets and
 * saves player state if the screen was shown.
 */
using DG.Tweening;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BResultsOverlay : BBaseOverlay
{
    #region Private Fields
    /// <summary>
    /// Set in Awake; the static InitResults and cleanMemoryAndLaunchResults use it to reach the
    /// scene's overlay.
    /// </summary>
    private static BResultsOverlay instance;

    [SerializeField]
    private Button watchAdButton = null;
    [SerializeField]
    private Button freeGiftButton = null;
    [SerializeField]
    private Button winAPrizeButton = null;

    [SerializeField]
    private GameObject watchAdCurrencyImage = null;
    [SerializeField]
    private GameObject watchAdGiftImage = null;

    [SerializeField]
    private GameObject prizeRemainingBlock = null;
    [SerializeField]
    private GameObject prizeAvailableBlock = null;

    [SerializeField]
    private TextMeshProUGUI freeGiftCountdownText = null;
    [SerializeField]
    private TextMeshProUGUI freeGiftText = null;
    [SerializeField]
    private GameObject freeGiftIcon = null;

    [SerializeField]
    private TextMeshProUGUI coinCount = null;
    [SerializeField]
    private TextMeshProUGUI scoreCount = null;
    [SerializeField]
    private TextMeshProUGUI bestScoreCount = null;
    [SerializeField]
    private TextMeshProUGUI charNameText = null;

    [SerializeField]
    private Slider xpSlider = null;
    [SerializeField]
    private TextMeshProUGUI levelText = null;
    [SerializeField]
    private TextMeshProUGUI hasPtsIndicator = null;

    [SerializeField]
    private TextMeshProUGUI levelProgressHeader = null;
    [SerializeField]
    private Slider levelProgressSlider = null;
    [SerializeField]
    private Image levelProgressSliderKnobImage = null;
    [SerializeField]
    private Sprite[] charHeadSprites = null;

    [SerializeField]
    private GameObject watchCNParent = null;

    [SerializeField]
    private AudioClip resultsMusic = null;

    [SerializeField]
    private AudioClip scoreTickSound = null;
    [SerializeField]
    private AudioClip newBestScoreSound = null;
    [SerializeField]
    private AudioClip xpFillSound = null;
    [SerializeField]
    private AudioClip levelUpSound = null;
    #endregion

    #region Private Fields
    private bool justGaveAdReward = false;
    /// <summary>
    /// Text inside prizeRemainingBlock, looked up in Awake and rewritten every frame by Update
    /// while that block is showing.
    /// </summary>
    private TextMeshProUGUI coinRemainingCountForWinAPrize;

    /// <summary>
    /// True once Start has run; OnDestroy only resets and saves PlayerManager when the results
    /// screen was actually shown.
    /// </summary>
    private bool wasOpened = false;
    /// <summary>
    /// While true, Update recomputes the free gift countdown each frame and re-enables the banner
    /// when it reaches zero; disableFreeGiftBanner sets it and enableFreeGiftBanner clears it.
    /// </summary>
    private bool tickFreeGiftTimer = false;
    /// <summary>
    /// Chosen in Start and passed to AdManager.PlayAdForType by AdGift, so it decides the ad's
    /// reward type and which icon the ad button shows.
    /// </summary>
    private bool earnCoins = false;

    // SavedSTats
    private bool wasAtLevelCap = false;

    // Score
    private float curScore = 0;
    /// <summary>
    /// Best score before this run; PlayerManager.BestScore is overwritten in Start, so this is what
    /// later checks compare curScore against to know whether a new best was set.
    /// </summary>
    private float oldBestScore = 0;

    // XP
    private int level = 0;
    /// <summary>
    /// Pre-gain XP state from Start; tweenXPSlider starts the bar at xp / xpToNext and animates
    /// towards targetXP measured against the same xpToNext.
    /// </summary>
    private int xp = 0;
    private float xpToNext = 0;
    private int targetXP = 0;

    private int furthestEnvReached = 0;
    /// <summary>
    /// Stage progress fraction computed in Start from the environment and the levels cleared in it;
    /// it also scales the slider's tween duration.
    /// </summary>
    private float levelProgressSliderValue = 0;
    #endregion

    #region Properties
    /// <summary>
    /// Set when a run ends and cleared in Awake; InitResults checks it so a second call during the
    /// fade cannot start the results again.
    /// </summary>
    public static bool GameOver
    {
        get;
        private set;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Runs under the black screen: destroys the tk2d tile map's render data and its parent object
    /// plus the effects pool, then activates the overlay, which triggers its first Start because
    /// Awake left it inactive.
    /// </summary>
    private static void cleanMemoryAndLaunchResults()
    {
        tk2dTileMap map = FindObjectOfType<tk2dTileMap>();
        if (map != null)
        {
            Destroy(map.renderData);
            Destroy(map.transform.parent.gameObject);
        }

        BEffectsPool.Instance.CleanUpPools();
        Destroy(BEffectsPool.Instance.gameObject);
        instance.gameObject.SetActive(true);
    }
    #endregion

    #region Public Methods
    public static void InitResults()
    {
        // Only proceeds when no game over is in progress and the overlay exists but is hidden, so
        // repeated calls from gameplay are ignored.
        if (!GameOver && instance != null && !instance.gameObject.activeSelf)
        {
            GameOver = true;

            BScreenFade.StartFadeToBlack(1f, false, new Action(cleanMemoryAndLaunchResults));
        }
    }

    #region MonoBehaviour
    protected override void Awake()
    {
        base.Awake();
        instance = this;
        GameOver = false;
        coinRemainingCountForWinAPrize = prizeRemainingBlock.GetComponentInChildren<TextMeshProUGUI>();
        // Hidden right after setup so Start is deferred until cleanMemoryAndLaunchResults enables
        // the object.
        gameObject.SetActive(false);
    }

    protected override void Start()
    {
        base.Start();
        wasOpened = true;

        // Grab the current env being played
        furthestEnvReached = EnvironmentManager.Environment;

        // Read before EnvironmentManager.Reset clears it; destroyedCount feeds both the stage
        // header and the progress slider.
        int destroyedCount = EnvironmentManager.Level;
        EnvironmentManager.Reset();

        PlayerManager.DecrementCurrentGearUse();

        // Score
        curScore = PlayerManager.CurrentScore;
        oldBestScore = PlayerManager.BestScore;
        // Shows the old best first; resultsAnimations swaps in the new best after the score
        // count-up.
        bestScoreCount.text = string.Format("Best Score: {0}", oldBestScore.ToString("n0"));

        if (curScore > oldBestScore)
        {
            PlayerManager.BestScore = curScore;
        }

        // XP & level
        AcquiredStats curAS = PlayerManager.CurrentAcquiredStat;
        wasAtLevelCap = AcquiredStats.IsAtLevelCap(curAS.Level);
        xp = curAS.XP;
        xpToNext = curAS.XPTillNextLevel;
        level = curAS.Level;

        charNameText.text = ShopItemInventory.Characters[PlayerManager.ActiveCharacter.GetIndex<Character>()].Name;
        setLevelText(level);
        // The bar starts at the pre-run fraction, e.g. 300 of 500 XP gives 0.6.
        xpSlider.value = xp / xpToNext;

        // Do the calculation now so the slider can juice out the added XP as fancy visual
        targetXP = curAS.IncrementXP(curScore);
        coinCount.text = PlayerManager.CoinCount.ToString();

        // Each environment starts the bar at a base offset and adds 0.085 per level cleared; e.g.
        // Beach with destroyedCount 2 gives 0.44 + 0.17 = 0.61. Any other environment fills the
        // bar completely.
        if (furthestEnvReached == (int)Environment.Vegas)
        {
            levelProgressSliderValue = 0.11f + (destroyedCount * 0.085f);
        }
        else if (furthestEnvReached == (int)Environment.Beach)
        {
            levelProgressSliderValue = 0.44f + (destroyedCount * 0.085f);
        }
        else if (furthestEnvReached == (int)Environment.Junkyard)
        {
            levelProgressSliderValue = 0.74f + (destroyedCount * 0.085f);
        }
        else
        {
            levelProgressSliderValue = 1f;
        }

        // Both values are zero-based, so environment index 1 with 2 levels cleared reads "Reached
        // Stage 2-3".
        levelProgressHeader.text = string.Format("Reached Stage {0}-{1}", furthestEnvReached + 1, destroyedCount + 1);

        // Picks the knob sprite whose asset name matches the active character's ToString; with no
        // match the knob keeps its current sprite.
        for (int i = 0; i < charHeadSprites.Length; i++)
        {
            if (charHeadSprites[i].name == PlayerManager.ActiveCharacter.ToString())
            {
                levelProgressSliderKnobImage.sprite = charHeadSprites[i];
                break;
            }
        }

        // Order matters: the background fades in, unused assets are unloaded, the screen fades to
        // clear, and only then does resultsAnimations start, so the counters animate on a visible
        // screen.
        animateInScale().OnComplete(new TweenCallback(() =>
        {
            UnityEngine.Resources.UnloadUnusedAssets();

            if (wasAtLevelCap)
            {
                // Already at the cap, show the slider full
                xpSlider.value = 1;
            }

            BScreenFade.StartFadeToClear(tweenTime, false, new Action(() =>
            {
                StartCoroutine(resultsAnimations());
            }));
        }));

        // Enable / disable free gift
        if (!BDebugOverlay.ForceFreeGiftOnNextDeath && DateTime.UtcNow - GiftSpawner.Instance.TimeSinceLastFreeGift < GiftSpawner.HoursTillFreeGift[GiftSpawner.Instance.FreeGiftWaitTier])
        {
            // The gift is still on cooldown when the time since the last free gift is shorter than
            // the wait for the current tier; the debug flag forces the banner on.
            StartCoroutine(disableFreeGiftBanner(false));
        }
        else
        {
            enableFreeGiftBanner();
        }

        // The prize machine button is hidden for this screen when neither hats nor perks remain to
        // be won.
        if (!GiftAvailability.AnyHatsRemaining() && !GiftAvailability.AnyPerksRemaining())
        {
            winAPrizeButton.gameObject.SetActive(false);
        }

        // Lowered on every results screen; the ad button stays visible only when the counter is
        // zero and a connection is available.
        AdManager.DecrementRoundsSinceLastEarnOpportunity();
        StartCoroutine(BInternetConnection.IsInternetAvailable((bool available) =>
        {
            if (available)
            {
                watchCNParent.SetActive(true);

                if (AdManager.RoundsSinceLastEarnOpportunity == 0)
                {
                    if (!GiftAvailability.AnyPerksRemaining() && !GiftAvailability.AnyHatsRemaining())
                    {
                        earnCoins = true;
                    }
                    else
                    {
                        // While gifts remain, about 80 percent of ad offers pay coins and the rest
                        // a gift; with none left the offer is coins.
                        earnCoins = UnityEngine.Random.Range(0.0f, 1.0f) <= 0.8f ? true : false;
                    }

                    watchAdCurrencyImage.SetActive(earnCoins);
                    watchAdGiftImage.SetActive(!earnCoins);
                }
                else
                {
                    watchAdButton.gameObject.SetActive(false);
                }
            }
            else
            {
                watchAdButton.gameObject.SetActive(false);
            }
        }));

        BAudioManager.Instance.PlayMusic(resultsMusic, null, 0f);
    }

    private void OnDestroy()
    {
        // Stops the repeating score tick if the screen is destroyed during the count-up.
        CancelInvoke();

        if (wasOpened)
        {
            PlayerManager.Reset();
            SaveLoadManager.Save();
        }
    }

    protected override void Update()
    {
        base.Update();

        // Free gift timer
        if (tickFreeGiftTimer)
        {
            bool isDone = updateTimerTextAndCheckIfDone();
            if (isDone)
            {
                enableFreeGiftBanner();
            }
        }

        // The prize machine needs 200 coins; the activeSelf checks mean the blocks and button only
        // change when the balance crosses that line, not every frame.
        if (PlayerManager.CoinCount >= 200)
        {
            if (!prizeAvailableBlock.activeSelf)
            {
                prizeAvailableBlock.SetActive(true);
                prizeRemainingBlock.SetActive(false);
                winAPrizeButton.interactable = true;
            }
        }
        else
        {
            if (!prizeRemainingBlock.activeSelf)
            {
                prizeAvailableBlock.SetActive(false);
                prizeRemainingBlock.SetActive(true);
                winAPrizeButton.interactable = false;
            }
        }

        if (prizeRemainingBlock.activeSelf)
        {
            // E.g. 150 coins shows "Prize Machine in 50 ".
            coinRemainingCountForWinAPrize.text = string.Format("Prize Machine in {0} ", 200 - PlayerManager.CoinCount);
        }
        else
        {
            // PrizeMachine disables the button while its overlay is open; this re-enables it once
            // that overlay has closed and the balance still qualifies.
            if (!winAPrizeButton.interactable && !BWinAPrizeOverlay.OverlayOpen)
            {
                winAPrizeButton.interactable = true;
            }
        }
    }

    protected override Tweener animateInScale()
    {
        // Fades the background from clear to its configured color; SetUpdate(true) makes the tween
        // ignore Time.timeScale.
        Color targetColor = bgColor;
        bg.color = Color.clear;

        return bg.DOColor(targetColor, tweenTime).SetUpdate(true);
    }
    #endregion

    private void setLevelText(int _targetLevel)
    {
        levelText.text = string.Format("Level: {0}", _targetLevel);
    }

    #region Coroutines
    /// <summary>
    /// Runs the result animations in sequence, each step waiting for the previous: warp notices,
    /// score count-up, a pause for the best-score punch, XP bar, then stage progress.
    /// </summary>
    private IEnumerator resultsAnimations()
    {
        // Show warp message
        yield return StartCoroutine(checkForWarp(furthestEnvReached));

        float punchTime = tweenTime;

        // A zero score skips the count-up and its one second wait.
        if (curScore > 0)
        {
            // Tween the score out, and best score does a punch scale if dethroned
            tweenText(0f, curScore, scoreCount, string.Empty, new Action(() =>
            {
                // The tick sound started below repeats every 0.05 s until the score tween's
                // completion callback cancels it here.
                CancelInvoke("playScoreTickSound");

                if (curScore > oldBestScore)
                {
                    bestScoreCount.transform.DOPunchScale(Vector3.one * 0.2f, punchTime, 10, 1f);
                    bestScoreCount.text = string.Format("Best Score: {0}", PlayerManager.BestScore.ToString("n0"));
                    BAudioManager.Instance.CreateAndPlayAudio(newBestScoreSound);
                }
            }));

            InvokeRepeating("playScoreTickSound", 0f, 0.05f);

            yield return new WaitForSeconds(1f);
        }

        if (curScore > oldBestScore)
        {
            // Gives the best-score punch, started in the count-up callback, time to finish before
            // the XP bar moves.
            yield return new WaitForSeconds(punchTime + tweenDelayTime);
        }

        // XP
        yield return StartCoroutine(tweenXPSlider(level, xp, xpToNext, targetXP));
        yield return new WaitForSeconds(tweenDelayTime);

        // Level progress slider tween -- slider value is set in Start
        yield return StartCoroutine(tweenSliderCore(0f, levelProgressSliderValue, levelProgressSliderValue * 3f, levelProgressSlider, Ease.OutQuad, 0.5f));
        yield return new WaitForSeconds(tweenDelayTime);
    }

    private void playScoreTickSound()
    {
        BAudioManager.Instance.CreateAndPlayAudio(scoreTickSound, false, tweenTime);
    }

    /// <summary>
    /// Unlocks warp points the player has now reached, saves them, then shows one notice at a time:
    /// the Beach notice at once, the Junkyard notice only after the confirm overlay has closed. The
    /// coroutine ends once the last notice is dismissed.
    /// </summary>
    private IEnumerator checkForWarp(int _env)
    {
        if (_env >= (int)Environment.Beach && !BLevelProgress.CanWarpToBeach)
        {
            BLevelProgress.CanWarpToBeach = true;
            BGenericConfirmOverlay.SpawnNoticeOverlay("New Warp Location!", "You can now warp directly to the Beach at the start of a run!", null);
        }

        bool needToShowJunkyard = false;
        if (_env >= (int)Environment.Junkyard && !BLevelProgress.CanWarpToJunkyard)
        {
            BLevelProgress.CanWarpToJunkyard = true;
            needToShowJunkyard = true;
        }

        SaveLoadManager.Save();

        while (BGenericConfirmOverlay.Instance.gameObject.activeSelf)
        {
            yield return null;
        }

        if (needToShowJunkyard)
        {
            BGenericConfirmOverlay.SpawnNoticeOverlay("New Warp Location!", "You can now warp directly to the Junkyard at the start of a run!", null);
        }

        while (BGenericConfirmOverlay.Instance.gameObject.activeSelf)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Scales the level label up over 0.15 s, swaps in the new level at full size, scales back
    /// down, and holds the caller for 1.05 s in total.
    /// </summary>
    private IEnumerator doLevelUpAnimation(int _targetLevel)
    {
        BAudioManager.Instance.CreateAndPlayAudio(levelUpSound);

        levelText.DOScale(1.5f, 0.15f).SetEase(Ease.Linear).OnComplete(new TweenCallback(() =>
        {
            setLevelText(_targetLevel);
            levelText.DOScale(1f, 0.15f).SetEase(Ease.Linear);
        }));

        yield return new WaitForSeconds(1.05f);
    }

    /// <summary>
    /// Optionally waits, snaps the slider to _start, then tweens to _end and yields until the tween
    /// completes.
    /// </summary>
    private static IEnumerator tweenSliderCore(float _start, float _end, float _totalTIme, Slider _slider, Ease _ease, float _delay = 0f)
    {
        if (_delay > 0)
        {
            yield return new WaitForSeconds(_delay);
        }

        _slider.value = _start;

        Tweener t = _slider.DOValue(_end, _totalTIme).SetEase(_ease);
        yield return t.WaitForCompletion();
    }

    /// <summary>
    /// Replays the XP gain on the bar: a first fill from the old fraction, one full fill per extra
    /// level gained, then a partial fill for leftover XP, with a level-up animation at each full
    /// bar. At the level cap or with unchanged XP the bar is left alone and only the stat point
    /// badge is handled.
    /// </summary>
    private IEnumerator tweenXPSlider(int _oldLevel, int _oldXP, float _oldXPToNext, int _targetXP)
    {
        if (!wasAtLevelCap && _targetXP != _oldXP)
        {
            float fullSlideTime = xpFillSound.length;
            // Read after Start already applied the XP, so its Level and XP are the post-run values
            // the loops below catch up to.
            AcquiredStats currentAS = PlayerManager.CurrentAcquiredStat;

            // Worked case: old 300 of 500 and target 800 give 0.6 and an unclamped 1.6, clamped to
            // 1.
            float currentPercent = (float)_oldXP / _oldXPToNext;
            float targetUnclampedPercent = (float)_targetXP / _oldXPToNext;
            float targetPercent = Mathf.Clamp01(targetUnclampedPercent);

            // No need to slide if nothing has changed...
            if (Mathf.Approximately(currentPercent, targetPercent))
            {
                yield break;
            }

            float percentToTravel = targetPercent - currentPercent;
            // Short moves still take half the sound's length; 0.6 to 1 is 0.4 of the bar, so it
            // takes 0.5 × fullSlideTime.
            float remainingTime = (percentToTravel) < 0.5f ? 0.5f * fullSlideTime : percentToTravel * fullSlideTime;

            // Linear when the XP overflows into a level-up, so the bar runs straight into the next
            // fill; OutQuad when it stops short and settles.
            Ease initialEase = targetUnclampedPercent > targetPercent ? Ease.Linear : Ease.OutQuad;
            AudioSource xpSound = BAudioManager.Instance.CreateAndPlayAudio(xpFillSound, false, 0.5f);

            yield return StartCoroutine(tweenSliderCore(currentPercent, targetPercent, remainingTime, xpSlider, initialEase));


            if (xpSound != null)
            {
                Destroy(xpSound.gameObject);
            }

            // Did you level up!?!
            if (Mathf.Approximately(1f, targetPercent))
            {
                yield return StartCoroutine(doLevelUpAnimation(_oldLevel + 1));
                xpSlider.value = 0f;
            }

            // Incremented even without a level-up; when the bar stopped short this makes _oldLevel
            // exceed currentAS.Level, skipping both the loop and the leftover fill below.
            _oldLevel++;

            // Did you level up more than once!?!?
            while (_oldLevel < currentAS.Level)
            {
                // Each extra level gained gets a full linear fill and its own level-up animation.
                xpSound = BAudioManager.Instance.CreateAndPlayAudio(xpFillSound, false, 0.5f);

                yield return StartCoroutine(tweenSliderCore(0f, 1f, fullSlideTime, xpSlider, Ease.Linear));

                Destroy(xpSound.gameObject);
                yield return StartCoroutine(doLevelUpAnimation(_oldLevel + 1));

                xpSlider.value = 0f;
                _oldLevel++;
            }

            // May have leveled up to reach cap
            if (AcquiredStats.IsAtLevelCap(PlayerManager.CurrentAcquiredStat.Level))
            {
                // At the cap the bar is left full instead of empty.
                xpSlider.value = 1f;
            }
            else
            {
                // Not at the cap, didn't reach next level, but still have some XP to put onto the bar
                if (_oldLevel == currentAS.Level && currentAS.XP > 0)
                {
                    // After the last level-up the leftover XP becomes the new fraction; e.g. 100
                    // of 600 fills to about 0.17 in half the sound's length.
                    targetPercent = Mathf.Clamp01((float)currentAS.XP / (float)currentAS.XPTillNextLevel);
                    remainingTime = targetPercent < 0.5f ? 0.5f * fullSlideTime : targetPercent * fullSlideTime;

                    xpSound = BAudioManager.Instance.CreateAndPlayAudio(xpFillSound, false, 0.5f);
                    yield return StartCoroutine(tweenSliderCore(0f, targetPercent, remainingTime, xpSlider, Ease.OutQuad));
                    Destroy(xpSound.gameObject);

                    // If full, do leveling up since could happen if character was at 450 needed 500 and got 50 -- no harm
                    if (Mathf.Approximately(1f, targetPercent))
                    {
                        yield return StartCoroutine(doLevelUpAnimation(_oldLevel + 1));

                        if (!AcquiredStats.IsAtLevelCap(PlayerManager.CurrentAcquiredStat.Level))
                        {
                            xpSlider.value = 0f;
                        }
                    }
                }
            }
        }

        // Got a stat point!
        if (PlayerManager.CurrentAcquiredStat.StatPoints > 0)
        {
            // The badge reads e.g. "1pt!" or "3pts!"; it pops in from zero scale, then pulses
            // between full size and 0.9 without end.
            string ptStrPostFix = PlayerManager.CurrentAcquiredStat.StatPoints > 1 ? "pts!" : "pt!";
            hasPtsIndicator.text = string.Format("{0}{1}", PlayerManager.CurrentAcquiredStat.StatPoints, ptStrPostFix);
            hasPtsIndicator.gameObject.SetActive(true);

            hasPtsIndicator.DOScale(0f, tweenTime).From().OnComplete(new TweenCallback(() =>
            {
                hasPtsIndicator.DOScale(0.9f, textTweenTime).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
            }));
        }
    }

    private bool updateTimerTextAndCheckIfDone()
    {
        // Remaining is the tier wait minus the time since the last free gift; e.g. a 4 h wait with
        // 2 h 30 m elapsed shows "Free Gift in 1h 30m". Under an hour it shows minutes and seconds
        // instead.
        TimeSpan timeRemainingTillFreeGift = GiftSpawner.HoursTillFreeGift[GiftSpawner.Instance.FreeGiftWaitTier] - (DateTime.UtcNow - GiftSpawner.Instance.TimeSinceLastFreeGift);

        int hours = timeRemainingTillFreeGift.Hours;
        int minutes = timeRemainingTillFreeGift.Minutes;
        int seconds = timeRemainingTillFreeGift.Seconds;

        if (timeRemainingTillFreeGift.TotalSeconds > 0)
        {
            if (hours > 0)
            {
                freeGiftCountdownText.text = string.Format("Free Gift in {0}h {1}m", hours, minutes);
            }
            else
            {
                freeGiftCountdownText.text = string.Format("Free Gift in {0}m {1}s", minutes, seconds);
            }
        }

        // The text is left untouched once the time is up; a true result makes Update switch to the
        // gift banner.
        return timeRemainingTillFreeGift.TotalSeconds <= 0;
    }
    #endregion

    #region Unity Ad Events
    private void onAdWatched()
    {
        // Shrinks and hides the ad button and resets the rounds counter that Start counts down
        // before offering the ad again.
        watchAdButton.transform.DOScale(0.0f, tweenTime).SetEase(Ease.InBack).OnComplete(delegate ()
        {
            watchAdButton.gameObject.SetActive(false);
        });

        AdManager.ResetRoundsSinceLastEarnOpportunity();
    }

    #endregion

    #region UI Button Methods
    public void AdGift()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonForward, 0.6f);

        // Disabled at once so the ad cannot be requested twice while it plays; onAdWatched runs
        // through the returned callback.
        watchAdButton.interactable = false;

        CallbackHelper callback = AdManager.PlayAdForType(AdManager.CFAdType.EarnResults, earnCoins);
        callback.Add(new CallbackHelper.CallbackType(onAdWatched));
    }

    public void FreeGift()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonForward, 0.6f);

        // Restarts the cooldown before swapping the banner, so the countdown shown afterwards
        // starts from the full tier wait; the 1 s delay lets the gift overlay spawn first.
        GiftSpawner.ResetTimeSinceLastFreeGift();
        StartCoroutine(disableFreeGiftBanner(true));

        BGiftOverlay.SpawnGift(GiftSpawner.GetItemForFreeGift());
    }

    public void PrizeMachine()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonForward, 0.6f);

        winAPrizeButton.interactable = false;

        // The prize overlay is spawned under the black screen, then the screen fades back; Update
        // re-enables the button once it closes.
        BScreenFade.StartFadeToBlack(tweenTime, false, new Action(() =>
        {
            BWinAPrizeOverlay.SpawnWinAPrize();
            BScreenFade.StartFadeToClear(tweenTime, false);
        }));
    }

    public void Replay()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonBackward, 0.6f);
        GoToGameplay();
    }

    public void Continue()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonBigSound, 0.6f);
        GoToUpgrade();
    }

    private void enableFreeGiftBanner()
    {
        // Stops the countdown, then swaps the countdown text for the gift label and icon and
        // unlocks the button.
        tickFreeGiftTimer = false;

        // Kill(true) completes each freshly made tween at once, so these lines only put both texts
        // into a known state before the real fade starts.
        freeGiftText.DOFade(0f, tweenTime).OnComplete(delegate ()
        {
            freeGiftText.gameObject.SetActive(true);

        }).Kill(true);

        freeGiftCountdownText.DOFade(1f, tweenTime).Kill(true);
        freeGiftCountdownText.gameObject.SetActive(false);

        freeGiftCountdownText.DOFade(0f, tweenTime).SetEase(Ease.Linear).OnComplete(delegate()
        {
            freeGiftCountdownText.gameObject.SetActive(false);

            freeGiftText.gameObject.SetActive(true);
            freeGiftText.DOFade(1f, tweenTime).SetEase(Ease.Linear);

            freeGiftIcon.SetActive(true);
            freeGiftButton.interactable = true;
        });
    }

    /// <summary>
    /// Mirror of enableFreeGiftBanner: starts the countdown ticking, locks the button, optionally
    /// waits 1 s, then fades the gift label out and the countdown in, filling its text when the
    /// fade ends.
    /// </summary>
    private IEnumerator disableFreeGiftBanner(bool _waitForGiftSpawn)
    {
        tickFreeGiftTimer = true;

        freeGiftButton.interactable = false;

        if (_waitForGiftSpawn)
        {
            yield return new WaitForSeconds(1f);
        }

        freeGiftCountdownText.DOFade(0f, tweenTime).OnComplete(delegate ()
        {
            freeGiftCountdownText.gameObject.SetActive(true);

        }).Kill(true);


        freeGiftText.DOFade(1f, tweenTime).Kill(true);
        freeGiftText.gameObject.SetActive(false);

        freeGiftText.DOFade(0f, tweenTime).SetEase(Ease.Linear).OnComplete(delegate()
        {
            freeGiftCountdownText.gameObject.SetActive(true);
            freeGiftText.gameObject.SetActive(false);
            freeGiftIcon.SetActive(false);

            freeGiftCountdownText.DOFade(1f, tweenTime).SetEase(Ease.Linear).OnComplete(delegate ()
            {
                updateTimerTextAndCheckIfDone();
            });
        });
    }
    #endregion

    /// <summary>
    /// Back/escape behaves like the Continue button.
    /// </summary>
    protected override void onEscape()
    {
        Continue();
    }
    #endregion
}
