/*
 * Shows a gift chest, grants its reward and animates the result. SpawnGift instantiates the prefab
 * and records which gift to give. Start runs the intro coroutine, which arms OnGiftOpened by
 * setting animatedIn. Opening the chest grants the reward when the reveal tweens start, then shows
 * the continue button once the chest "Click" animation ends. OnContinue, OnEquipNow and escape all
 * lead to animateContentsOut, which destroys the overlay and raises OnClose after the stars "End"
 * animation.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

public class BGiftOverlay : BBaseOverlay
{
    [SerializeField] private SkeletonAnimation starsSpineAnim;
    [SerializeField] private SkeletonAnimation chestSpineAnim;
    [SerializeField] private Button openChestButton;

    [SerializeField] private GameObject goldRewardGroup;
    [SerializeField] private TextMeshProUGUI goldAmountText;

    [SerializeField] private GameObject itemRewardGroup;
    [SerializeField] private TextMeshProUGUI itemDisplayName;
    [SerializeField] private TextMeshProUGUI itemDescription;
    [SerializeField] private Image itemImage;
    [SerializeField] private GameObject purchasePfx;
    [SerializeField] private RectTransform continueButton;
    [SerializeField] private RectTransform equipButton;

    [SerializeField] private AudioClip giftDropSound;
    [SerializeField] private AudioClip giftOpenSound;


    [SerializeField] private Sprite[] hatSprites;
    [SerializeField] private Sprite[] perkSprites;
    [SerializeField] private GameObject watchCNParent;
    /// <summary>
    /// Set only by the internet check started in Start and read when the chest animation completes;
    /// if the check has not answered by then, the watch panel stays hidden.
    /// </summary>
    private bool canShowWatchCN = false;

    public Action OnGiftOpenedExternalCallback;
    public Action OnClose;

    /// <summary>
    /// Chosen by SpawnGift and read by giveGift and setImage.
    /// </summary>
    private GiftSpawner.GiftItem itemToYield;

    /// <summary>
    /// Assigned only for hats through setEquipButton, so for coins and perks it stays null and
    /// OnEquipNow only continues.
    /// </summary>
    private Action equipNowAction;

    /// <summary>
    /// Stays false until the intro coroutine finishes, so taps on the chest before then are
    /// ignored.
    /// </summary>
    private bool animatedIn = false;

    /// <summary>
    /// Awake runs inside Instantiate but Start does not, so the gift kind and any callbacks set by
    /// the caller are in place before the intro begins.
    /// </summary>
    public static BGiftOverlay SpawnGift(GiftSpawner.GiftItem _toYield)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/UI/GiftOverlay");
        var giftOverlay = Instantiate(prefab).GetComponent<BGiftOverlay>();

        giftOverlay.itemToYield = _toYield;
        // Temporary label from the enum name; setDispalyInfo replaces it for hats and perks.
        giftOverlay.itemDisplayName.GetComponent<TextMeshProUGUI>().text = _toYield.ToString();

        return giftOverlay;
    }

    public void OnGiftOpened()
    {
        if (!animatedIn)
        {
            return;
        }

        // Blocks a second opening, and makes onEscape close the overlay instead of re-arming
        // escape.
        openChestButton.interactable = false;

        OnGiftOpenedExternalCallback?.Invoke();

        // Both groups scale in after 1.2 seconds, but only the group giveGift activates is
        // visible; SetUpdate(true) keeps the tweens running while the game is paused.
        goldRewardGroup.transform.DOScale(Vector3.one, tweenTime).SetEase(Ease.OutBack).SetUpdate(true).SetDelay(1.2f);

        // The reward is granted when this tween starts, after its delay, not at the moment of the
        // tap.
        itemRewardGroup.transform.DOScale(Vector3.one, tweenTime).SetEase(Ease.OutBack).SetUpdate(true).SetDelay(1.2f).OnStart(() =>
            {
                giveGift();
                purchasePfx.SetActive(true);
            })
            .OnComplete(() =>
            {
                var shakeTime = 0.7f;
                var shakeRange = 1.05f;
                // Pulses between scale 1 and 1.05 every 0.7 seconds with no end;
                // animateContentsOut kills these loops before shrinking.
                goldRewardGroup.transform.DOScale(Vector3.one * shakeRange, shakeTime).SetEase(Ease.InOutQuad).SetUpdate(true).SetLoops(-1, LoopType.Yoyo);
                itemImage.transform.DOScale(Vector3.one * shakeRange, shakeTime).SetEase(Ease.InOutQuad).SetUpdate(true).SetLoops(-1, LoopType.Yoyo);
            });

        BAudioManager.Instance.CreateAndPlayAudio(giftOpenSound);

        chestSpineAnim.AnimationState.SetAnimation(0, "Click", false).Complete += (a) =>
        {
            // do this after the animation has played
            {
                continueButton.gameObject.SetActive(true);
                // The Animator is off while the tween sets the scale and back on once it ends, so
                // the two do not both drive the scale.
                continueButton.GetComponent<Animator>().enabled = false;
                continueButton.DOScale(Vector2.one, tweenTime).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(() =>
                    {
                        continueButton.GetComponent<Animator>().enabled = true;
                    });

                if (canShowWatchCN) {
                    watchCNParent.gameObject.SetActive(true);
                    // From() makes the panel grow from 0 to its current scale.
                    watchCNParent.transform.DOScale(0, tweenTime).SetDelay(0.2f).SetEase(Ease.OutBack).SetUpdate(true).From();
                }
                chestSpineAnim.gameObject.SetActive(false);
            }
        };
    }

    public void OnEquipNow()
    {
        if (equipNowAction != null)
        {
            equipNowAction();
            // Saves only when an equip action ran.
            SaveLoadManager.Save();
        }

        OnContinue();
    }

    public void OnContinue()
    {
        // Clearing the flag makes later taps or escapes ignored while the overlay closes.
        if (allowedToClick)
        {
            BBaseUI.PlayUISfx(CFUISfx.ButtonForward, 0.6f);
            allowedToClick = false;
            animateContentsOut();
        }
    }

    protected override void onEscape()
    {
        // Before the chest is opened, escape does not close the overlay and only re-arms the
        // escape handling.
        if (!openChestButton.interactable)
        {
            OnContinue();
        }
        else
        {
            setCanCallEscapeTrue();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        var canvas = GetComponent<Canvas>();
        // Needs an object tagged "UICamera" with a Camera, or this line throws.
        canvas.worldCamera = GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();
        canvas.sortingLayerName = "UI";
        canvas.planeDistance = 100;
    }

    protected override void Start()
    {
        base.Start();

        // animate the contents in
        StartCoroutine(animateContentsIn());
        
        StartCoroutine(BInternetConnection.IsInternetAvailable(delegate (bool available) {                
            if (available) {
                canShowWatchCN = true;
            }
        }));
    }

    private IEnumerator animateContentsIn()
    {
        // Kill(true) completes each tween at once, snapping the groups and buttons to scale 0
        // before anything shows.
        goldRewardGroup.transform.DOScale(0, 1).Kill(true);
        continueButton.GetComponent<Animator>().enabled = false;
        continueButton.DOScale(0, 1).Kill(true);
        equipButton.GetComponent<Animator>().enabled = false;
        equipButton.DOScale(0, 1).Kill(true);
        itemRewardGroup.transform.DOScale(0, 1).Kill(true);

        yield return new WaitForSeconds(0.5f);

        BAudioManager.Instance.CreateAndPlayAudio(giftDropSound);

        chestSpineAnim.gameObject.SetActive(true);
        // Queues the looping "Idle" after whatever the chest track is playing.
        chestSpineAnim.AnimationState.AddAnimation(0, "Idle", true, 0);

        animatedIn = true;
    }

    private void animateContentsOut()
    {
        continueButton.GetComponent<Animator>().enabled = false;
        continueButton.DOScale(0, tweenTime).SetEase(Ease.InBack).SetUpdate(true);
        equipButton.GetComponent<Animator>().enabled = false;
        equipButton.DOScale(0, tweenTime).SetEase(Ease.InBack).SetUpdate(true);
        watchCNParent.transform.DOScale(0, tweenTime).SetDelay(0.2f).SetEase(Ease.InBack).SetUpdate(true);

        // Stops the endless pulse so the shrink tween is not fought by the loop.
        goldRewardGroup.transform.DOKill();
        goldRewardGroup.transform.DOScale(0, tweenTime).SetEase(Ease.InBack).SetUpdate(true);
        itemRewardGroup.transform.DOKill();
        itemImage.transform.DOKill();
        itemRewardGroup.transform.DOScale(0, tweenTime).SetEase(Ease.InBack).SetUpdate(true);

        bg.DOFade(0, tweenTime).SetEase(Ease.Linear);

        // Destruction waits for the stars "End" animation; OnClose still runs because Destroy
        // takes effect after this frame.
        starsSpineAnim.AnimationState.SetAnimation(0, "End", false).Complete += (a) =>
       {
           Destroy(gameObject);
           OnClose?.Invoke();
       };
    }

    private void giveGift()
    {
        #region Helper function for outputting coins (-x)
        // For Coin100 this adds 100 to CoinCount, saves and shows "100".
        Action<int> returnCoins = _x =>
        {
            PlayerManager.CoinCount += (uint)_x;
            SaveLoadManager.Save();

            goldRewardGroup.SetActive(true);
            goldAmountText.text = _x.ToString();
        };
        #endregion
        #region Helper function for outputting items
        // Shows the item group, runs the unlock action and saves once after it.
        Action<Action> returnItem = _giftGiver =>
        {
            itemRewardGroup.SetActive(true);

            _giftGiver();

            SaveLoadManager.Save();
        };
        #endregion

        switch (itemToYield)
        {
            case GiftSpawner.GiftItem.Coin50:
                returnCoins(50);
                break;
            case GiftSpawner.GiftItem.Coin100:
                returnCoins(100);
                break;
            case GiftSpawner.GiftItem.Coin200:
                returnCoins(200);
                break;

            case GiftSpawner.GiftItem.Hat:
                returnItem(() =>
                {
                    var hatToUnlock = GiftAvailability.UnlockRandomHat(null); // unlock a random hat
                    var hatItems = ShopItemInventory.HatItems; // get all the hat items
                    // Single throws unless exactly one hat shop item has the unlocked hat as its
                    // MetaData.
                    setDispalyInfo(hatItems.Single(si => (Hat)si.MetaData == hatToUnlock));
                    PlayerManager.UnlockHat(hatToUnlock);
                    setImage<Hat>(itemToYield, hatItems, hatToUnlock);

                    setEquipButton(() =>
                    {
                        PlayerManager.EquipHat(hatToUnlock);
                    });
                });
                break;
            case GiftSpawner.GiftItem.Perk:
                returnItem(() =>
                {
                    var perkToUnlock = GiftAvailability.UnlockRandomPerk(null);
                    var perkItems = ShopItemInventory.PerkItems;
                    setDispalyInfo(perkItems.Single(si => (Perk)si.MetaData == perkToUnlock));
                    setImage<Perk>(itemToYield, perkItems, perkToUnlock);
                    // Only perks show the description.
                    itemDescription.gameObject.SetActive(true);
                    

                    PlayerManager.UnlockPerk(perkToUnlock);
                });
                break;
        }
    }

    /// <summary>
    /// Finds the shop item whose MetaData equals the given value, then picks the sprite with that
    /// item's name from the perk or hat array. No match gives a null sprite, and two sprites with
    /// the same name throw.
    /// </summary>
    private void setImage<T>(GiftSpawner.GiftItem _item, ShopItem[] _items, object _metadata)
    {
        var spritesToUse = _item == GiftSpawner.GiftItem.Perk ? perkSprites : hatSprites;

        itemImage.sprite = spritesToUse.SingleOrDefault(sp => sp.name == _items.Single(i => ((T)i.MetaData).Equals((T)_metadata)).Name);
    }

    private void setEquipButton(Action _action)
    {
        equipNowAction = _action;

        equipButton.gameObject.SetActive(true);
        equipButton.GetComponent<Animator>().enabled = false;
        // Snaps the button to 0, then grows it to 1 after a delay of one tweenTime.
        equipButton.DOScale(0, tweenTime).Kill(true);
        equipButton.DOScale(1, tweenTime).SetEase(Ease.OutBack).SetDelay(tweenTime).OnComplete(() =>
        {
            equipButton.GetComponent<Animator>().enabled = true;
        });
    }

    private void setDispalyInfo(ShopItem _item)
    {
        itemDisplayName.text = _item.Name;
        itemDescription.text = _item.Description;
    }
}
