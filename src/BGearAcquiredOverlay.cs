/*
 * Announces a newly found piece of gear and offers to equip it on the spot. The scene's instance
 * registers itself statically and hides itself in Awake. LaunchDialog fills the texts and
 * activates it, and enabling pauses game time and plays the in-animation. Close animates out and
 * deactivates it, which restores game time and unfreezes character movement. UpdateGear is the
 * shared equip routine: it swaps the gear, prepares its effects, saves, and refreshes the player's
 * visual attachment.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class BGearAcquiredOverlay : BBaseOverlay
{
    /// <summary>
    /// Every Gear value passed to LaunchDialog needs an entry here, because the dictionary indexer
    /// throws for a missing key.
    /// </summary>
    private static readonly Dictionary<Gear, string> descriptions = new Dictionary<Gear, string>
    {
        { Gear.Wings, "You found the Wings! Equip this to make your dashes go farther.\n\nView info on this and other gear in the shop!" },
        { Gear.IceWand, "You found the Ice Wand! Equip this to turn enemies into breakable ice blocks when they die and to dash faster.\n\nView info on this and other gear in the shop!" },
        { Gear.PaintballGun, "You found the Paintball Gun! Equip this to shoot a spray of paintballs at the start of your dash.\n\nView info on this and other gear in the shop!" },
        { Gear.Anvil, "You found the Anvil! Equip this to deal damage to enemies when landing and to have more control on conveyor belts.\n\nView info on this and other gear in the shop!" },
        { Gear.Hammer, "You found the Hammer! Equip this to make dashes deal more damage and to destroy brick walls.\n\nView info on this and other gear in the shop!" },
        { Gear.Shield, "You found the Shield Generator! Equip this to get a shield that prevents one hit, and then regnerates over time.\n\nView info on this and other gear in the shop!" },
    };

    private static BGearAcquiredOverlay instance;

    [SerializeField]
    private TMPro.TextMeshProUGUI header;
    [SerializeField]
    private TMPro.TextMeshProUGUI body;
    [SerializeField]
    private GameObject[] piecesToAnimate;

    private Gear gearToAcquire;

    /// <summary>
    /// Requires the scene's instance to have already run Awake. The header stays an empty string
    /// when no gear shop item matches the given gear.
    /// </summary>
    public static void LaunchDialog(Gear _gear)
    {
        string headerText = string.Empty;
        for (int i = 0; i < ShopItemInventory.GearItems.Length; ++i)
        {
            ShopItem info = ShopItemInventory.GearItems[i];
            Gear gear = (Gear)info.MetaData;
            if (gear == _gear) headerText = info.Name;
        }
        instance.header.text = headerText;
        instance.body.text = descriptions[_gear];
        instance.gearToAcquire = _gear;

        // Activating triggers OnEnable, which sets timeScale to 0 and starts the in-animation.
        instance.gameObject.SetActive(true);
    }

    protected override void Awake()
    {
        base.Awake();
        instance = this;
        gameObject.SetActive(false);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Time.timeScale = 0f;
        animateInScale();
    }

    private void OnDisable()
    {
        // Restores normal game speed whenever the overlay is hidden, undoing the pause set in
        // OnEnable.
        Time.timeScale = 1f;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Moving away from the Shield tears down the live shield before the new gear is equipped.
    /// Effect pools, shield setup and the attachment refresh only run when a player exists, while
    /// the equip and save happen regardless.
    /// </summary>
    public static void UpdateGear(Gear _selected)
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonForward, 0.6f);
        var previousGear = PlayerManager.CurrentEquippedGear();
        if (PlayerManager.PlayerHandle != null)
        {
            if (previousGear == Gear.Shield) PlayerManager.PlayerHandle.DeactivateShield();
        }
        PlayerManager.EquipGear(_selected);

        if (PlayerManager.PlayerHandle != null)
        {
            switch (_selected)
            {
                case Gear.IceWand:
                    BEffectsPool.Instance.CreateIcePool();
                    break;
                case Gear.PaintballGun:
                    BEffectsPool.Instance.CreatePaintballPool();
                    break;
                case Gear.Shield:
                    PlayerManager.PlayerHandle.InitShield();
                    break;
                default:
                    break;
            }
        }

        SaveLoadManager.Save();
        if (PlayerManager.PlayerHandle != null)
        {
            PlayerManager.PlayerHandle.GetComponentInChildren<BSpineEquipmentAttacher>().UpdateAttachment();
        }
    }

    public void EquipNow()
    {
        UpdateGear(gearToAcquire);
        Close();
    }

    public void Close()
    {
        BBaseUI.PlayUISfx(CFUISfx.ButtonBackward, 0.6f);
        animateOutScale().OnComplete(delegate {
            instance.gameObject.SetActive(false);
            BCharacterMove.FreezeCharacterMove(false);
        });
    }

    /// <summary>
    /// Each piece starts 0.15s after the previous one. For example, three pieces start at 0, 0.15
    /// and 0.30s and, with 0.4s tweens, finish by 0.7s. SetUpdate(true) runs them on unscaled time,
    /// so they play while timeScale is 0.
    /// </summary>
    private void animatePieces(bool _in)
    {
        float delay = 0f;
        foreach (GameObject go in piecesToAnimate)
        {
            if (_in)
            {
                go.transform.DOLocalMoveY(-2048f, 0.4f).From().SetEase(Ease.OutBack).SetRelative(true).SetUpdate(true).SetDelay(delay).OnStart(delegate {
                    go.SetActive(true);
                });
            }
            else
            {
                float originalY = go.transform.localPosition.y;
                go.transform.DOLocalMoveY(2048f, 0.4f).SetEase(Ease.InBack).SetRelative(true).SetUpdate(true).SetDelay(delay).OnComplete(delegate {
                    go.SetActive(false);
                    // Snapping back to the stored Y leaves the hidden piece at its resting spot,
                    // so the next From() tween rises to the right place.
                    go.transform.DOLocalMoveY(originalY, 0).SetUpdate(true).Kill(true);
                });
            }
            delay += 0.15f;
        }
    }

    protected override Tweener animateInScale()
    {
        var initColor = bgColor;
        bg.color = Color.clear;
        animatePieces(true);
        return bg.DOColor(initColor, tweenTime).SetUpdate(true);
    }

    protected override Tweener animateOutScale()
    {
        animatePieces(false);
        // The 0.15s delay plus the 0.9s fade ends at 1.05s. With three pieces, which finish by
        // 0.7s, Close's deactivation therefore comes after they are off screen.
        return bg.DOColor(Color.clear, 0.9f).SetUpdate(true).SetDelay(0.15f);
    }

    protected override void onEscape()
    {
        Close();
    }
}
