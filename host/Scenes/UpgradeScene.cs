// The Upgrade scene: coins, the character carousel and monitor, stat pips, the shop tabs and its dialogs.
using System.Linq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers the Upgrade scene and builds it under one canvas. build() makes the upgrade overlay,
/// whose coin text is shared with BCoinUI, adds its buttons, and hands off to helpers for the
/// character carousel and monitor, the stat rows, the shop with its tabs, and the purchase confirm
/// dialog. Each helper wires its UI parts into component fields by name through Build.Set. Some
/// parts reach more than one component; the XP slider, for instance, is set both on the character
/// select and on the monitor. Pips and the special offer item are made as prefabs, and the acquired
/// and locked pips are shared by every stat row.
/// </summary>
public static class UpgradeScene
{
    public static void Register()
    {
        // build is passed as a delegate under the name 'Upgrade'; Register itself builds nothing.
        Engine.RegisterScene("Upgrade", build);
    }

    private static void build()
    {
        Transform root = Build.Canvas("Canvas").transform;
        Build.Add<BAppEventListener>("AppEventListener", root);
        BUpgradeOverlay upgrade = Build.Add<BUpgradeOverlay>("UpgradeOverlay", root);
        // A single coin text is pointed to by both the overlay's goldCount and BCoinUI's
        // coinCount.
        TextMeshProUGUI coins = Build.Text("Coins", Build.Ui("CoinCounter", root).transform);
        Build.Set(upgrade, "goldCount", coins);
        Build.Set(upgrade, "shopMusic", Build.Clip("Audio/shop_music", 60f));
        Build.Set(Build.Add<BCoinUI>("CoinUI", root), "coinCount", coins);
        Build.Button("Continue", root, upgrade, "Continue");
        Build.Button("Back", root, upgrade, "Back");
        characters(root);
        stats(root);
        shop(root);
        // The upgrade confirm dialog is added before the notice overlay, so the notice sits later
        // in the hierarchy and draws over it.
        confirmOverlay(root);
        Build.ConfirmOverlay(root, "Notice", "OK", "Close");
    }

    private static void characters(Transform _root)
    {
        BCharacterSelectUI select = Build.Add<BCharacterSelectUI>("CharacterSelect", _root);
        Transform t = select.transform;
        Build.Set(select, "levelText", Build.Text("Level", t));
        // The 400 by 30 XP slider is stored here and is handed to the monitor as xpBar further
        // down.
        Slider xp = Build.Ui("XPBar", t, 400, 30).AddComponent<Slider>();
        Build.Set(select, "xpSlider", xp);
        Build.Set(select, "headerText", Build.Text("CharacterName", t));
        Build.Set(select, "piston", rect(Build.Ui("Piston", t, 300, 200)));
        // There is one entry per Character value, in enum order. Each is a UI holder named after
        // the character, with a Figure child that carries the Spine renderer and the shop
        // equipment attacher. The holder's RectTransform, not the figure's, goes into
        // characterRefs.
        Build.Set(select, "characterRefs", System.Enum.GetValues(typeof(Character)).Cast<Character>().Select(c =>
        {
            GameObject figure = Build.Go("Figure", Build.Ui(c.ToString(), t).transform);
            figure.AddComponent<MeshRenderer>();
            figure.AddComponent<SkeletonAnimator>();
            Build.Set(figure.AddComponent<BSpineEquipmentAttacherShop>(), "character", c);
            return (RectTransform)figure.transform.parent;
        }).ToArray());
        Build.Set(select, "classified", rect(Build.Ui("Classified", t, 100, 100, false)));
        GameObject sticker = Build.Ui("SpecialOffer", t);
        Build.Text("SpecialOfferText", sticker.transform);
        Build.Set(select, "specialOfferSticker", rect(sticker));
        Build.Set(select, "specialOfferBurst", rect(Build.Ui("SpecialOfferBurst", t)));
        Build.Set(select, "xpDoubleOffer", rect(Build.Ui("DoubleXP", t)));
        GameObject pages = Build.Ui("Pages", t, 400, 40);
        Build.Set(select, "pageParent", rect(pages));
        Build.Set(select, "baseBubble", (RectTransform)Build.Image("Page", pages.transform).transform);
        Build.Set(select, "offSprite", Build.Sprite("page_off"));
        Build.Set(select, "onSprite", Build.Sprite("page_on"));
        Build.Button("NextCharacter", t, select, "CycleForward");
        Build.Button("PreviousCharacter", t, select, "CycleBackward");

        // The monitor is placed on _root rather than under the carousel. Its screen is 600 by 400,
        // and the backing is a sibling of that screen.
        BMonitorFocus monitor = Build.Add<BMonitorFocus>("MonitorFocus", _root);
        Transform screen = Build.Ui("Monitor", monitor.transform, 600, 400).transform;
        Image backing = Build.Image("MonitorBacking", monitor.transform);
        // The backing is black at 70 percent opacity.
        backing.color = new Color(0, 0, 0, 0.7f);
        Build.Set(monitor, "backing", backing);
        Build.Set(monitor, "monitor", screen);
        Build.Set(monitor, "blocker", rect(Build.Ui("MonitorBlocker", screen)));
        // The buy button sits inside the monitor screen and is wired to the monitor under
        // PurchaseCharacter; its price label is a child text.
        Button buy = Build.Button("BuyCharacter", screen, monitor, "PurchaseCharacter");
        Build.Set(monitor, "purchaseButton", buy);
        Build.Set(monitor, "purchaseButtonText", Build.Text("CharacterPrice", buy.transform));
        Build.Set(monitor, "xpBar", xp.gameObject);
        Build.Set(monitor, "comingSoonBanner", Build.Text("ComingSoon", screen, "Coming Soon!", false).gameObject);
    }

    private static void stats(Transform _root)
    {
        // The acquired and locked pip prefabs are made once and shared by every stat row. Each row
        // gets its own add pip, named 'Add' plus the stat.
        GameObject acquired = pip("Pip"), locked = pip("LockedPip");
        foreach (StatType type in System.Enum.GetValues(typeof(StatType)))
        {
            // There is one 600 by 60 row per StatType value, named like '<type>Row', with a
            // 500-wide pip area inside it.
            BStatItemUI row = Build.Ui(type + "Row", _root, 600, 60).AddComponent<BStatItemUI>();
            Build.Set(row, "type", type);
            Build.Set(row, "statParent", rect(Build.Ui("Pips", row.transform, 500, 60)));
            Build.Set(row, "label", Build.Text("StatName", row.transform));
            Build.Set(row, "imageData", new StatData { AcquiredPrefab = acquired, LockedPrefab = locked, AddPrefab = pip("Add" + type) });
        }

        GameObject points = Build.Ui("StatPoints", _root);
        points.AddComponent<CanvasGroup>();
        Build.Set(points.AddComponent<BStatPointUI>(), "statPoint", Build.Text("StatPointsText", points.transform));
    }

    private static void shop(Transform _root)
    {
        // The shop panel is 1080 by 900. Its scroll view, viewport and content are each 1080 by
        // 400, and the viewport carries the drag handler.
        BShopHandler shop = Build.Ui("Shop", _root, 1080, 900).AddComponent<BShopHandler>();
        Transform t = shop.transform;
        ScrollRect scroll = Build.Ui("ScrollView", t, 1080, 400).AddComponent<ScrollRect>();
        GameObject viewport = Build.Ui("Viewport", scroll.transform, 1080, 400);
        viewport.AddComponent<BDragEventHandler>();
        Build.Set(shop, "scrollRect", scroll);
        Build.Set(shop, "contentParent", rect(Build.Ui("Content", viewport.transform, 1080, 400)));
        Build.Set(shop, "title", Build.Text("ItemName", t));
        Build.Set(shop, "gearUsesLabel", Build.Text("GearUses", t, "", false));
        Button purchase = Build.Button("Purchase", t, shop, "PurchaseAction");
        Build.Set(shop, "purchaseButton", purchase);
        Build.Set(shop, "coinImage", Build.Image("PriceCoin", purchase.transform));
        Build.Set(shop, "costText", Build.Text("Price", purchase.transform));
        Build.Set(shop, "fixItCostText", Build.Text("FixItPrice", purchase.transform, "", false));
        Build.Button("Info", t, shop, "InfoAction");
        // Each call stores a tab wrapper in the named shop field and wires the button to the named
        // method. For example, field 'hats', label 'Hats' and method 'SwitchToHats' go together.
        tab(shop, "outfits", "Outfits", "SwitchToOutfits");
        tab(shop, "hats", "Hats", "SwitchToHats");
        tab(shop, "gears", "Gear", "SwitchToGear");
        tab(shop, "perks", "Perks", "SwitchToPerks");
        // The special offer is a parentless ItemOffer prefab that holds one text.
        Build.Set(shop, "specialOfferPrefab", Engine.CreatePrefab(() =>
        {
            GameObject offer = Build.Ui("ItemOffer", null);
            Build.Text("ItemOfferText", offer.transform);
            return offer;
        }));
        Build.Set(shop, "ownedCheckmark", Build.Image("Checkmark", t, false).transform);
        Build.Set(shop, "equippedBurst", Build.Image("EquippedBurst", t, false).transform);
        Build.Set(shop, "selectTickSound", Build.Clip("Audio/select_tick", 0.1f));
        // Outfit names follow Character enum order, then each character's outfits in the order
        // ShopItemInventory returns them. Each sprite is looked up by item name.
        string[] outfits = System.Enum.GetValues(typeof(Character)).Cast<Character>().SelectMany(c => ShopItemInventory.GetOutfitsForCharacter(c)).Select(i => i.Name).ToArray();
        Build.Set(shop, "outfitSprites", sprites(outfits));
        Build.Set(shop, "hatSprites", sprites(ShopItemInventory.HatItems.Select(i => i.Name)));
        Build.Set(shop, "gearSprites", sprites(ShopItemInventory.GearItems.Select(i => i.Name)));
        // Broken gear sprites use the item name plus '_Broken', in the same order as gearSprites,
        // so index i names the same gear in both arrays.
        Build.Set(shop, "gearBrokenSprites", sprites(ShopItemInventory.GearItems.Select(i => i.Name + "_Broken")));
        Build.Set(shop, "perkSprites", sprites(ShopItemInventory.PerkItems.Select(i => i.Name)));
        Build.Set(shop, "PremiumHatPackSprite", Build.Sprite("PremiumHatPack"));
        Build.Set(shop, "blackAndWhiteMaterial", new Material { name = "BlackAndWhite" });
        // The 1080 by 1920 input blocker is placed under _root rather than under the shop, so it
        // spans the full canvas size.
        Build.Set(shop, "inputBlocker", Build.Ui("InputBlocker", _root, 1080, 1920, false));
    }

    private static void tab(BShopHandler _shop, string _field, string _name, string _method)
    {
        // The tab button is a child of the shop panel. Its Image becomes the wrapper's backing,
        // with tab_on and tab_off as the wrapper's two sprites.
        Button button = Build.Button(_name, _shop.transform, _shop, _method);
        BShopHandler.ButtonHelperWraper wrapper = new BShopHandler.ButtonHelperWraper();
        Build.Set(wrapper, "backing", button.GetComponent<Image>());
        Build.Set(wrapper, "onSprite", Build.Sprite("tab_on"));
        Build.Set(wrapper, "offSprite", Build.Sprite("tab_off"));
        // The label text is the tab name itself, for example 'Gear'.
        Build.Set(wrapper, "text", Build.Text(_name + "Label", button.transform, _name));
        Build.Set(_shop, _field, wrapper);
    }

    private static void confirmOverlay(Transform _root)
    {
        // This is a full-screen 1080 by 1920 overlay, and every dialog part is placed in the
        // transform that Build.Frame returns.
        BUpgradeConfirmOverlay overlay = Build.Ui("UpgradeConfirmOverlay", _root, 1080, 1920).AddComponent<BUpgradeConfirmOverlay>();
        Transform c = Build.Frame(overlay);
        Build.Set(overlay, "header", Build.Text("Header", c));
        Build.Set(overlay, "headerWithImage", Build.Text("HeaderWithImage", c));
        Build.Set(overlay, "body", Build.Text("Body", c));
        Build.Set(overlay, "itemImage", Build.Image("ItemImage", c));
        Build.Set(overlay, "itemImageLarge", Build.Image("ItemImageLarge", c));
        // The three dialog buttons get null for target and method here, and are handed to the
        // overlay as fields.
        Button iap = Build.Button("BuyWithMoney", c, null, null);
        Build.Text("MoneyPrice", iap.transform);
        Build.Set(overlay, "iapConfirm", iap);
        Button confirm = Build.Button("Confirm", c, null, null);
        Build.Set(overlay, "confirm", confirm);
        Build.Set(overlay, "buttonText", Build.Text("ConfirmLabel", confirm.transform));
        Build.Set(overlay, "coinImage", Build.Image("ConfirmCoin", confirm.transform).gameObject);
        Build.Set(overlay, "cancel", Build.Button("Cancel", c, null, null));
        Build.Set(overlay, "notEnoughCoinsSound", Build.Clip("Audio/not_enough_coins", 0.5f));
        Build.Set(overlay, "purchaseSound", Build.Clip("Audio/purchase", 0.5f));
    }

    private static GameObject pip(string _name)
    {
        // Each call makes a new parentless image prefab, so stats() gets two shared pips plus one
        // add pip per stat.
        return Engine.CreatePrefab(() => Build.Image(_name, null).gameObject);
    }

    private static Sprite[] sprites(System.Collections.Generic.IEnumerable<string> _names)
    {
        // One sprite is looked up per name, in the order given.
        return _names.Select(Build.Sprite).ToArray();
    }

    private static RectTransform rect(GameObject _go)
    {
        // The cast needs a RectTransform, and every caller here passes an object made by Build.Ui.
        return (RectTransform)_go.transform;
    }
}
