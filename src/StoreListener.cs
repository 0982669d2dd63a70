/*
 * Connects the game to Unity IAP. Construction picks Google Play on Android and the Apple App
 * Store elsewhere, fills a ConfigurationBuilder from the default catalog and starts
 * UnityPurchasing with this object as listener. Purchases and restores need the controller and
 * extensions that OnInitialized stores. Receipts are checked with CrossPlatformValidator. A
 * purchase started by InitiatePurchase is only announced through the static delegates, while other
 * transactions are granted here by unlocking the hats, gear or skins tied to each product ID.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;


public class StoreListener : IStoreListener
{
	public static StoreListener Instance;
	public delegate void HandleProcessPurchaseSuccess(Product i);
	public delegate void HandleProcessPurchaseFailed(Product i, PurchaseFailureReason p);
	public static HandleProcessPurchaseSuccess OnProcessPurchaseSuccess;
	public static HandleProcessPurchaseFailed OnProcessPurchaseFailed;
	public static Product[] IAPItems;

	private const string defaultError = "We were unable to complete this transaction. Please check your internet connection, try again later, or contact the developer for help.";
	private const string errorHeader = "Incomplete Purchase";

	/// <summary>
	/// Static, so every instance shares one retry budget of five re-creations after failed
	/// initialization.
	/// </summary>
	private static int ListenAttempts = 5;
	/// <summary>
	/// Set by InitiatePurchase and cleared by ProcessPurchase; it decides whether a success grants
	/// items here and whether a failure shows a message.
	/// </summary>
	private static bool manualPurchase;
	private IStoreController controller;
	private IExtensionProvider extensions;
	/// <summary>
	/// Static and cleared on first use, so only the first Android construction schedules
	/// DoubleInit; the listener that DoubleInit creates does not schedule another.
	/// </summary>
	private static bool needsDoubleInit = true;


	private StoreListener()
	{
		StandardPurchasingModule module = null;

		if (Application.platform == RuntimePlatform.Android)
			module = StandardPurchasingModule.Instance (AppStore.GooglePlay);
		else
			module = StandardPurchasingModule.Instance (AppStore.AppleAppStore);

		if (module != null)
		{
			var builder = ConfigurationBuilder.Instance (module);

			// Populate with our IAPs
			var catalog = ProductCatalog.LoadDefaultCatalog ();
			IAPConfigurationHelper.PopulateConfigurationBuilder (ref builder, catalog);

			// Initialize Unity Purchasing
			UnityPurchasing.Initialize (this, builder);
			manualPurchase = false;
		}

		if (Application.platform == RuntimePlatform.Android && needsDoubleInit)
		{
			needsDoubleInit = false;
			BCoroutine.WaitAndPerform (DoubleInit, 0.5f);
		}
	}


	public void OnInitialized (IStoreController controller, IExtensionProvider extensions) 
	{
		this.controller = controller;
		this.extensions = extensions;

		IAPItems = this.controller.products.all;
	}


	/// <summary>
	/// Each failure builds a new listener, whose constructor starts initialization again. After
	/// five tries, later failures are ignored and controller stays null, so InitiatePurchase shows
	/// the default error.
	/// </summary>
	public void OnInitializeFailed (InitializationFailureReason error) 
	{
		// Sometimes it fails but succeeds if we retry it. This is an attempt to fix that. 
		if (ListenAttempts > 0)
		{
			ListenAttempts--;
			Instance = new StoreListener ();
		}
	}


	/// <summary>
	/// Always returns Complete, even when validation throws IAPSecurityException and skips the
	/// success path. Items are granted from the validated receipt's product IDs only when
	/// manualPurchase is false; a manual purchase only raises OnProcessPurchaseSuccess.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		Product product = e.purchasedProduct;

		// Validate receipt
		bool validPurchase = true;
		IPurchaseReceipt[] result = null;
		CrossPlatformValidator validator = new CrossPlatformValidator (
			GooglePlayTangle.Data (), 
			AppleTangle.Data (), 
			UnityChannelTangle.Data (),
			Application.identifier);

		try
		{
			result = validator.Validate (product.receipt);
		}
		catch (IAPSecurityException)
		{
			validPurchase = false;
		}

		if (validPurchase)
		{
			if (OnProcessPurchaseSuccess != null)
				OnProcessPurchaseSuccess (product);

			if (!manualPurchase)
				processPurchase (result);
		}

		manualPurchase = false;
	
		return PurchaseProcessingResult.Complete;
	}


	/// <summary>
	/// A DuplicateTransaction outside a manual purchase is granted only if the product's own
	/// receipt validates for that ID. During a manual purchase the reason is mapped to a message
	/// for an error overlay, and manualPurchase stays set.
	/// </summary>
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p) 
	{
		if (OnProcessPurchaseFailed != null)
			OnProcessPurchaseFailed (i, p);

		// Manual purchase fail (ex: go to the store page and click purchase and
		// you get user offline exception)
		if (!manualPurchase && p == PurchaseFailureReason.DuplicateTransaction)
		{
			if (hasValidReceiptFor (i))
				processPurchase (i.definition.id);
		}
		// We tried to purchase manually so give feedback on the issue
		else if (manualPurchase)
		{
			string message = "We were unable to process your purchase.";

			switch(p)
			{
			case PurchaseFailureReason.PurchasingUnavailable:
							message = "Check your device settings to enable In-App Purchases.";
						break;
			case PurchaseFailureReason.ExistingPurchasePending:
							message = "We're already trying to process this transaction.";
						break;
			case PurchaseFailureReason.ProductUnavailable:
							message = "This product doesn't exist in the store! Contact the developer help.";
						break;
			case PurchaseFailureReason.UserCancelled:
							message = "Transaction successfully cancelled.";
						break;
			case PurchaseFailureReason.PaymentDeclined:
							message = "Your payment info was declined. Please check your account details and retry.";
						break;
			default: message = defaultError; break;
			}

			BGenericConfirmOverlay.SpawnErrorNoticeOverlay (errorHeader, message);
		}
	}


	/// <summary>
	/// Without an Instance whose OnInitialized has run, no purchase starts and the default error
	/// overlay is shown.
	/// </summary>
	public static void InitiatePurchase(string _id)
	{
		if (Instance != null && Instance.controller != null)
		{
			manualPurchase = true;

			Instance.controller.InitiatePurchase (_id);
		}
		else
			BGenericConfirmOverlay.SpawnErrorNoticeOverlay (errorHeader, defaultError);
	}


	/// <summary>
	/// Uses the Apple extension and does nothing before initialization; restored transactions
	/// reaching ProcessPurchase are granted there while manualPurchase is false.
	/// </summary>
	public static void RestorePurchases()
	{
		if (Instance != null && Instance.extensions != null)
			Instance.extensions.GetExtension<IAppleExtensions> ().RestoreTransactions (onRestoreInitiated);
	}


	private static void onRestoreInitiated(bool _success)
	{
		if (!_success)
		{
			// Failed to issue a restore purchases request
			BGenericConfirmOverlay.SpawnErrorNoticeOverlay ("Restore Failed", "Unable to restore purchases. Please check your internet connection, try again later, or contact the developer for help.");
		}
	}


	/// <summary>
	/// One product ID can map to several shop items, each unlocked in turn. Gear is unlocked and
	/// then reinforced. Anything that is neither hat nor gear is cast to an outfit whose skin
	/// number is its index in the character's outfit list plus one, so index 0 gives skin 1. Any
	/// exception in that branch is swallowed, and unknown IDs do nothing.
	/// </summary>
	private void processPurchase(string _productID)
	{
		if (ShopItem.IAPItems.ContainsKey (_productID))
		{
			var IAPItem = ShopItem.IAPItems [_productID];

			for (int i = 0; i < IAPItem.Count; i++)
			{
				ShopItem _item = IAPItem[i];

				bool _isHat = Utilities.Contains<ShopItem> (ShopItemInventory.HatItems, _item);
				bool _isGear = Utilities.Contains<ShopItem> (ShopItemInventory.GearItems, _item);

				if (_isHat)
				{
					Hat _hat = (Hat)_item.MetaData;
					PlayerManager.UnlockHat (_hat);
				}
				else if (_isGear)
				{
					Gear _gear = (Gear)_item.MetaData;
					PlayerManager.UnlockGear (_gear);
					PlayerManager.ReinforceGear (_gear);
				}
				else
				{
					try
					{
						CharacterShopItem _characterItem = (CharacterShopItem)_item;
						Character _character = _characterItem.Character;
						CharacterShopItem[] _all = ShopItemInventory.GetOutfitsForCharacter (_character);
						int _index = Utilities.IndexOf (_all, _characterItem);
						PlayerManager.UnlockSkin (_character, _index + 1);
					}
					catch (System.Exception)
					{
					}
				}
			}
		}
	}


	/// <summary>
	/// A null result grants nothing.
	/// </summary>
	private void processPurchase(IPurchaseReceipt[] result)
	{
		if (result != null)
		{
			for (int i = 0; i < result.Length; i++)
			{
				IPurchaseReceipt productReceipt = result [i];
				processPurchase (productReceipt.productID);
			}
		}
	}


	/// <summary>
	/// True only when the product has a receipt that validates and one entry carries this product's
	/// definition ID; a security exception or no match gives false.
	/// </summary>
	private static bool hasValidReceiptFor(Product _product)
	{
		if (_product == null || !_product.hasReceipt)
			return false;

		CrossPlatformValidator validator = new CrossPlatformValidator (
			GooglePlayTangle.Data (), 
			AppleTangle.Data (), 
			UnityChannelTangle.Data (),
			Application.identifier);

		try
		{
			IPurchaseReceipt[] result = validator.Validate (_product.receipt);

			if (result != null)
			{
				for (int j = 0; j < result.Length; j++)
				{
					if (result [j] != null && result [j].productID == _product.definition.id)
						return true;
				}
			}
		}
		catch (IAPSecurityException)
		{
		}

		return false;
	}

	public static void ClearListener()
	{
		Instance = null;
	}


	public static void Create()
	{
		if (Instance == null)
			Instance = new StoreListener ();
	}


	/// <summary>
	/// Drops the current Instance and builds a new one, which calls UnityPurchasing.Initialize
	/// again.
	/// </summary>
	private void DoubleInit()
	{
		ClearListener ();
		Create ();
	}
}
