/*
 * Prize machine overlay, loaded from a resources prefab. A static OverlayOpen flag blocks a second
 * copy until this one is destroyed. Start sets the price labels and fades in a looping idle sound.
 * Buying opens a confirm dialog; on confirm it logs an analytics event, deducts 200 coins, shrinks
 * both buttons and plays the press animation. A gift then spawns, and its close handler tears the
 * overlay down. Leaving or Escape fades the screen to black, destroys the overlay and fades back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine.Unity;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class BWinAPrizeOverlay : BBaseOverlay
{
    [SerializeField] private SkeletonAnimation spineAnim;
    [SerializeField] private RectTransform button;
    [SerializeField] private RectTransform leaveButton;
    [SerializeField] private AudioClip purchaseSound;
    [SerializeField] private AudioClip stationIdleSound;
    [SerializeField] private AudioClip stationOpenSound;
    [SerializeField] private TextMeshProUGUI[] priceTexts;
    private AudioSource stationIdleAudioSource;

    public static bool OverlayOpen { get; private set; }
    
    //PUBLIC METHODS
    public static void SpawnWinAPrize()
    {
        if (!OverlayOpen)
        {
            OverlayOpen = true;

            GameObject prefab = Resources.Load<GameObject>("Prefabs/UI/WinAPrizeOverlay");
            Instantiate(prefab);
        }
    }
    
    //UNITY FUNCTIONS
    protected override void Awake()
    {
        base.Awake();
        
        // Each new instance attaches its Canvas to the object tagged UICamera, so that camera must
        // exist when the overlay spawns.
        Canvas c = GetComponent<Canvas>();
        c.worldCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
        c.sortingLayerName = "UI";
        c.planeDistance = 100;
    }

    protected override void Start()
    {
        allowedToClick = true;
        foreach (TextMeshProUGUI text in priceTexts)
        {
            // The 200 shown matches the amount deducted in onConfirmPurchase; changing one needs
            // the other.
            text.text = 200.ToString();
        }

        // The source is kept so waitForDestroy can fade it out and remove it; DOFade raises its
        // volume to 1 over 0.4 s.
        stationIdleAudioSource = BAudioManager.Instance.CreateAndPlayAudio(stationIdleSound, true, 0, 1, false, null, AudioType.Sfx);
        stationIdleAudioSource.DOFade(1, 0.4f);
    }

    private void OnDestroy()
    {
        OverlayOpen = false;
    }
    
    //LISTENS, PUBLIC METHODS
    public void PurchaseButton()
    {
        // allowedToClick stays false while the confirm dialog is up. Only onCancelPurchase
        // restores it, so after a confirmed purchase both buttons stay locked.
        if (allowedToClick)
        {
            allowedToClick = false;
            BBaseUI.PlayUISfx(CFUISfx.ButtonForward);
            
            BConfirmPrizeMachineOverlay.SpawnConfirm(onConfirmPurchase, onCancelPurchase);
        }
    }

    public void ClosePrizeMachine()
    {
        if (allowedToClick)
        {
            BBaseUI.PlayUISfx(CFUISfx.ButtonBackward);
            allowedToClick = false;
            destroyOverlay();
        }
    }
    
    //PRIVATE METHODS
    private void onConfirmPurchase()
    {
        Dictionary<string, object> CustomEventKey = new Dictionary<string, object>();
        string nameOfItem = "prizeMachine", eventName = "PurchaseItem", _type = "gold";

        CustomEventKey.Add("name", nameOfItem);
        CustomEventKey.Add("type", _type);
        CustomEventKey.Add("time", DateTime.Now.ToString("s"));
        Analytics.CustomEvent(eventName, CustomEventKey);

        BAudioManager.Instance.CreateAndPlayAudio(purchaseSound);
        BAudioManager.Instance.CreateAndPlayAudio(stationOpenSound);

        PlayerManager.CoinCount -= 200;

        button.GetComponent<Button>().interactable = false;
        button.GetComponent<Animator>().enabled = false;
        // The leave button shrinks 0.2 s later, so both 0.25 s shrinks finish by 0.45 s.
        button.DOScale(Vector3.zero, tweenDelayTime).SetEase(Ease.InBack).SetUpdate(true);
        
        leaveButton.GetComponent<Button>().interactable = false;
        leaveButton.GetComponent<Animator>().enabled = false;
        leaveButton.DOScale(Vector3.zero, tweenDelayTime).SetEase(Ease.InBack).SetUpdate(true).SetDelay(0.2f);
        
        // Only waitForAnimStart's gift leads on to closing the overlay after a purchase.
        StartCoroutine(waitForAnimStart());
    }

    private void onCancelPurchase()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonBackward);
        allowedToClick = true;
    }

    private void destroyOverlay()
    {
        StartCoroutine(waitForDestroy());
    }

    private IEnumerator waitForDestroy()
    {
        // Destroy receives the AudioSource component, so only the component is removed, not its
        // GameObject.
        stationIdleAudioSource.DOFade(0, 0.2f).OnComplete(() =>
        {
            Destroy(stationIdleAudioSource);
        });

        BScreenFade.StartFadeToBlack(tweenTime);
        yield return new WaitForSeconds(tweenTime);
        
        // While the screen is black, text objects are destroyed one per frame, before the button
        // and the overlay itself.
        TextMeshProUGUI[] tmPro = gameObject.GetComponentsInChildren<TextMeshProUGUI>();
        foreach (TextMeshProUGUI t in tmPro)
        {
            Destroy(t.gameObject);
            yield return null;
        }
        
        Destroy(button.gameObject);
        Destroy(gameObject);
        
        // Destroy(gameObject) takes effect at the end of the frame, so this fade still starts.
        BScreenFade.StartFadeToClear(tweenTime);
    }

    protected override void onEscape()
    {
        ClosePrizeMachine();
    }

    private IEnumerator waitForAnimStart()
    {
        // Waits 0.75 s, longer than the 0.45 s button exit, before the machine plays its press
        // animation.
        yield return new WaitForSeconds(textTweenTime);
        
        // When "Press" on track 0 completes, a gift overlay spawns whose OnClose tears this
        // overlay down; "Idle2" is queued to loop after it.
        spineAnim.AnimationState.SetAnimation(0, "Press", false).Complete += entry =>
        {
            BGiftOverlay gift = BGiftOverlay.SpawnGift(GiftSpawner.GetItemForWinAPrizeGift());
            gift.OnClose = destroyOverlay;
        };

        spineAnim.AnimationState.AddAnimation(0, "Idle2", true, 0);
    }
}
