/*
 * Singleton modal for confirming a purchase with coins, a stat point or nothing, with an optional
 * in-app purchase button. Awake registers Instance and hides the object. InitBuyOrEquipCanvas then
 * shows it, picks a header and image layout, places the buttons, and gates confirm on the player's
 * balance. It also wires one-shot listeners for confirm, purchase success and cancel. Each closing
 * path animates out, deactivates the object and removes the listeners, so the next call starts
 * clean. Escape acts as cancel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using TMPro;
using DG.Tweening;

public class BUpgradeConfirmOverlay : BBaseOverlay 
{
    public static BUpgradeConfirmOverlay Instance { get; private set; }

	public enum CurrencyType { Gold, Stat, Free }

	[SerializeField] private TextMeshProUGUI header;
    [SerializeField] private TextMeshProUGUI headerWithImage;
    [SerializeField] private TextMeshProUGUI body;
    [SerializeField] private Image   itemImage;
    [SerializeField] private Image   itemImageLarge;
    [SerializeField] private Button  iapConfirm;
    [SerializeField] private Button  confirm;
    [SerializeField] private Button  cancel;
    [SerializeField] private TextMeshProUGUI buttonText;
	[SerializeField] private GameObject coinImage;
	[SerializeField] private AudioClip  notEnoughCoinsSound;
	[SerializeField] private AudioClip  purchaseSound;
	public static OnStatPointSpent      HandleStatPointSpent;

	public static OnCoinSpent           HandleCoinSpent;


	public static void InitBuyOrEquipCanvas(string _header, string _body,
        string _buttonText, Sprite _itemSprite, uint _cost,
		CurrencyType _currency,
        Action _onConfirm, bool _hideButton = false, bool _fixIt = false,
        Action _onIAPSuccess = null, string _iapID = "", string _iapButtonText = "")
	{
		// The in-app button and purchase handlers exist only when an IAP product id is passed.
		bool hasEnergyIAP = !string.IsNullOrEmpty(_iapID);
		
        Instance.gameObject.SetActive(true);
		Instance.animateInScale();

		// No sprite uses the plain header. A sprite with body text uses the small image beside
		// headerWithImage. A sprite without body text uses the large image under the plain header.
		if (_itemSprite == null)
		{
            Instance.header.text = _header;

            Instance.header.gameObject.SetActive(true);
            Instance.headerWithImage.gameObject.SetActive(false);
            Instance.itemImage.gameObject.SetActive(false);
            Instance.itemImageLarge.gameObject.SetActive(false);
        }
		else if (_body != string.Empty)
        {
            Instance.itemImage.sprite     = _itemSprite;
            Instance.headerWithImage.text = _header;

            Instance.header.gameObject.SetActive(false);
            Instance.headerWithImage.gameObject.SetActive(true);
            Instance.itemImage.gameObject.SetActive(true);
            Instance.itemImageLarge.gameObject.SetActive(false);
        }
        else
        {
            Instance.itemImageLarge.sprite = _itemSprite;
            Instance.header.text           = _header;

            Instance.header.gameObject.SetActive(true);
            Instance.headerWithImage.gameObject.SetActive(false);
            Instance.itemImage.gameObject.SetActive(false);
            Instance.itemImageLarge.gameObject.SetActive(true);
        }

        Instance.body.text = _body;
        Instance.buttonText.text = _buttonText;

		Instance.iapConfirm.GetComponentInChildren<TextMeshProUGUI>(true).text = _iapButtonText;
		
        // _fixIt switches the coin icon between two fixed x positions.
        float coinImageNewPos = -93;

        if (_fixIt)
        {
            coinImageNewPos = 26;
        }

        Vector3 coinImagePos = Instance.coinImage.transform.localPosition;
        coinImagePos.x = coinImageNewPos;

        Instance.coinImage.transform.localPosition = coinImagePos;

        Instance.iapConfirm.gameObject.SetActive(hasEnergyIAP);
        Instance.confirm.gameObject.SetActive(!_hideButton);

        // Both buttons visible puts confirm at x 250 and the in-app button at -250. A single
        // visible button is centred at 0. With neither visible, the positions are left unchanged.
        if (hasEnergyIAP && !_hideButton)
		{
			RectTransform rt = Instance.confirm.GetComponent<RectTransform>();
			
			rt.anchoredPosition = new Vector2(250, rt.anchoredPosition.y);

			RectTransform rt1 = Instance.iapConfirm.GetComponent<RectTransform>();

			rt1.anchoredPosition = new Vector2(-250, rt1.anchoredPosition.y);
		}
		else if (!hasEnergyIAP && !_hideButton)
		{
			RectTransform rt = Instance.confirm.GetComponent<RectTransform>();

			rt.anchoredPosition = new Vector2(0, rt.anchoredPosition.y);
		}
		else if (hasEnergyIAP && _hideButton)
		{
			RectTransform rt1 = Instance.iapConfirm.GetComponent<RectTransform>();

			rt1.anchoredPosition = new Vector2(0, rt1.anchoredPosition.y);
		}

		// Gold needs CoinCount at least the cost, and Stat needs StatPoints at least the cost;
		// Free is always allowed. Example: cost 1 with 0 points disables confirm. After tweenTime,
		// it shakes and plays the not-enough sound. The coin icon shows only for Gold.
		if (!_hideButton)
		{
			if (_currency == CurrencyType.Gold)
			{
				if (PlayerManager.CoinCount >= _cost)
				{
					Instance.confirm.interactable = true;
				}
				else
				{
					Instance.confirm.interactable = false;
			
					Instance.confirm.transform
								.DOShakeRotation(0.5f, Vector3.forward * 25f, 10, 25f, true)
								.SetDelay(tweenTime)
								.OnStart(() =>
								{
									BAudioManager.Instance.CreateAndPlayAudio(Instance.notEnoughCoinsSound);
								});
				}

				Instance.coinImage.SetActive(true);
			}
			else if (_currency == CurrencyType.Stat)
			{
				if (BCharacterSelectUI.CurrentAcquiredStat.StatPoints >= _cost)
				{
					Instance.confirm.interactable = true;
				}
				else
				{
					Instance.confirm.interactable = false;
			
					Instance.confirm.transform
								.DOShakeRotation(0.5f, Vector3.forward * 25f, 10, 25f, true)
								.SetDelay(tweenTime)
								.OnStart(() =>
								 {
									 BAudioManager.Instance.CreateAndPlayAudio(Instance.notEnoughCoinsSound);
								 });
				}

				Instance.coinImage.SetActive(false);
			}
			else
			{
				Instance.confirm.interactable = true;

                Instance.coinImage.SetActive(false);
            }

			// Every graphic under the confirm button is tinted white when enabled and grey when
			// disabled.
			Color buttonColor = Instance.confirm.interactable ? BShopHandler.White : BShopHandler.Grey;
			Graphic[] buttonGraphics = Instance.confirm.GetComponentsInChildren<Graphic>();

			for (int i = 0; i < buttonGraphics.Length; i++)
			{
				buttonGraphics[i].color = buttonColor;
			}

            // The currency is deducted and its event raised before _onConfirm runs, so callbacks
            // see the new balance. Saving happens after _onConfirm, so its changes are stored too.
            Instance.confirm.onClick.AddListener(()=>
            {
				string itemType = "";

                // Gold is paid in coins and Stat with a stat point; Free costs nothing.
                if (_currency == CurrencyType.Gold)
                {
					PlayerManager.CoinCount -= _cost;

					if (HandleCoinSpent != null)
				    {
						HandleCoinSpent();
					}
					
					itemType = "gold";
                }
                else if (_currency == CurrencyType.Stat)
                {
					BCharacterSelectUI.CurrentAcquiredStat.SpendPoint();

					if (HandleStatPointSpent != null)
					{
						HandleStatPointSpent();
					}

					itemType = "point";
                }
				
				// Logs a PurchaseItem event; the type is empty for Free. The time uses the
				// sortable "s" format.
				Analytics.CustomEvent("PurchaseItem", new Dictionary<string, object>
				{
					{"name", _header },
					{"type", itemType },
					{"time", System.DateTime.Now.ToString("s") }
				});
				
				BAudioManager.Instance.CreateAndPlayAudio(Instance.purchaseSound);


				_onConfirm();
                SaveLoadManager.Save();
	            Instance.animateOutScale().OnComplete(() =>
                                                      Instance.gameObject.SetActive(false));

                Instance.confirm.onClick.RemoveAllListeners();
                Instance.cancel.onClick.RemoveAllListeners();
                removeIAPButtonListeners();
            });
        }

		if (hasEnergyIAP)
		{
		    // This starts the store purchase; the overlay closes only if the success handler below
		    // runs.
		    Instance.iapConfirm.onClick.AddListener(()=>
	        {
	            StoreListener.InitiatePurchase(_iapID);
	        });

	        // On success this runs _onIAPSuccess, logs a "cash" purchase, saves and closes the
	        // overlay like confirm does.
	        StoreListener.HandleProcessPurchaseSuccess    handleSuccess = product => {

	            if (_onIAPSuccess != null)
	            {
	                _onIAPSuccess();
	            }

				Analytics.CustomEvent("PurchaseItem", new Dictionary<string, object>
				{
					{"name", _header },
					{"type", "cash" },
					{"time", System.DateTime.Now.ToString("s") }
				});

				SaveLoadManager.Save();

				BAudioManager.Instance.CreateAndPlayAudio(Instance.purchaseSound);

				Instance.animateOutScale().OnComplete(() =>
	                                                      Instance.gameObject.SetActive(false));

                Instance.confirm.onClick.RemoveAllListeners();
                Instance.cancel.onClick.RemoveAllListeners();
                removeIAPButtonListeners();
	        };

	        // A failed purchase only plays the back sound; the overlay stays open.
	        StoreListener.HandleProcessPurchaseFailed     handleFailed = (product, reason) => {
	            PlayUISfx(CFUISfx.ButtonBackward, 0.6f);
	        };

	        // Subscribed each time the overlay opens with a product id.
	        StoreListener.OnProcessPurchaseSuccess += handleSuccess;
	        StoreListener.OnProcessPurchaseFailed  += handleFailed;
		}

        Instance.cancel.onClick.AddListener(()=>
        {
            PlayUISfx(CFUISfx.ButtonBackward, 0.6f);

            Instance.animateOutScale().OnComplete(() =>
                                                    Instance.gameObject.SetActive(false ));

            Instance.confirm.onClick.RemoveAllListeners();
            Instance.cancel.onClick.RemoveAllListeners();
			
			removeIAPButtonListeners();
        });
    }

    /// <summary>
    /// Assigning null drops every handler on these static delegates, not only the ones added in
    /// InitBuyOrEquipCanvas.
    /// </summary>
    private static void removeIAPButtonListeners()
    {
        StoreListener.OnProcessPurchaseSuccess = null;
        StoreListener.OnProcessPurchaseFailed  = null;
    }

    /// <summary>
    /// Instance is set before the object is hidden, so InitBuyOrEquipCanvas can reach the inactive
    /// overlay. Awake runs only if the object starts active.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        Instance = this;
        gameObject.SetActive(false);
    }
    
    
    /// <summary>
    /// Each close path deactivates the object in an OnComplete callback, which triggers this. That
    /// is where the in-app button's listener is cleared.
    /// </summary>
    private void OnDisable()
    {
        iapConfirm.onClick.RemoveAllListeners();
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Runs the cancel listener, so Escape closes the dialog exactly as the cancel button does.
    /// </summary>
    protected override void onEscape()
    {
        if (cancel.onClick != null)
        {
            cancel.onClick.Invoke();
        }
    }

    /// <summary>
    /// Raised after coins are deducted on confirm.
    /// </summary>
    public delegate void OnCoinSpent();

    /// <summary>
    /// Raised after a stat point is spent on confirm; BStatPointUI uses it to refresh.
    /// </summary>
    public delegate void OnStatPointSpent();
}
