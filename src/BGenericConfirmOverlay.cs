/*
 * Singleton dialog with a header, a body and confirm and cancel buttons. Awake registers the
 * instance and hides it, so the object must exist in a loaded scene before any spawn call.
 * SpawnConfirm refuses while the dialog is showing; otherwise it fills in the text and attaches
 * listeners. Either button runs its callback and plays a sound, then cleanUpRefs removes both
 * listeners and animates the dialog out before deactivating it. The notice variants hide one
 * button after a successful spawn.
 */
using System;
using DG.Tweening;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BGenericConfirmOverlay : BBaseOverlay
{
    //serializedFields
    [SerializeField] private TextMeshProUGUI header;
    [SerializeField] private TextMeshProUGUI body;
    [SerializeField] private Button confirm;
    [SerializeField] private Button cancel;

    //overlay instance
    public static BGenericConfirmOverlay Instance { get; private set; }

    //public static methods
    public static bool SpawnConfirm(string _header, string _body, Action _onConfirm = null, Action _onCancel = null)
    {
        // On false, the caller's callbacks are dropped, not queued.
        if (Instance.gameObject.activeSelf)
        {
            return false;
        }
        
        Instance.gameObject.SetActive(true);
        Instance.animateInScale();

        Instance.header.text = _header;
        Instance.body.text = _body;

        // Each listener captures its own flag, so it acts at most once per spawn.
        bool confirmCalled = false;
        Instance.confirm.gameObject.SetActive(true);
        Instance.confirm.onClick.AddListener(() =>
        {
            if (!confirmCalled)
            {
                confirmCalled = true;
                
                if (_onConfirm != null)
                {
                    _onConfirm();
                }

                // The callback runs while the dialog is still active, so a SpawnConfirm made from
                // inside it returns false.
                BBaseUI.PlayUISfx(CFUISfx.ButtonForward);
                cleanUpRefs();
            }
        });

        bool cancelCalled = false;
        Instance.cancel.gameObject.SetActive(true);
        Instance.cancel.onClick.AddListener(() =>
        {
            if (!cancelCalled)
            {
                cancelCalled = true;
                
                if (_onCancel != null)
                {
                    _onCancel();
                }

                BBaseUI.PlayUISfx(CFUISfx.ButtonBackward);
                cleanUpRefs();
            }
        });

        return true;
    }

    /// <summary>
    /// Shows only the confirm button, which runs _onClose.
    /// </summary>
    public static bool SpawnNoticeOverlay(string _header, string _body, Action _onClose = null)
    {
        bool success = SpawnConfirm(_header, _body, _onClose);
        if (success)
        {
            Instance.cancel.gameObject.SetActive(false);
        }
        
        return success;
    }
    
    public static bool SpawnErrorNoticeOverlay(string _header, string _body, Action _onClose = null)
    {
        // Only cancel stays shown, so the close action goes with it.
        bool success = SpawnConfirm(_header, _body, null, _onClose);
        if (success)
        {
            Instance.confirm.gameObject.SetActive(false);
        }
        
        return success;
    }

    public static bool SpawnConfirm(string _header, string _body, string _confirmText, Action _onConfirm = null, Action _onCancel = null)
    {
        bool success = SpawnConfirm(_header, _body, _onConfirm, _onCancel);
        if (success)
        {
            // The label is looked up as a legacy UI Text child; if none is found, the label stays
            // unchanged.
            Text t = Instance.confirm.GetComponentInChildren<Text>();
            if (t != null)
            {
                t.text = _confirmText;
            }
        }
        
        return success;
    }

    //private methods
    private static void cleanUpRefs()
    {
        // Listeners go at once, but the object stays active until the 0.45 s fade completes, so
        // SpawnConfirm keeps refusing during the out animation.
        Instance.animateOutScale().OnComplete(disableInstance);

        Instance.confirm.onClick.RemoveAllListeners();
        Instance.cancel.onClick.RemoveAllListeners();
    }

    private static void disableInstance()
    {
        Instance.gameObject.SetActive(false);
    }

    //unity methods
    protected override void Awake()
    {
        // Set before deactivation so the static spawn methods can reach it; an instance that
        // awakens later replaces it.
        Instance = this;
        
        base.Awake();
        gameObject.SetActive(false);
    }

    protected override void onEscape()
    {
        // Escape takes the cancel path, callback and sound included. After cleanup no listener
        // remains, so the Invoke does nothing.
        cancel.onClick.Invoke();
    }
}
