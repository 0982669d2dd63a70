/*
 * Provides shared behaviour for overlay screens. Awake captures the background colour and the
 * container scale, and the in and out tweens animate between those values and transparent or zero.
 * Scene navigation goes through goToScene, which the allowedToClick flag guards, so repeated
 * presses save and load only once until a subclass calls setAllowedToClickTrue. Update turns an
 * Escape press into one onEscape call, re-armed on each OnEnable or by setCanCallEscapeTrue.
 * Tweens use SetUpdate(true), so they run on unscaled time and keep animating while Time.timeScale
 * is zero.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class BBaseOverlay : BBaseUI
{
    //const fields
    protected const float tweenTime = 0.3f;
    protected const float tweenDelayTime = 0.25f;
    /// <summary>
    /// Neither tick constant is read.
    /// </summary>
    private const float tickDistanceFromCenter = 385;
    private const float degreePerFrame = 5;
    protected const float textTweenTime = 0.75f;
    
    //serialized fields
    public Image bg;
    public Transform container;
    
    //fields
    protected bool actionPerformed;
    protected Tweener animationTween;
    protected Transform previousOverlay;
    protected bool isOffScreen;
    /// <summary>
    /// Background colour read in Awake; animateInScale fades back to this value.
    /// </summary>
    protected Color bgColor;
    /// <summary>
    /// Container scale read in Awake; animateInScale grows back to this value.
    /// </summary>
    protected Vector3 localScale;
    /// <summary>
    /// Awake sets this true; goToScene and subclass button handlers clear it to block repeat input.
    /// </summary>
    protected bool allowedToClick;
    /// <summary>
    /// Lets Escape act at most once per activation unless setCanCallEscapeTrue re-arms it.
    /// </summary>
    private bool canCallEscape;

    //unity functions
    protected override void Awake()
    {
        base.Awake();

        // Both references are optional here, but animateInScale and animateOutScale dereference
        // both, so subclasses that use them need both assigned.
        if (bg != null)
        {
            bgColor = bg.color;
        }

        if (container != null)
        {
            localScale = container.transform.localScale;
        }

        allowedToClick = true;
        
    }

    protected virtual void OnEnable()
    {
        canCallEscape = true;
    }
    //public methods
    protected virtual Tweener animateInScale()
    {
        // The copies are taken before bg.color is cleared, so the fade targets the colour captured
        // in Awake, not the transparent one set next.
        Color c = bgColor;
        Vector3 ls = localScale;
        
        // Starting from transparent and zero scale makes every showing animate from nothing, even
        // if an earlier out tween was cut short.
        bg.color = Color.clear;
        bg.DOColor(c, tweenTime).SetUpdate(true);
        container.localScale = Vector3.zero;
        // Only the scale tween is returned; the colour fade runs beside it for the same 0.3 s, so
        // completion callbacks see both finished.
        return
            container.DOScale(ls, tweenTime)
                .SetUpdate(true)
                .SetEase(Ease.OutBack);
    }

    protected virtual Tweener animateOutScale()
    {
        // The scale tween is not returned. The returned fade has a 0.15 s delay and ends at 0.45
        // s, after the 0.3 s shrink, so an OnComplete on it runs once both are done.
        container.DOScale(Vector3.zero, tweenTime)
            .SetUpdate(true)
            .SetEase(Ease.InBack);

        return bg.DOColor(Color.clear, tweenTime).SetUpdate(true).SetDelay(0.15f).SetEase(Ease.Linear);
    }

    protected void animateOutScaleInstant()
    {
        // Kill(true) completes each new tween at once, so the container jumps to zero scale and
        // the background to transparent in the same frame.
        container.DOScale(Vector3.zero, tweenTime).Kill(true);
        bg.DOColor(Color.clear, tweenTime).Kill(true);
    }
    
    public void GoToTitle()
    {
        goToScene("Title");
    }

    public void GoToGameplay()
    {
        goToScene("Gameplay");
    }

    public void GoToUpgrade()
    {
        goToScene("Upgrade");
    }

    public void GoToCredits()
    {
        goToScene("Credits");
    }

    /// <summary>
    /// Picks a deep link and an analytics label from the featured property. It opens the app if
    /// installed, otherwise a store page chosen by installer, then logs a custom event.
    /// </summary>
    public void WatchCN()
    {
        string urlScheme = string.Empty;
        string featuredIP = string.Empty;

        switch (BDynamicContentManager.CMSInfo.GetFeaturedIP())
        {
            case IntellectualProperty.WeBareBears:
                urlScheme = "cartoonnetwork://open?section=OnDemand&series=2056641&source=PartyDash";
                featuredIP = "WBB";
                break;
            case IntellectualProperty.Gumball:
                urlScheme = "cartoonnetwork://open?section=OnDemand&series=835928&source=PartyDash";
                featuredIP = "Gumball";
                break;
            case IntellectualProperty.Ben10:
                urlScheme = "cartoonnetwork://open?section=OnDemand&series=2085313&source=PartyDash";
                featuredIP = "Ben10";
                break;
            default:
                featuredIP = "Home";
                urlScheme = "cartoonnetwork://open/source=PartyDash";
                break;
        }
        
        bool isInstalled = false;
		
        // The package check decides both the URL opened and the AppInstalled value logged below.
        if (CheckURLExists.AndroidAppInstalled("com.turner.cnvideoapp"))
        {
            isInstalled = true;
            Application.OpenURL(urlScheme);
        }
        else
        {
            isInstalled = false;
            
            // Builds from the named installer open that store's link; every other build opens the
            // web store page.
            if (Application.installerName == "amazon")
            {
                Application.OpenURL("amzn://apps/android?p=com.turner.cnvideoapp");
            }
            else
            {
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.turner.cnvideoapp");
            }
        }

        string cnAppInstalled = "false";
        if (isInstalled)
        {
            cnAppInstalled = "yes";
        }
        else
        {
            cnAppInstalled = "no";
        }
        
        Dictionary<string, object> CustomEventKey = new Dictionary<string, object>();
        string eventName = "WatchCN";
        
        CustomEventKey.Add("Show", featuredIP);
        CustomEventKey.Add("AppInstalled", cnAppInstalled);
        // Local time in the sortable "s" pattern.
        CustomEventKey.Add("time", DateTime.Now.ToString("s"));
        Analytics.CustomEvent(eventName, CustomEventKey);
    }

    /// <summary>
    /// The first call clears allowedToClick, saves, then loads the scene. Later calls do nothing
    /// until setAllowedToClickTrue runs, so a double tap cannot save and load twice.
    /// </summary>
    protected void goToScene(string _scene)
    {
        if (allowedToClick)
        {
            allowedToClick = false;
            SaveLoadManager.Save();
            BEmptySceneDebug.GoToScene(_scene, true, false);
        }
    }

    protected void setAllowedToClickTrue()
    {
        allowedToClick = true;
    }

    /// <summary>
    /// Counts from _start to _end over 0.75 s and writes _baseText followed by the value, rounded
    /// and with group separators. For example, 0 to 1500 with "Coins: " ends on "Coins: 1,500" in
    /// an English culture.
    /// </summary>
    protected static void tweenText(float _start, float _end, TextMeshProUGUI _t, string _baseText, System.Action _onComplete = null)
    {
        DOTween.To(() => _start, newValue =>
        {
            // The captured parameter serves as the tween's storage, so the getter and setter share
            // one variable.
            _start = newValue;
            _t.text = string.Format("{0}{1}", _baseText, _start.ToString("n0"));
        }, _end, textTweenTime).SetUpdate(true).OnComplete(() =>
        {
            if (_onComplete != null)
            {
                _onComplete();
            }
        });
    }

    protected virtual void Update()
    {
        // Clearing the flag first limits each activation to one Escape action.
        if (Input.GetKeyDown(KeyCode.Escape) && canCallEscape)
        {
            canCallEscape = false;
            onEscape();
        }
    }

    protected virtual void onEscape()
    {
        // Subclasses must override this; otherwise the first Escape press while enabled throws.
        throw new System.NotImplementedException(name + " needs to implement OnEscape()");
    }

    protected void setCanCallEscapeTrue()
    {
        canCallEscape = true;
    }
}
