using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// A black Image on its own Canvas, faded in or out on unscaled time so fades also run while the
/// game is paused. The fader is made on first use in each scene and goes away with the scene. Only
/// one fade runs at a time: starting a fade while another runs ends the old one first and still
/// runs its callback; StopAllFades ends it without running the callback.
/// It is used at scene and secret-room transitions.
/// </summary>
public class BScreenFade : MonoBehaviour
{
    private static BScreenFade instance;

    [SerializeField] private Image fadeImage;

    private Tween fadeTween;
    private Action pendingCallback;
    /// <summary>
    /// Counts fades, so a completion reported by an older, killed tween is ignored.
    /// </summary>
    private int fadeId;

    /// <summary>
    /// True from the start call (delay included) until the fade finishes or is stopped.
    /// </summary>
    public static bool IsFading
    {
        get { return instance != null && instance.fadeTween != null; }
    }

    /// <summary>
    /// Fades to opaque black over _time after _delay seconds, then runs _onComplete once.
    /// _startFromClear snaps the screen to clear first.
    /// </summary>
    public static void StartFadeToBlack(float _time, bool _startFromClear = false, Action _onComplete = null, float _delay = 0f)
    {
        startFade(1f, _time, _startFromClear, _onComplete, _delay);
    }

    /// <summary>
    /// Fades to clear over _time after _delay seconds, then runs _onComplete once.
    /// _startFromBlack snaps the screen to black first (used when a new scene fades in).
    /// </summary>
    public static void StartFadeToClear(float _time, bool _startFromBlack = false, Action _onComplete = null, float _delay = 0f)
    {
        startFade(0f, _time, _startFromBlack, _onComplete, _delay);
    }

    /// <summary>
    /// Ends the running fade where it is and drops its callback, so a skipped step cannot also move
    /// a flow forward.
    /// </summary>
    public static void StopAllFades()
    {
        if (instance != null)
        {
            instance.killFade();
        }
    }

    /// <summary>
    /// Fades to black, then loads _scene.
    /// </summary>
    public static void FadeToScene(string _scene, bool _startFromClear, float _time)
    {
        StartFadeToBlack(_time, _startFromClear, () => SceneManager.LoadScene(_scene));
    }

    private static void startFade(float _targetAlpha, float _time, bool _startFromOpposite, Action _onComplete, float _delay)
    {
        // A fade still running is ended first; its callback runs now and may itself start a fade,
        // which is ended in turn, so the fade asked for last is the one left running.
        while (instance != null && instance.fadeTween != null)
        {
            Action superseded = instance.pendingCallback;
            instance.killFade();

            if (superseded != null)
            {
                superseded();
            }
        }

        getOrCreate().beginFade(_targetAlpha, _time, _startFromOpposite, _onComplete, _delay);
    }

    private static BScreenFade getOrCreate()
    {
        if (instance == null)
        {
            GameObject go = new GameObject("ScreenFade");
            // Awake sets instance and builds the canvas and image.
            go.AddComponent<BScreenFade>();
        }

        return instance;
    }

    private void Awake()
    {
        instance = this;

        if (fadeImage == null)
        {
            if (GetComponent<Canvas>() == null)
            {
                // Drawn over every other canvas.
                gameObject.AddComponent<Canvas>().sortingOrder = short.MaxValue;
            }

            // Stretched over the whole screen.
            GameObject imageObject = new GameObject("FadeImage");
            imageObject.transform.SetParent(transform, false);
            RectTransform rect = imageObject.AddComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            fadeImage = imageObject.AddComponent<Image>();
            setAlpha(0f);
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            killFade();
            instance = null;
        }
    }

    private void beginFade(float _targetAlpha, float _time, bool _startFromOpposite, Action _onComplete, float _delay)
    {
        if (_startFromOpposite)
        {
            setAlpha(1f - _targetAlpha);
        }

        int id = ++fadeId;
        pendingCallback = _onComplete;
        fadeTween = fadeImage.DOFade(_targetAlpha, Mathf.Max(0f, _time))
            .SetEase(Ease.Linear)
            .SetDelay(Mathf.Max(0f, _delay))
            .SetUpdate(true)
            .OnComplete(() => onFadeComplete(id));
    }

    private void onFadeComplete(int _id)
    {
        if (_id != fadeId || fadeTween == null)
        {
            return;
        }

        // State is cleared before the callback runs, because the callback may start another fade
        // or load a scene (which destroys this object).
        Action callback = pendingCallback;
        pendingCallback = null;
        fadeTween = null;

        if (callback != null)
        {
            callback();
        }
    }

    private void killFade()
    {
        pendingCallback = null;
        fadeId++;

        if (fadeTween != null)
        {
            Tween running = fadeTween;
            fadeTween = null;
            running.Kill();
        }
    }

    private void setAlpha(float _alpha)
    {
        fadeImage.color = new Color(0f, 0f, 0f, _alpha);
    }
}
