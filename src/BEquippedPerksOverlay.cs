/*
 * Opens an overlay prefab loaded from Resources and shades each perk icon by the player's
 * progress. Icons are matched to perk shop items when the image's object name equals the item
 * name. Locked perks are tinted black and faded, unlocked but unequipped ones are only faded, and
 * equipped ones keep their look. Its cancel button, also reached through Escape, runs the caller's
 * cancel callback, animates the overlay out and destroys it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BEquippedPerksOverlay : BBaseOverlay
{
    [SerializeField]
    private Button cancel;
    [SerializeField]
    private Image[] perkImages;

    public static void SpawnConfirm(Action _onConfirm, Action _onCancel)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/UI/EquippedPerksOverlay");
        BEquippedPerksOverlay Instance = Instantiate(prefab).GetComponent<BEquippedPerksOverlay>();
        Instance.gameObject.SetActive(true);
        Instance.animateInScale();

        // Listeners are removed on the first click, so further clicks while the out-animation runs
        // cannot fire the callback again or start a second destroy.
        Instance.cancel.onClick.AddListener(delegate {
            if (_onCancel != null) _onCancel();
            Instance.animateOutScale().OnComplete(delegate {
                GameObject.Destroy(Instance.gameObject);
            });
            Instance.cancel.onClick.RemoveAllListeners();
        });

        for (int i = 0; i < ShopItemInventory.PerkItems.Length; ++i)
        {
            ShopItem info = ShopItemInventory.PerkItems[i];
            Perk perk = (Perk)info.MetaData;
            bool unlocked = PlayerManager.IsPerkUnlocked(perk);
            bool equipped = PlayerManager.IsPerkEquipped(perk);

            for (int j = 0; j < Instance.perkImages.Length; j++)
            {
                if (Instance.perkImages[j].name == info.Name)
                {
                    if (!unlocked)
                    {
                        Instance.perkImages[j].color = Color.black;
                        // Kill(true) completes the zero-duration fade at once, so the icon shows
                        // its final state as soon as the overlay opens.
                        Instance.perkImages[j].DOFade(tweenTime, 0f).Kill(true);
                    }
                    else
                    {
                        if (unlocked && !equipped)
                        {
                            Instance.perkImages[j].DOFade(tweenTime, 0f).Kill(true);
                        }
                    }
                }
            }
        }
    }

    protected override void onEscape()
    {
        if (cancel.onClick != null) cancel.onClick.Invoke();
    }
}
