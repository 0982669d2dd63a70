/*
 * Runs a horizontally scrolling shop with four tabs: outfits, hats, gear and perks. The item
 * nearest the viewport centre is the focused one, and the title, purchase button and icons show
 * whether it is owned, equipped or affordable. Start builds one array of item images per tab.
 * switchHelper moves a tab's images into the shared scroll content, restores that tab's saved
 * scroll position and sets CurrentTab, currentContent and currentShopItem, which every other
 * method reads. Each frame Update turns the scroll position into currentItemIndex and refreshes
 * the focused item, and ending a drag snaps to the nearest item. PurchaseAction builds
 * confirm-overlay callbacks that change PlayerManager state and then redraw the button and icons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Purchasing;

/// <summary>
/// Relies on item i being both currentShopItem[i] and currentContent[i], and on equal spacing, so
/// that item i is centred at normalized scroll position i / (count - 1).
/// </summary>
public class BShopHandler : MonoBehaviour
{
    /// <summary>
    /// Tab label colours; White is applied to the selected tab's text in turnButtonOn.
    /// </summary>
    public static readonly Color White = Color.white;
	public static readonly Color Grey = Color.grey;
    public static readonly Color Black = Color.black;
    
    /// <summary>
    /// Static, so it outlives this component; showFirstTimeInfo sets and saves it, and Start only
    /// shows the welcome overlay while it is false.
    /// </summary>
    public static bool SeenShopTutorial;
    
    /// <summary>
    /// Static, and reset to None in OnDestroy, so a newly created shop never treats a tab as
    /// already open and then skips its first layout.
    /// </summary>
    public static ShopTab CurrentTab { get; private set; }
    /// <summary>
    /// Item width and gap; together they give the 280-unit step that extendContentForTab uses to
    /// space items.
    /// </summary>
    private const float imageWidth = 200f;
    private const float padding = 80f;
    /// <summary>
    /// The focused item is tweened to full size and every other item to 65%.
    /// </summary>
    private readonly Vector3 focusScale = Vector3.one * 1f;
    private readonly Vector3 unfocusScale = Vector3.one * 0.65f;
    
    /// <summary>
    /// Each tab keeps its own normalized scroll position, images and item list; the X value is
    /// saved when leaving the tab and restored when returning.
    /// </summary>
    private float outfitContentX;
    private RectTransform[] outfitContent;
    private ShopItem[] outfitShopItems;
    
    private float hatContentX;
    private RectTransform[] hatContent;
    private ShopItem[] hatShopItems;
    
    private float gearContentX;
    private RectTransform[] gearContent;
    private ShopItem[] gearShopItems;
    
    private float perkContentX;
    private RectTransform[] perkContent;
    private ShopItem[] perkShopItems;
    
    /// <summary>
    /// Index of the item nearest the viewport centre, recomputed from the scroll position by
    /// determineIndex.
    /// </summary>
    private int currentItemIndex;
    /// <summary>
    /// Index that Update last refreshed; -1 forces the next Update to refresh focus, title and
    /// button even if the index is unchanged.
    /// </summary>
    private int lastNearestX = -1;
    /// <summary>
    /// Silences the tick sound for the first refresh after a tab switch, so only scrolling plays
    /// it.
    /// </summary>
    private bool justLoaded = true;
    
    /// <summary>
    /// Point at the active tab's image array and item list; switchHelper assigns them together.
    /// </summary>
    private RectTransform[] currentContent;
    private ShopItem[] currentShopItem;
    
    /// <summary>
    /// The running snap-to-item coroutine, kept so that a new drag can stop it.
    /// </summary>
    private Coroutine snapToDiscreteCoroutine;
    
    /// <summary>
    /// Image of the focused item, used as the picture in the purchase overlay.
    /// </summary>
    private Image currentImage;
    
    /// <summary>
    /// Prices from the bundled default catalog, used by getIAPProductPrice when no live product
    /// list is loaded.
    /// </summary>
    private ICollection<ProductCatalogItem> iapItemsFallback;
    /// <summary>
    /// Live store products, set only if the connectivity check reports internet; null until that
    /// callback runs, and when offline.
    /// </summary>
    private Product[] iapItems;

    [SerializeField] private ScrollRect scrollRect;
	[SerializeField] private RectTransform contentParent;
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private TextMeshProUGUI gearUsesLabel;
    [SerializeField] private Button purchaseButton;
    [SerializeField] private Image coinImage;
    [SerializeField] private TextMeshProUGUI costText;
    [SerializeField] private TextMeshProUGUI fixItCostText;
    
    [SerializeField] private ButtonHelperWraper outfits;
    [SerializeField] private ButtonHelperWraper hats;
    [SerializeField] private ButtonHelperWraper gears;
    [SerializeField] private ButtonHelperWraper perks;
    
    [SerializeField] private GameObject specialOfferPrefab;
    
    /// <summary>
    /// Templates: each owned item gets its own copy of the checkmark, while the one burst object is
    /// moved onto whichever item is equipped.
    /// </summary>
    [SerializeField] private RectTransform ownedCheckmark;
    [SerializeField] private RectTransform equippedBurst;
    [SerializeField] private AudioClip selectTickSound;
	
    /// <summary>
    /// Sprites are matched to items when the sprite name equals the item Name; broken gear sprites
    /// use that name plus "_Broken".
    /// </summary>
    [SerializeField] private Sprite[] outfitSprites;
    [SerializeField] private Sprite[] hatSprites;
    [SerializeField] private Sprite[] gearSprites;
    [SerializeField] private Sprite[] gearBrokenSprites;
    [SerializeField] private Sprite[] perkSprites;
    [SerializeField] private Sprite PremiumHatPackSprite;
    [SerializeField] private Material blackAndWhiteMaterial;

    /// <summary>
    /// Blocks input while the first-time welcome overlay opens.
    /// </summary>
    [SerializeField] private GameObject inputBlocker;

    /// <summary>
    /// Order matters here: each item list must be filled before createTabChildren reads it, and the
    /// outfit images are built inside updateOutfitShopItems.
    /// </summary>
    private void Start()
    {
	    updateOutfitShopItems();
		// All hat values except None, assumed to run in the same order as
		// ShopItemInventory.HatItems, so index i names the same hat in both.
		Hat[] allHats = Utilities.GetValues<Hat>().Where(h => h != Hat.None).ToArray();
		List<IPShopItem> hatItems = ShopItemInventory.HatItems.ToList();
		// Walking backwards lets RemoveAt drop items without shifting the indices still to be
		// checked.
		for (int i = allHats.Length - 1; i >= 0; i--)
		{
			if (BDynamicContentManager.CMSInfo.IsHatLocked(allHats[i]))
			{
				hatItems.RemoveAt(i);
			}
		}
		hatShopItems = hatItems.ToArray();
		// Keeps only hat sprites whose name matches a remaining hat item; SingleOrDefault throws
		// if two hat items share a name.
		hatSprites = hatSprites.Where(h => hatShopItems.SingleOrDefault(item => item.Name == h.name) != null).ToArray();
	    gearShopItems = ShopItemInventory.GearItems;
	    perkShopItems = ShopItemInventory.PerkItems;

	    createTabChildren(ShopTab.Hat, out hatContent);
        createTabChildren(ShopTab.Gear, out gearContent);
        createTabChildren(ShopTab.Perk, out perkContent);
        
	    // Opens the outfit and hat tabs on the equipped item at index / (count - 1), so index 3 of
	    // 7 items gives 0.5; a missing item gives IndexOf -1, which Mathf.Max lifts to 0.
	    ShopItem equippedOutfit = outfitShopItems.SingleOrDefault(o => o.Name == PlayerManager.CurrentEquippedSkinName(BCharacterSelectUI.CurrentCharacter));
	    outfitContentX = Mathf.Max(0f, outfitShopItems.ToList().IndexOf(equippedOutfit) / ((float)outfitShopItems.Length - 1));

	    ShopItem equippedHat = hatShopItems.SingleOrDefault(h => (Hat)h.MetaData == PlayerManager.CurrentEquippedHat());
	    hatContentX = Mathf.Max(0f, hatShopItems.ToList().IndexOf(equippedHat) / ((float)hatShopItems.Length - 1));

	    // Gear values include None, so the gear's list index is divided by count - 2, the last
	    // item index. With values None..4 as 0..4 and gear 3 equipped, IndexOf(2) is 2 and 2 / 3
	    // gives 0.67; with None equipped, IndexOf(-1) gives -1 and the result clamps to 0.
	    List<Gear> allGears = Utilities.GetValues<Gear>().ToList();
	    gearContentX = Mathf.Max(0, allGears.IndexOf(PlayerManager.CurrentEquippedGear() - 1) / ((float)allGears.Count - 2));
	    // The shop opens on the Perk tab at the start of its list.
	    switchHelper(perkContent, perkContentX, perks, ShopTab.Perk);

	    // Static event; removed again in OnDestroy.
	    BCharacterSelectUI.HandleCharacterChange += onCharacterChange;
	    
	    // Loaded now so that a price can be shown before the connectivity check finishes, or
	    // without it.
	    iapItemsFallback = ProductCatalog.LoadDefaultCatalog().allProducts;
	    StartCoroutine(BInternetConnection.IsInternetAvailable(available =>
	    {
		    if (available)
		    {
			    iapItems = StoreListener.IAPItems;
		    }
		    else
		    {
			    iapItems = null;
		    }
	    }));

	    // SeenShopTutorial is set inside the coroutine, so this runs only until the save records
	    // it.
	    if (!SeenShopTutorial) StartCoroutine(showFirstTimeInfo());
    }

    /// <summary>
    /// Clearing the static tab and unhooking the static event stop a destroyed shop from being
    /// called or seen as open.
    /// </summary>
    private void OnDestroy()
    {
	    CurrentTab = ShopTab.None;
	    BCharacterSelectUI.HandleCharacterChange -= onCharacterChange;
    }

    /// <summary>
    /// Outfits differ per character, so the outfit images are rebuilt first. On the Outfit tab,
    /// switchHelper then lays the new images out; on any other tab it only resets focus tracking so
    /// the next Update refreshes.
    /// </summary>
    private void onCharacterChange()
    {
	    updateOutfitShopItems();
	    setPurchaseButtonState();
	    setShopIconStates();
	    
        if (CurrentTab == ShopTab.Outfit) switchHelper(outfitContent, outfitContentX, outfits, ShopTab.Outfit);
        else if (CurrentTab == ShopTab.Hat) switchHelper(hatContent, hatContentX, hats, ShopTab.Hat);
        else if (CurrentTab == ShopTab.Gear) switchHelper(gearContent, gearContentX, gears, ShopTab.Gear);
        else if (CurrentTab == ShopTab.Perk) switchHelper(perkContent, perkContentX, perks, ShopTab.Perk);
    }

    /// <summary>
    /// Tab button handlers: each plays the click sound and hands off to switchHelper.
    /// </summary>
    public void SwitchToOutfits()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonForward);
        switchHelper(outfitContent, outfitContentX, outfits, ShopTab.Outfit);
    }

    public void SwitchToHats()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonForward);
        switchHelper(hatContent, hatContentX, hats, ShopTab.Hat);
    }

    public void SwitchToGear()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonForward);
        switchHelper(gearContent, gearContentX, gears, ShopTab.Gear);
    }

    public void SwitchToPerks()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonForward);
        switchHelper(perkContent, perkContentX, perks, ShopTab.Perk);
    }

    /// <summary>
    /// Lays out a tab's images and makes that tab current. The Outfit tab always goes through,
    /// because onCharacterChange may have replaced its images while it was open; reselecting any
    /// other open tab only resets focus tracking.
    /// </summary>
    private void switchHelper(RectTransform[] _content, float _normalizedPosX, ButtonHelperWraper _wrapper, ShopTab _tab)
    {
        if (_tab == ShopTab.Outfit || _tab != CurrentTab)
        {
	        // Saves the outgoing tab's position while CurrentTab still names that tab.
	        storePreviousScrollPos();
            // Resets to 0 before resizing the content, then applies the target once the new
            // content width is set.
            setNormalizedPosition(0f);
            extendContentForTab(_content);
            setNormalizedPosition(_normalizedPosX);
            turnButtonOn(_wrapper);
            CurrentTab = _tab;
            currentContent = _content;
            // Reads CurrentTab through currentItemCount, so it must come after the assignment
            // above.
            updateCurrentItemIndex();
            currentShopItem = getItemListForTab(_tab);
            setPurchaseButtonState();
            setShopIconStates();
            // Cleared here; Update fills the title in for the focused item on the next frame.
            title.text = string.Empty;
        }
        // With lastNearestX at -1 the next Update refreshes even if the index did not change, and
        // justLoaded keeps that refresh silent.
        justLoaded = true;
        lastNearestX = -1;
    }

    /// <summary>
    /// Blocks input, waits 1.5 s, marks the tutorial as seen and saves before showing the welcome
    /// overlay, then unblocks after one more second.
    /// </summary>
    private IEnumerator showFirstTimeInfo()
    {
	    inputBlocker.SetActive(true);
	    yield return new WaitForSeconds(1.5f);
	    SeenShopTutorial = true;
	    SaveLoadManager.Save();
	    BUpgradeConfirmOverlay.InitBuyOrEquipCanvas("Let's Party!", "Welcome to the shop! Here you can buy all sorts of items and upgrades to max out your runs. Tap an item's button for more info about it before you buy. Browse the different tabs to see what's for sale, and dont forget to check out the full cast of available characters!\n\nNow go spend those hard-earned coins!", string.Empty, null, 0, BUpgradeConfirmOverlay.CurrencyType.Free, null, true);
	    yield return new WaitForSeconds(1f);
	    inputBlocker.SetActive(false);
    }

	/// <summary>
	/// Shows a Free-currency overlay explaining the current tab; with CurrentTab None, both strings
	/// stay empty.
	/// </summary>
	public void InfoAction()
	{
        BBaseUI.PlayUISfx(CFUISfx.ButtonForward);
		string title = string.Empty;
		string description = string.Empty;
		
		if (CurrentTab == ShopTab.Perk)
		{
			title = "Perks";
			description = "Perks are handy bonuses that help you out during a run. Once you buy them here in the shop, they have a chance to appear in between Stages, while you're playing. \n\nPerks you choose between Stages will stay with you for the rest of that run. The more Perks you've unlocked in the Shop, the more you can stack up during the run!";
		}
		else if (CurrentTab == ShopTab.Gear)
		{
			title = "Gear";
			description = "When equipped, these Gear will enchance Dashes in different ways. But first you have to find them! Gear will be scattered around in Secret Rooms during runs. \n\nOnce found, Gear will show as unlocked here in the Shop, and you can equip and use them. But these Gear are old and rickety - you'll have to repair them after 3 uses.";
		}
		else if (CurrentTab == ShopTab.Hat)
		{
			title = "Hats";
			description = "Time to get classy! Hats are fun ways to fancy-up your characters before taking them into a run. Buy and equip Hats here in the shop!";
		}
		else if (CurrentTab == ShopTab.Outfit)
		{
			title = "Outfits";
			description = "Outfits are the ultimate way to prove you're the coolest Party Dasher around! Buy new schnazzy duds for each unlocked character and become the life of the party!";
		}
		
		BUpgradeConfirmOverlay.InitBuyOrEquipCanvas(title, description, string.Empty, null, 0, BUpgradeConfirmOverlay.CurrencyType.Free, null, true);
	}

    /// <summary>
    /// Builds the confirm overlay for the focused item. Owned outfits and hats are equipped or
    /// unequipped at once, with no overlay. Otherwise onPurchase runs after a coin purchase and
    /// onIAPSuccess after a real-money one, and the overlay opens only when onPurchase is set or
    /// showCancel is true.
    /// </summary>
    public void PurchaseAction()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonForward);
        // Outfits and gear use index + 1 in their enums and perks the raw index (the lists must
        // stay aligned with those enums); hats take the item's own value. The cost check guards
        // against an empty list, but the next line indexes anyway.
        uint cost = (uint)(currentShopItem.Length > 0 ? currentShopItem[currentItemIndex].Cost : 0);
        IPShopItem asIPItem = currentShopItem[currentItemIndex] as IPShopItem;
		if (asIPItem != null && BDynamicContentManager.CMSInfo.IsIPFeatured(asIPItem.IP))
		{
            // Items from a featured IP cost half, truncated by the uint cast: 150 becomes 75, and
            // 75 becomes 37.
            cost = (uint)(cost * .5f);
		}

        BUpgradeConfirmOverlay.CurrencyType currencyType = BUpgradeConfirmOverlay.CurrencyType.Gold;
        
	    Action onPurchase = null;
        
        // Captured now, while the lambdas below read the currentItemIndex field at the moment they
        // run.
        Character _currentCharacter = BCharacterSelectUI.CurrentCharacter;

        bool showCancel = false;
        string description = currentShopItem.Length > 0 ? currentShopItem[currentItemIndex].Description : string.Empty;
        string title = currentShopItem.Length > 0 ? currentShopItem[currentItemIndex].Name : string.Empty;
        string buttonText = $"    {cost}";
        bool repairCost = false;
        string iapID = currentShopItem.Length > 0 ? currentShopItem[currentItemIndex].IAPID : string.Empty;
        string iapText = string.Empty;
        Action onIAPSuccess = null;

        // Picture for the overlay, taken from the focused image that Update stored.
        Sprite imageSprite = currentImage.sprite;

        if (CurrentTab == ShopTab.Outfit)
        {
	        // Skin 0 is the default, so list item i is skin i + 1; equipping skin 0 is how an
	        // owned, equipped outfit is taken off.
	        if (PlayerManager.IsSkinUnlocked(_currentCharacter, currentItemIndex + 1))
	        {
		        if (PlayerManager.IsSkinEquipped(_currentCharacter, currentItemIndex + 1))
		        {
			        PlayerManager.EquipSkin(_currentCharacter, 0);
		        }
		        else
		        {
			        PlayerManager.EquipSkin(_currentCharacter, currentItemIndex + 1);
		        }

                setPurchaseButtonState();
		        setShopIconStates();
                SaveLoadManager.Save();
	        }
	        else
	        {
                onPurchase = () =>
		        {
			        PlayerManager.UnlockSkin(_currentCharacter, currentItemIndex + 1);
			        PlayerManager.EquipSkin(_currentCharacter, currentItemIndex + 1);
			        BGameCenterManager.CheckAllOutfits();
		        };
		        
		        // The real-money option unlocks every skin, then equips the chosen one.
		        onIAPSuccess = () =>
		        {
			        PlayerManager.UnlockAllSkins();
			        PlayerManager.EquipSkin(_currentCharacter, currentItemIndex + 1);
			        BGameCenterManager.CheckAllOutfits();
		        };
			    // The literal price is only used when no matching product price is found.
			    iapText = $"All Outfits! {getIAPProductPrice("$2.99")}";
	        }
        }
        else if (CurrentTab == ShopTab.Hat)
        {
	        // Hats carry their enum value in MetaData, so no index offset applies.
	        Hat hat = (Hat)currentShopItem[currentItemIndex].MetaData;
	        if (PlayerManager.IsHatUnlocked(hat))
	        {
		        if (PlayerManager.IsHatEquipped(hat))
		        {
			        PlayerManager.EquipHat(Hat.None);
		        }
		        else
		        {
			        PlayerManager.EquipHat(hat);
		        }
                setPurchaseButtonState();
		        setShopIconStates();
		        SaveLoadManager.Save();
	        }
	        else
	        {
                onPurchase = () =>
                {
	                PlayerManager.UnlockHat(hat);
	                PlayerManager.EquipHat(hat);
			        BGameCenterManager.CheckAllHats();
		        };

                // For an item with an IAPID, the overlay also offers the premium pack, with the
                // pack's title and picture; its success callback unlocks every hat that has an
                // IAPID.
                if (!string.IsNullOrEmpty(iapID))
                {
	                showCancel = true;
                    onIAPSuccess = () =>
                    {
	                    foreach (ShopItem shopItem in hatShopItems)
	                    {
		                    if (!string.IsNullOrEmpty(shopItem.IAPID))
		                    {
			                    PlayerManager.UnlockHat((Hat)shopItem.MetaData);
		                    }
	                    }
		                PlayerManager.EquipHat(hat);
				        BGameCenterManager.CheckAllHats();
			        };
			        
                    title = "Premium Hat Pack!";
                    imageSprite = PremiumHatPackSprite;
			    	iapText = $"Hat Pack! {getIAPProductPrice("$1.99")}";
                }
	        }
        }
        else if (CurrentTab == ShopTab.Gear)
        {
            // Gear list item i is enum value i + 1, skipping None.
            Gear gear = Utilities.GetEnum<Gear>(currentItemIndex + 1);
	        if (PlayerManager.IsGearUnlocked(gear))
	        {
		        // Strength 0 means the gear is broken: coins repair it, and if the item has an
		        // IAPID, a real-money Reinforce reinforces it and equips it.
		        repairCost = PlayerManager.GearStrength(gear) == 0;
		        if (repairCost)
		        {
			        onPurchase = () =>
			        {
				        PlayerManager.RepairGear(gear);
				        PlayerManager.EquipGear(gear);
			        };
			        title = $"Repair {title}?";
			        description += "\n\n<color=#E1869C>This gear is broken! Fix it for a quick patch-up, or Reinforce it to repair permanently.";
			        buttonText = $"Fix it!     {cost}";
			        if (!string.IsNullOrEmpty(iapID))
			        {
				        onIAPSuccess = () =>
				        {
					        PlayerManager.ReinforceGear(gear);
					        PlayerManager.EquipGear(gear);
				        };
				        iapText = $"Reinforce! {getIAPProductPrice("$0.99")}";
			        }
		        }
		        else if (!PlayerManager.IsGearReinforced(gear))
		        {
			        onPurchase = () =>
			        {
				        if (PlayerManager.IsGearEquipped(gear))
				        {
					        PlayerManager.EquipGear(Gear.None);
				        }
				        else
				        {
					        PlayerManager.EquipGear(gear);
				        }
			        };
			        
			        if (!string.IsNullOrEmpty(iapID))
			        {
				        onIAPSuccess = () =>
				        {
					        PlayerManager.ReinforceGear(gear);
					        PlayerManager.EquipGear(gear);
				        };
				        iapText = $"Reinforce! {getIAPProductPrice("$0.99")}";
			        }

			        buttonText = PlayerManager.IsGearEquipped(gear) ? "Unequip" : "Equip";
			        currencyType = BUpgradeConfirmOverlay.CurrencyType.Free;
		        }
		        else
		        {
				    // Reinforced gear: a free toggle only; clearing iapID hides the real-money
				    // option.
				    onPurchase = () =>
			        {
				        if (PlayerManager.IsGearEquipped(gear))
				        {
					        PlayerManager.EquipGear(Gear.None);
				        }
				        else
				        {
					        PlayerManager.EquipGear(gear);
				        }
			        };
			        description += "\n\nThis gear is Reinforced! It will never break again.";
			        buttonText = PlayerManager.IsGearEquipped(gear) ? "Unequip" : "Equip";
			        iapID = string.Empty;
			        currencyType = BUpgradeConfirmOverlay.CurrencyType.Free;
		        }
	        }
	        else
	        {
		        // Gear not yet found: nothing to buy, so the overlay only gives information, with
		        // cancel and no real-money option.
		        description += "\n\n<color=#E1869C>Not yet found! Hunt for Secret Rooms to acquire new gear.";
		        showCancel = true;
		        iapID = string.Empty;
	        }
        }
        else if (CurrentTab == ShopTab.Perk)
        {
            // Perks use the raw index, so the perk list must start at the enum's first value.
            Perk perk = Utilities.GetEnum<Perk>(currentItemIndex);
	        if (PlayerManager.IsPerkUnlocked(perk))
	        {
		        // An owned perk opens an information-only overlay: showCancel is true and
		        // onPurchase stays null.
		        showCancel = true;
	        }
	        else
	        {
		        onPurchase = () =>
		        {
			        PlayerManager.UnlockPerk(perk);
			        BGameCenterManager.CheckAllPerks();
		        };
	        }
        }
        
        // Taken now so that the callbacks animate the item that was focused when the overlay
        // opened.
        RectTransform itemToBePurchased = currentContent[currentItemIndex];

        if (onPurchase != null || showCancel)
        {
	        // The confirm callback shrinks the item's first child, applies the purchase and
	        // redraws. On the Gear tab it rebuilds the images to pick up the broken or normal
	        // sprite, and sets CurrentTab to None so that switchHelper doesn't skip the tab that
	        // is already open.
	        BUpgradeConfirmOverlay.InitBuyOrEquipCanvas(title, description, buttonText, imageSprite,  cost, currencyType, () =>
	        {
		        if (itemToBePurchased.childCount > 0)
		        {
			        itemToBePurchased.GetChild(0).DOScale(0f, .5f).SetEase(Ease.InBack).SetDelay(.15f);
		        }
		        onPurchase?.Invoke();
		        setPurchaseButtonState();
		        setShopIconStates();
		        if (CurrentTab == ShopTab.Gear)
		        {
			        storePreviousScrollPos();
			        createRefreshableTabChildren(ShopTab.Gear, ref gearContent);
			        CurrentTab = ShopTab.None;
			        switchHelper(gearContent, gearContentX, gears, ShopTab.Gear);
		        }
	        }, showCancel, repairCost, () =>
	        {
		        // Runs the same steps after a successful real-money purchase, with onIAPSuccess in
		        // place of onPurchase.
		        if (itemToBePurchased.childCount > 0)
		        {
			        itemToBePurchased.GetChild(0).DOScale(0f, .5f).SetEase(Ease.InBack).SetDelay(.15f);
		        }
		        onIAPSuccess?.Invoke();
		        setPurchaseButtonState();
		        setShopIconStates();
		        if (CurrentTab == ShopTab.Gear)
		        {
			        storePreviousScrollPos();
			        createRefreshableTabChildren(ShopTab.Gear, ref gearContent);
			        CurrentTab = ShopTab.None;
			        switchHelper(gearContent, gearContentX, gears, ShopTab.Gear);
		        }
	        }, iapID, iapText);
        }
    }

    /// <summary>
    /// Copies the scroll position into the field for the current tab; does nothing when the tab is
    /// None.
    /// </summary>
    private void storePreviousScrollPos()
    {
	    if (CurrentTab == ShopTab.Outfit)
	    {
		    outfitContentX = scrollRect.horizontalNormalizedPosition;
	    }
	    else if (CurrentTab == ShopTab.Hat)
	    {
		    hatContentX = scrollRect.horizontalNormalizedPosition;
	    }
	    else if (CurrentTab == ShopTab.Gear)
	    {
		    gearContentX = scrollRect.horizontalNormalizedPosition;
	    }
	    else if (CurrentTab == ShopTab.Perk)
	    {
		    perkContentX = scrollRect.horizontalNormalizedPosition;
	    }
    }

    private void setNormalizedPosition(float _target)
    {
        scrollRect.horizontalNormalizedPosition = _target;
    }

    /// <summary>
    /// The selected tab gets white text and its on sprite; the others keep their text colour at
    /// half alpha and get their off sprite.
    /// </summary>
    private void turnButtonOn(ButtonHelperWraper _selected)
    {
        var notSelected = new[] { outfits, hats, gears, perks }.Where(b => b != _selected).ToList();
        _selected.Text.color = White;
        _selected.Backing.sprite = _selected.OnSprite;
        foreach (ButtonHelperWraper unselected in notSelected)
        {
            Color newColor = unselected.Text.color;
            newColor.a = .5f;
            unselected.Text.color = newColor;
            unselected.Backing.sprite = unselected.OffSprite;
        }
    }

    /// <summary>
    /// Looks up the focused item's IAPID in the live products, or in the bundled catalog when those
    /// are not loaded. Returns the localized price, or "$" plus the Google price; the last match
    /// wins, and _fallback is returned when nothing matches.
    /// </summary>
    private string getIAPProductPrice(string _fallback)
    {
	    string returnValue = _fallback;
	    
	    if (iapItems != null)
	    {
		    foreach (Product product in iapItems)
		    {
			    if (product.definition.storeSpecificId == currentShopItem[currentItemIndex].IAPID)
			    {
				    returnValue = product.metadata.localizedPriceString;
			    }
		    }
	    }
        else 
        {
        	foreach (var product in iapItemsFallback)
        	{
	            if (product.id == currentShopItem[currentItemIndex].IAPID)
	            {
	                returnValue = $"${product.googlePrice.value.ToString()}";
	            }
	        }
        }
	    return returnValue;
    }
    
    /// <summary>
    /// Turns the scroll position into the focused index each frame. Only when the index changes
    /// does it tick, rescale every item and refresh the title, gear label and button.
    /// </summary>
    private void Update()
    {
        updateCurrentItemIndex();
        if (currentItemIndex != lastNearestX)
        {
            lastNearestX = currentItemIndex;
            if (!justLoaded)
            {
                BAudioManager.Instance.CreateAndPlayAudio(selectTickSound);
            }
            else
            {
                justLoaded = false;
            }

            // An empty tab still redraws the button, which is then hidden, and the icons, but
            // skips the indexing below.
            if (currentShopItem.Length == 0)
            {
            	setPurchaseButtonState();
            	setShopIconStates();
            	return;
            }
            
           	// The content children follow the order of currentContent, because extendContentForTab
           	// parents them in order, so child i is item i.
           	for (int i = 0; i < contentParent.transform.childCount; i++)
           	{
           		Transform child = contentParent.transform.GetChild(i);
           		child.DOScale(i == currentItemIndex ? focusScale : unfocusScale, 0.2f).SetEase(Ease.InOutSine);
           		if (i == currentItemIndex)
           		{
           			currentImage = child.gameObject.GetComponentInChildren<Image>();
           			title.text = currentShopItem.Length > 0 ? currentShopItem[currentItemIndex].Name : "???";

           			// On the Gear tab a uses label shows Reinforced, the uses left (red at 0) or
           			// Not Yet Found; other tabs hide it.
           			if (CurrentTab == ShopTab.Gear)
           			{
           				Gear gear = Utilities.GetEnum<Gear>(currentItemIndex + 1);
           				if (PlayerManager.IsGearReinforced(gear))
           				{
		           			gearUsesLabel.text = currentShopItem.Length > 0 ? "Reinforced!" : string.Empty;
           				}
           				else if (PlayerManager.IsGearUnlocked(gear))
           				{
           					string damagedText = PlayerManager.GearStrength(gear) > 0 ? string.Empty : "<color=#EB1840>";
		           			gearUsesLabel.text = currentShopItem.Length > 0 ? $"{damagedText}Uses Left: {PlayerManager.GearStrength(gear)}" : string.Empty;
           				}
           				else
           				{
		           			gearUsesLabel.text = currentShopItem.Length > 0 ? "<color=#EB1840>Not Yet Found" : string.Empty;
           				}
		           		gearUsesLabel.gameObject.SetActive(true);
           			}
           			else if (gearUsesLabel.gameObject.activeSelf)
           			{
		           		gearUsesLabel.gameObject.SetActive(false);
           			}

           			setPurchaseButtonState();
           		}
           	}
        }
    }

    /// <summary>
    /// Stops any running snap so that it doesn't fight the user's drag.
    /// </summary>
    private void onDrag()
    {
        Utilities.SafeStopCoroutine(this, ref snapToDiscreteCoroutine);
    }

    /// <summary>
    /// Starts snapping to the nearest item once the drag ends.
    /// </summary>
    private void onDragEnded()
    {
        snapToDiscreteCoroutine = StartCoroutine(scrollToItem());
    }

    /// <summary>
    /// Waits until horizontal scroll speed drops to 500 or below, then eases from the current
    /// position to the nearest item's position over 0.2 s, and sets it exactly at the end. With 5
    /// items and index 3, the target is 3 / 4 = 0.75.
    /// </summary>
    private IEnumerator scrollToItem()
    {
        while (Mathf.Abs(scrollRect.velocity.x) > 500f)
        {
            yield return null;
        }
        
        float normalizedScrollX = scrollRect.horizontalNormalizedPosition;
        int lastIndex = currentItemCount - 1;
        float nearestNormalixedX = Mathf.Clamp01(determineIndex() / ((float)lastIndex));
        float timer = 0f;

        while (timer <= 0.2f)
        {
            setNormalizedPosition(Mathf.Lerp(normalizedScrollX, nearestNormalixedX, timer / 0.2f));
            yield return null;
            timer += Time.deltaTime;
        }
        
        setNormalizedPosition(nearestNormalixedX);
        
        snapToDiscreteCoroutine = null;
    }

    /// <summary>
    /// Loads the outfits for the current character, leaving out CMS-locked ones, and rebuilds their
    /// images each time; if the Outfit tab is open, it also refreshes the current list and index.
    /// </summary>
    private void updateOutfitShopItems()
    {
	    outfitShopItems = ShopItemInventory.GetOutfitsForCharacter(BCharacterSelectUI.CurrentCharacter).Where(i => !BDynamicContentManager.CMSInfo.IsSkinLocked(i.Name)).Cast<ShopItem>().ToArray();
	    createRefreshableTabChildren(ShopTab.Outfit, ref outfitContent);
	    if (CurrentTab == ShopTab.Outfit)
	    {
		    currentShopItem = outfitShopItems;
		    updateCurrentItemIndex();
	    }
    }

    /// <summary>
    /// Maps the normalized position onto item indices: with 5 items at position 0.6, 4 * 0.6 = 2.4
    /// rounds to 2. The clamp keeps elastic overscroll past 0 or 1 inside the list.
    /// </summary>
    private int determineIndex()
    {
        float currentPos = scrollRect.horizontalNormalizedPosition;
        int lastIndex = currentItemCount - 1;
        return Mathf.Clamp(Mathf.RoundToInt(lastIndex * currentPos), 0, lastIndex);
    }

    private void updateCurrentItemIndex()
    {
        currentItemIndex = determineIndex();
    }

    /// <summary>
    /// For each item in the current tab, shows it in full colour if it is owned, affordable, on the
    /// Gear tab, or the hat-pack or all-outfits IAP item; otherwise grey at half alpha. Owned items
    /// get one checkmark copy, detected by its clone name, and the single burst moves to the
    /// equipped item; if nothing is equipped, the burst is hidden and reset.
    /// </summary>
    private void setShopIconStates()
    {
        bool equipmentIsEquipped = false;
        
        for (int i = 0; i < currentShopItem.Length; i++)
        {
            ShopItem item = currentShopItem[i];
            bool isEquipped = false;
            bool showAsFree = false;
            uint cost = (uint)(currentShopItem.Length > 0 ? item.Cost : 0);
            IPShopItem asIPItem = item as IPShopItem;
            
            if (asIPItem != null && BDynamicContentManager.CMSInfo.IsIPFeatured(asIPItem.IP))
            {
                cost = (uint) (cost * .5f);
            }
            RectTransform[] currentTabContents = null;

            if (CurrentTab == ShopTab.Outfit)
            {
                showAsFree = PlayerManager.IsSkinUnlocked(BCharacterSelectUI.CurrentCharacter, i + 1);
                isEquipped = PlayerManager.IsSkinEquipped(BCharacterSelectUI.CurrentCharacter, i + 1);
                currentTabContents = outfitContent;
            }
            else if (CurrentTab == ShopTab.Hat)
            {
                Hat hat = (Hat)item.MetaData;
                showAsFree = PlayerManager.IsHatUnlocked(hat);
                isEquipped = PlayerManager.IsHatEquipped(hat);
                currentTabContents = hatContent;
            }
            else if (CurrentTab == ShopTab.Gear)
            {
                Gear gear = (Gear)item.MetaData;
                showAsFree = PlayerManager.IsGearUnlocked(gear);
                isEquipped = PlayerManager.IsGearEquipped(gear);
                currentTabContents = gearContent;
            }
            else if (CurrentTab == ShopTab.Perk)
            {
                Perk perk = (Perk)item.MetaData;
                showAsFree = PlayerManager.IsPerkUnlocked(perk);
                isEquipped = PlayerManager.IsPerkEquipped(perk);
                currentTabContents = perkContent;
            }

            Image itemImage = currentTabContents[i].GetComponent<Image>();

            // currentShopItem == gearShopItems compares array references, so it is true whenever
            // the Gear tab is open.
            if (showAsFree || PlayerManager.CoinCount >= cost || currentShopItem == gearShopItems || item.IAPID == ShopItemInventory.HatPackID || item.IAPID == ShopItemInventory.AllOutfitsID)
            {
                itemImage.material = null;
                // A zero-length fade killed with complete: true sets the alpha at once.
                itemImage.DOFade(1f, 0f).Kill(complete: true);
                // dress up with ownership checkmark and equipped decoration
                if (showAsFree && itemImage.transform.Find("Checkmark(Clone)") == null)
                {
                    RectTransform checkmark = Instantiate(ownedCheckmark);
                    checkmark.gameObject.SetActive(true);
                    checkmark.SetParent(itemImage.transform, false);
                    checkmark.transform.localPosition = new Vector2(padding, -80f);
	                checkmark.transform.localScale = Vector3.one;
                }
                if (isEquipped)
                {
	                equipmentIsEquipped = true;
	                equippedBurst.gameObject.SetActive(true);
                    equippedBurst.SetParent(itemImage.transform, false);
	                equippedBurst.transform.localPosition = new Vector2(0f, 0f);
	                equippedBurst.DOKill(false);
	                // DOKill first stops the previous pulse. Completing the zero-length scale
	                // tween fires its OnComplete, which starts an endless yoyo pulse that shrinks
	                // by 0.15 and grows back every 0.35 s.
	                equippedBurst.DOScale(1f, 0f).OnComplete(() => equippedBurst.DOScale(-.15f, .35f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo).SetRelative()).Kill(complete:true);
                }
            }
            else
            {
                itemImage.material = blackAndWhiteMaterial;
                itemImage.DOFade(.5f, 0f).Kill(complete: true);
            }
        }
        
        if (!equipmentIsEquipped && equippedBurst.gameObject.activeSelf)
        {
	        equippedBurst.gameObject.SetActive(false);
	        equippedBurst.DOKill(false);
	        equippedBurst.DOScale(1f, 0f).Kill(complete:true);
        }
    }

    /// <summary>
    /// Sets the button label and coin icon for the focused item. Unowned items get a coin price,
    /// and broken gear a Fix it price. Owned perks and all gear that isn't broken get Info, and
    /// owned outfits and hats get Equip or Unequip. An empty tab, or an outfit tab for a locked
    /// character, hides the button.
    /// </summary>
    private void setPurchaseButtonState()
    {
        bool showButton = currentShopItem.Length > 0;
        bool showPrice = showButton;
        bool isEquipped = false;
        int cost = currentShopItem.Length > 0 ? currentShopItem[currentItemIndex].Cost : 0;
        Character _currentCharacter = BCharacterSelectUI.CurrentCharacter;
        bool showInfo = false;
        bool showFixPrice = false;
        // Default x for the coin icon; moved to 26 to sit inside the Fix it label.
        float coinPositionX = -100f;

        if (CurrentTab == ShopTab.Outfit)
        {
            showButton &= PlayerManager.IsCharacterUnlocked(_currentCharacter);
            if (showButton)
            {
	            if (PlayerManager.IsSkinUnlocked(_currentCharacter, currentItemIndex + 1))
	            {
		            showPrice = false;
		            isEquipped = PlayerManager.IsSkinEquipped(_currentCharacter, currentItemIndex + 1);
	            }
            }
        }
        else if (CurrentTab == ShopTab.Hat)
        {
	        Hat hat = (Hat)currentShopItem[currentItemIndex].MetaData;
	        if (PlayerManager.IsHatUnlocked(hat))
	        {
		        showPrice = false;
		        isEquipped = PlayerManager.IsHatEquipped(hat);
	        }
        }
        else if (CurrentTab == ShopTab.Gear)
        {
	        Gear gear = Utilities.GetEnum<Gear>(currentItemIndex + 1);
	        if (PlayerManager.IsGearUnlocked(gear))
	        {
		        showPrice = PlayerManager.GearStrength(gear) == 0;
		        if (showPrice)
		        {
			        showFixPrice = true;
			        coinPositionX = 26f;
		        }
		        else
		        {
			        isEquipped = PlayerManager.IsGearEquipped(gear);
			        showInfo = true;
		        }
	        }
	        else
	        {
		        isEquipped = false;
		        showPrice = false;
		        showInfo = true;
	        }
        }
        else if (CurrentTab == ShopTab.Perk)
        {
	        Perk perk = Utilities.GetEnum<Perk>(currentItemIndex);
	        if (PlayerManager.IsPerkUnlocked(perk))
	        {
		        showPrice = false;
		        showInfo = true;
	        }
        }
        
        coinImage.enabled = showPrice;
        Vector3 newPosition = coinImage.transform.localPosition;
        newPosition.x = coinPositionX;
        coinImage.transform.localPosition = newPosition;

        if (showPrice)
        {
	        IPShopItem asIPItem = currentShopItem[currentItemIndex] as IPShopItem;
			if (asIPItem != null && BDynamicContentManager.CMSInfo.IsIPFeatured(asIPItem.IP))
			{
				// Featured items show half price here as well, truncated by the int cast.
				cost = (int) (cost * .5f);
			}

			if (showFixPrice)
			{
				fixItCostText.text = $"Fix it!     {cost}";
			}
			else if (asIPItem != null && asIPItem.IAPID == ShopItemInventory.AllOutfitsID)
			{
				costText.text = "Buy!";
				coinImage.enabled = false;
			}
			else if (cost == -1)
			{
				costText.text = "Buy Hat Pack!";
				coinImage.enabled = false;
			}
			else
			{
		        costText.text = $"    {cost}";
			}
	        
        }
        else if (showInfo)
        {
	        costText.text = "Info";
        }
        else
        {
	        costText.text = isEquipped ? "Unequip" : "Equip";
        }

        // Fix it has its own text object, so only one of the two labels is active at a time.
        if (showFixPrice)
        {
	        fixItCostText.gameObject.SetActive(true);
	        costText.gameObject.SetActive(false);
        }
        else
        {
	        fixItCostText.gameObject.SetActive(false);
	        costText.gameObject.SetActive(true);
        }
        
        
        if (showButton)
        {
        	purchaseButton.gameObject.SetActive(true);
        }
        else 
        {
        	purchaseButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns null for None, which currentItemCount treats as zero items.
    /// </summary>
    private ShopItem[] getItemListForTab(ShopTab _tab)
    {
        if (_tab == ShopTab.Outfit) return outfitShopItems;
        if (_tab == ShopTab.Hat) return hatShopItems;
        if (_tab == ShopTab.Gear) return gearShopItems;
        if (_tab == ShopTab.Perk) return perkShopItems;
        return null;
    }

    private int currentItemCount
    {
        get { return getItemListForTab(CurrentTab) != null ? getItemListForTab(CurrentTab).Length : 0; }
    }

    /// <summary>
    /// The content width is the viewport width plus a 280-unit step per gap. With a 1000-wide
    /// viewport and 5 items: 1000 + 4 * 200 + 4 * 80 = 2120. The scroll range is then 1120, the
    /// distance from the first item to the last, so normalized position i / 4 centres item i.
    /// </summary>
    private float getWidthForItemCount(int _length)
    {
        int lastIndex = _length - 1;
        return ((RectTransform)(contentParent.parent)).rect.width + (lastIndex * imageWidth) + (lastIndex * padding);
    }

    /// <summary>
    /// Destroys a tab's old images and builds new ones. The shared burst is unparented first, so
    /// that it isn't destroyed along with the equipped item.
    /// </summary>
    private void createRefreshableTabChildren(ShopTab _tab, ref RectTransform[] _tabContent)
    {
        if (_tabContent != null)
        {
	        equippedBurst.SetParent(null);
	        foreach (RectTransform itemInstance in _tabContent)
	        {
	        	Destroy(itemInstance.gameObject);
	        }
        }
        
        createTabChildren(_tab, out _tabContent);
    }
    
    /// <summary>
    /// Creates one image object per item, in item order, placed at world x 10000 until
    /// extendContentForTab positions it. Broken gear uses the matching _Broken sprite, and an item
    /// with no matching sprite keeps an empty image.
    /// </summary>
    private void createTabChildren(ShopTab _tab, out RectTransform[] _tabContent)
    {
        Sprite[] sprites = _tab == ShopTab.Outfit ? outfitSprites : _tab == ShopTab.Hat ? hatSprites : _tab == ShopTab.Gear ? gearSprites : perkSprites;
        ShopItem[] items = getItemListForTab(_tab);
        
        _tabContent = new RectTransform[items.Length];
        
        for (int i = 0; i < items.Length; i++)
        {
            GameObject instance = new GameObject($"{_tab} - {i}", typeof(RectTransform), typeof(Image));
            instance.transform.DOMoveX(10000f, 0f).Complete();
            Image instanceImage = instance.GetComponent<Image>();

            foreach (Sprite sprite in sprites)
            {
                if (sprite.name == items[i].Name)
                {
                    if (_tab == ShopTab.Gear && PlayerManager.GearStrength((Gear)items[i].MetaData) == 0)
                    {
                        foreach (Sprite brokenSprite in gearBrokenSprites)
                        {
                            if (brokenSprite.name == $"{items[i].Name}_Broken")
                            {
                                instanceImage.sprite = brokenSprite;
                            }
                        }
                    }
                    else
                    {
                        instanceImage.sprite = sprite;
                    }
                }
            }

            _tabContent[i] = instance.GetComponent<RectTransform>();
            
            checkIfItemIsSpecial(items[i], _tab, _tabContent[i]);
        }
    }

    /// <summary>
    /// Returns true for gear, perks and any outfit not found by name; otherwise it reports
    /// ownership, using the outfit's position i + 1 in the unfiltered character outfit list as the
    /// skin index.
    /// </summary>
    bool isShopItemAlreadyBought(ShopItem _item, ShopTab _tab)
    {
        if (_tab == ShopTab.Outfit)
        {
            CharacterShopItem[] outfitItems = ShopItemInventory.GetOutfitsForCharacter(BCharacterSelectUI.CurrentCharacter);
            for (int i = 0; i < outfitItems.Length; i++)
            {
                if (outfitItems[i].Name == _item.Name) return PlayerManager.IsSkinUnlocked(BCharacterSelectUI.CurrentCharacter, i + 1);
            }
        }
        else if (_tab == ShopTab.Hat)
        {
            Hat hat = (Hat)_item.MetaData;
            return PlayerManager.IsHatUnlocked(hat);
        }
        return true;
    }

	/// <summary>
	/// Puts a 50% off badge on unbought outfits and hats from a featured IP, matching the halved
	/// cost used elsewhere.
	/// </summary>
	private void checkIfItemIsSpecial(ShopItem _item, ShopTab _tab, RectTransform _parent)
	{
        IPShopItem asIPShopItem = _item as IPShopItem;
		if (!isShopItemAlreadyBought(_item, _tab) && asIPShopItem != null && BDynamicContentManager.CMSInfo.IsIPFeatured(asIPShopItem.IP))
		{
        	addSpecialOfferIfApplicable(_parent, $"{50}%\noff");
		}
	}

    /// <summary>
    /// The badge sits at the item's upper left, tilted 30 degrees.
    /// </summary>
    private void addSpecialOfferIfApplicable(RectTransform _parent, string _text)
    {
        GameObject displayInstance = Instantiate(specialOfferPrefab);
        displayInstance.transform.SetParent(_parent, false);
        displayInstance.GetComponent<RectTransform>().anchoredPosition = new Vector2(-120f, 120f);
        TextMeshProUGUI displayText = displayInstance.GetComponentInChildren<TextMeshProUGUI>();
        displayText.text = _text;
        displayInstance.transform.rotation = Quaternion.AngleAxis(30f, Vector3.forward);
    }

    /// <summary>
    /// Moves a tab's images into the scroll content. DetachChildren unparents the previous tab's
    /// images without destroying them. Items start half a viewport in and are spaced 280 units
    /// apart, so at position 0 the first item sits at the viewport centre.
    /// </summary>
    private void extendContentForTab(RectTransform[] _content)
    {
        contentParent.DetachChildren();
        Vector2 size = contentParent.sizeDelta;
        size.x = getWidthForItemCount(_content.Length);
        contentParent.sizeDelta = size;
        
        float parentWidth = ((RectTransform)(contentParent.parent)).rect.width;
        float xPos = parentWidth / 2f;
        
        foreach (RectTransform child in _content)
        {
	        child.SetParent(contentParent, false);
	        Image childImage = child.GetComponent<Image>();
	        childImage.preserveAspect = true;
	        childImage.SetNativeSize();
	        child.localPosition = Vector2.right * xPos;
	        child.localScale = unfocusScale;
	        // The same step as imageWidth + padding, which getWidthForItemCount relies on.
	        xPos += 280f;
        }
    }

    /// <summary>
    /// Inspector-set parts of one tab button, switched between their on and off looks by
    /// turnButtonOn.
    /// </summary>
    [Serializable]
    public class ButtonHelperWraper
    {
        [SerializeField] private Image backing;
        [SerializeField] private Sprite onSprite;
        [SerializeField] private Sprite offSprite;
        [SerializeField] private TextMeshProUGUI text;

        public Image Backing { get { return backing; } }
        public Sprite OnSprite { get { return onSprite; } }
        public Sprite OffSprite { get { return offSprite; } }
        public TextMeshProUGUI Text { get { return text; } }
    }

    /// <summary>
    /// None means no tab is open: set by OnDestroy, and by the purchase callbacks to force
    /// switchHelper to lay the gear tab out again.
    /// </summary>
    public enum ShopTab
    {
        None,
        Outfit,
        Hat,
        Gear,
        Perk,
    }
}
