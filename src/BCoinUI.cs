/*
 * Shows the player's coin total and pulses the label on every coin change or spend, re-reading the
 * total from PlayerManager at the peak of the pulse. When onlyShowOnCollect is set, the group
 * fades in on each change and fades out about a second after the pulse.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class BCoinUI : MonoBehaviour
{

    [SerializeField] private TextMeshProUGUI coinCount;
    /// <summary>
    /// When set, the counter stays hidden except briefly after a coin change.
    /// </summary>
    [SerializeField] private bool onlyShowOnCollect;

    private CanvasGroup coinCanvas;
    private void Awake()
    {
        coinCanvas = GetComponent<CanvasGroup>();
        // The argument is ignored, because the label always reads PlayerManager.CoinCount. This
        // call only draws the initial value.
        onCoinChange(0);
        BUpgradeConfirmOverlay.HandleCoinSpent += onCoinSpent;
        PlayerManager.HandleCoinChange += onCoinChange;
    }

    private void OnDestroy()
    {
        BUpgradeConfirmOverlay.HandleCoinSpent -= onCoinSpent;
        PlayerManager.HandleCoinChange -= onCoinChange;
    }

    private void onCoinSpent()
    {
        coinCount.transform.parent.DOScale(1.1f, 0.1f).SetEase(Ease.OutSine).OnComplete(() =>
        {
            // "n0" adds group separators and shows no decimals.
            coinCount.text = PlayerManager.CoinCount.ToString("n0");
            coinCount.transform.parent.DOScale(1f, 0.1f).SetEase(Ease.InSine);
        });
    }
    
    private void onCoinChange(uint _value)
    {
        if (onlyShowOnCollect)
        {
            // Cancels any pending fade-out, so rapid collections keep the counter visible.
            coinCanvas.DOKill();
            coinCanvas.DOFade(1.0f, 0.1f);
        }
        
        coinCount.transform.parent.DOScale(1.1f, 0.1f).SetEase(Ease.OutSine).OnComplete(() =>
        {
            coinCount.text = PlayerManager.CoinCount.ToString("n0");
            if (onlyShowOnCollect)
            {
                coinCount.transform.parent.DOScale(1f, 0.1f).SetEase(Ease.InSine).OnComplete(() =>
                {
                    // After the pulse, it waits 1 s and then fades out over 1 s.
                    coinCanvas.DOFade(0.0f, 1.0f).SetDelay(1.0f);
                });
            }
            else
            {
                coinCount.transform.parent.DOScale(1f, 0.1f).SetEase(Ease.InSine);
            }
        });
    }
}
