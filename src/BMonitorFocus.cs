/*
 * Manages the panel showing the current character: on each pre-change event it works out the
 * unlock cost and which of the buy button, XP bar or coming-soon banner to show. FocusOnMonitor
 * and FocusOffMonitor tween the panel and its backdrop between two states, ignoring clicks while a
 * move is running. PurchaseCharacter opens the confirm overlay, whose callback unlocks the
 * character, makes it active and raises HandleCharacterUnlocked, which BCharacterSelectUI handles
 * by jumping to that character.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BMonitorFocus : MonoBehaviour
{
    public delegate void OnCharacterUnlocked(Character _character);
    public static OnCharacterUnlocked HandleCharacterUnlocked;
    private const float tweenTime = 0.4f;
    [SerializeField] private Image backing;
    [SerializeField] private RectTransform monitor;
    [SerializeField] private RectTransform blocker;
    [SerializeField] private Button purchaseButton;
    [SerializeField] private TextMeshProUGUI purchaseButtonText;
    [SerializeField] private GameObject xpBar;
    [SerializeField] private GameObject comingSoonBanner;
    /// <summary>
    /// The resting alpha, scale and position are recorded in Start and restored when focus is
    /// removed.
    /// </summary>
    private float backingAlpha;
    private Vector3 monitorScale;
    private Vector3 monitorPosition;

    private int currentCost;

    /// <summary>
    /// Cleared at the start of a focus change and set again when the move tween completes, so
    /// clicks made mid-animation are ignored.
    /// </summary>
    private bool canClick = true;
    
    private void Awake()
    {
        BCharacterSelectUI.HandlePreCharacterChange += onCharacterChange;
    }

    private void Start()
    {
        monitorScale = monitor.transform.localScale;
        monitorPosition = monitor.transform.localPosition;
        backingAlpha = backing.color.a;
        // Completing the fade instantly leaves the backdrop transparent, so the first focus fades
        // it in from zero.
        backing.DOFade(0, 1.0f).Kill(true);
        backing.gameObject.SetActive(false);
    }
    
    private void OnDestroy()
    {
        BCharacterSelectUI.HandlePreCharacterChange -= onCharacterChange;
    }

    private void onCharacterChange()
    {
        Character curChar = BCharacterSelectUI.CurrentCharacter;
        // Indexes the shop list by the character's enum index, so that list must follow enum
        // order.
        currentCost = ShopItemInventory.Characters[Utilities.GetIndex(curChar)].Cost;
        
        if(BDynamicContentManager.CMSInfo.IsIPFeatured(CharacterShopItem.GetIPForCharacter(curChar)))
        {
            // Featured characters cost half, truncated toward zero: 125 becomes 62.
            currentCost = (int)(currentCost * 0.5f);
        }

        // A locked, classified character shows only the coming-soon banner.
        if (!PlayerManager.IsCharacterUnlocked(BCharacterSelectUI.CurrentCharacter) &&
            BDynamicContentManager.CMSInfo.IsCharacterClassified(BCharacterSelectUI.CurrentCharacter))
        {
            purchaseButton.gameObject.SetActive(false);
            xpBar.SetActive(false);
            comingSoonBanner.SetActive(true);
        }
        else
        {
            purchaseButton.gameObject.SetActive(!PlayerManager.IsCharacterUnlocked(BCharacterSelectUI.CurrentCharacter));
            // Otherwise the buy button appears only while the character is locked, and the XP bar
            // only once it is unlocked.
            purchaseButtonText.text = currentCost.ToString();
            xpBar.SetActive(PlayerManager.IsCharacterUnlocked(BCharacterSelectUI.CurrentCharacter));
            comingSoonBanner.SetActive(false);
        }
    }

    public void FocusOnMonitor()
    {
        if (canClick)
        {
            canClick = false;
            float aspectRatio = (float)Screen.width / Screen.height;
            // Narrow screens get a smaller panel. 1080x1920 gives 0.5625 and scale 1, while
            // 1080x2340 gives about 0.46 and scale 0.8.
            monitor.DOScale(aspectRatio > .55f ? 1f : 0.8f, tweenTime).SetEase(Ease.OutQuad);
            monitor.DOLocalMove(Vector2.up * 200, tweenTime).SetEase(Ease.OutQuad).OnComplete(
                () =>
                {
                    canClick = true;
                }
            );
            backing.gameObject.SetActive(true);
            backing.DOFade(backingAlpha, tweenTime).SetEase(Ease.Linear);
            // The blocker is hidden while focused and restored on focus off.
            blocker.gameObject.SetActive(false);
        }
    }
    
    public void FocusOffMonitor()
    {
        if (canClick)
        {
            canClick = false;
            monitor.DOScale(monitorScale, tweenTime).SetEase(Ease.OutQuad);
            monitor.DOLocalMove(monitorPosition, tweenTime).SetEase(Ease.OutQuad).OnComplete(
                () =>
                {
                canClick = true;
                }
            );
            backing.DOFade(0, tweenTime).SetEase(Ease.Linear).OnComplete(() =>
            {
                backing.gameObject.SetActive(false);
            });
            blocker.gameObject.SetActive(true);
        }
    }

    public void PurchaseCharacter()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonForward, 0.6f);
        // Captured now, so the confirm callback unlocks this character even if the selection
        // changes before confirming.
        Character selChar = BCharacterSelectUI.CurrentCharacter;
        string name = ShopItemInventory.Characters[Utilities.GetIndex(selChar)].Name;
        
        BUpgradeConfirmOverlay.InitBuyOrEquipCanvas(
            name,
            $"Unlock {name}?",
            $"    {currentCost}",
            null,
            (uint)currentCost,
            BUpgradeConfirmOverlay.CurrencyType.Gold,
            () =>
            {
                PlayerManager.UnlockCharacter(selChar);
                PlayerManager.SetActiveCharacter(selChar);
                // Raising the event makes the select screen switch to and save this character.
                if (HandleCharacterUnlocked != null)
                {
                    HandleCharacterUnlocked(selChar);
                }
                BGameCenterManager.CheckAllCharacters();
            });
    }
}
