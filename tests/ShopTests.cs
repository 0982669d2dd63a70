/*
 * Drives the Upgrade scene through taps and drags, checking both what is shown and what
 * PlayerManager holds, often after a reload to prove the change was saved. Each test starts from a
 * fresh, loaded game with the shop tutorial marked seen. Dispose resets the static content config
 * so that locked items or a featured IP from one test do not carry over. The private helpers load
 * the scene and let it settle, tap a button then Confirm, read the last text with a given name,
 * test for an active object, and restart before loading the save.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ConfigItem = BDynamicContentManager.ConfigFile.ConfigItem;

/// <summary>
/// The Upgrade scene as a player uses it: characters, stat points, the shop tabs, coin and real-money purchases.
/// </summary>
public class ShopTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this setup runs before every test.
    /// </summary>
    public ShopTests()
    {
        TestGame.Fresh();
        SaveLoadManager.Load();
        BShopHandler.SeenShopTutorial = true;
        HostGame.Register();
    }

    public void Dispose()
    {
        typeof(BDynamicContentManager).GetProperty("CMSInfo").SetValue(null, new BDynamicContentManager.ConfigFile());
    }

    private static void open()
    {
        SceneManager.LoadScene("Upgrade");
        // One frame lets the scene load take effect before 1.5 seconds of game time pass.
        Engine.Frame();
        HostGame.Wait(1.5f);
    }

    /// <summary>
    /// Fails the test if either tap misses, then waits 0.6 seconds so the purchase settles before
    /// the caller asserts.
    /// </summary>
    private static void buy(string _button = "Purchase")
    {
        Assert.True(HostGame.Tap(_button));
        Assert.True(HostGame.Tap("Confirm"));
        HostGame.Wait(0.6f);
    }

    private static string text(string _name)
    {
        return UnityEngine.Object.FindObjectsOfType<TMP_Text>().Last(t => t.gameObject.name == _name).text;
    }

    /// <summary>
    /// FindObjectsOfType skips inactive objects, so a hidden object with this name counts as not
    /// active.
    /// </summary>
    private static bool active(string _name)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.gameObject.name == _name);
    }

    /// <summary>
    /// Only what the save kept survives the restart.
    /// </summary>
    private static void reload()
    {
        TestGame.Restart();
        SaveLoadManager.Load();
    }

    [Fact]
    public void EnteringShowsTheCoinsAndContinueOrBackLeaves()
    {
        // 1234 is expected with a thousands separator. Continue leads to Gameplay and Back to
        // Title.
        PlayerManager.CoinCount = 1234;
        open();
        Assert.Equal("1,234", text("Coins"));

        HostGame.Tap("Continue");
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
        open();
        HostGame.Tap("Back");
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CyclingMakesTheShownUnlockedCharacterActiveAndPricesALockedOne()
    {
        PlayerManager.UnlockCharacter(Character.IceBear);
        // 1500 XP puts Ice Bear at Level 2 with the bar a quarter full. Viewing the locked Panda
        // next prices it at 1000 and hides the bar, but Ice Bear stays the active character, also
        // after reload.
        PlayerManager.Instance.IceStats.IncrementXP(1500);
        open();

        HostGame.Tap("NextCharacter");
        HostGame.Wait(1.5f);
        Assert.Equal("Ice Bear", text("CharacterName"));
        Assert.Equal("Level 2", text("Level"));
        Assert.Equal(0.25f, UnityEngine.Object.FindObjectOfType<Slider>().value, 3);
        Assert.False(active("BuyCharacter"));

        HostGame.Tap("NextCharacter");
        HostGame.Wait(1.5f);
        Assert.Equal("Panda", text("CharacterName"));
        Assert.Equal("1000", text("CharacterPrice"));
        Assert.False(active("XPBar"));
        Assert.Equal(Character.IceBear, PlayerManager.ActiveCharacter);
        reload();
        Assert.Equal(Character.IceBear, PlayerManager.ActiveCharacter);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BuyingACharacterTakesItsPriceOrIsRefusedWithTooFewCoins()
    {
        // 1200 coins buys Ice Bear at 1000 and leaves 200. Panda's Confirm is then not tappable,
        // so 200 coins remain after reload.
        PlayerManager.CoinCount = 1200;
        open();
        HostGame.Tap("NextCharacter");
        HostGame.Wait(1.5f);
        buy("BuyCharacter");
        Assert.Equal(200u, PlayerManager.CoinCount);
        Assert.Equal(Character.IceBear, PlayerManager.ActiveCharacter);
        Assert.False(active("BuyCharacter"));

        HostGame.Tap("NextCharacter");
        HostGame.Wait(1.5f);
        Assert.True(HostGame.Tap("BuyCharacter"));
        Assert.False(HostGame.Tap("Confirm"));
        reload();
        Assert.True(PlayerManager.IsCharacterUnlocked(Character.IceBear));
        Assert.Equal(200u, PlayerManager.CoinCount);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SpendingStatPointsAddsPipsUntilTheRowIsFull()
    {
        // 6000 XP gives 3 stat points. Each purchase adds one health pip and takes one point, and
        // at zero the add button goes and the points text fades to alpha 0.
        PlayerManager.Instance.GrizzStats.IncrementXP(6000);
        open();
        Assert.Contains("<b>3", text("StatPointsText"));

        for (int i = 1; i <= 3; i++)
        {
            buy("AddHealth(Clone)");
            Assert.Equal(i, PlayerManager.Instance.GrizzStats[StatType.Health]);
            Assert.Equal(3 - i, PlayerManager.Instance.GrizzStats.StatPoints);
        }

        Assert.False(active("AddHealth(Clone)"));
        Assert.Equal(0f, UnityEngine.Object.FindObjectsOfType<TMP_Text>().Single(t => t.gameObject.name == "StatPointsText").color.a);
        reload();
        Assert.Equal(3, PlayerManager.Instance.GrizzStats[StatType.Health]);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void EachTabListsItsItemsAndADragSnapsToTheNearest()
    {
        open();
        RectTransform content = (RectTransform)GameObject.Find("Content").transform;
        // Perks is the tab shown on entry, and Outfits lists a single item.
        Assert.Equal(ShopItemInventory.PerkItems.Length, content.childCount);
        HostGame.Tap("Hats");
        Assert.Equal(ShopItemInventory.HatItems.Length, content.childCount);
        HostGame.Tap("Gear");
        Assert.Equal(ShopItemInventory.GearItems.Length, content.childCount);
        HostGame.Tap("Outfits");
        Assert.Equal(1, content.childCount);

        HostGame.Tap("Perks");
        // A drag of 0.1 is expected to snap to 3/29 of the scroll range, where Rebounder is shown
        // at 100.
        HostGame.Drag("Viewport", 0.1f);
        HostGame.Wait(0.5f);
        Assert.Equal(3f / 29f, UnityEngine.Object.FindObjectOfType<ScrollRect>().horizontalNormalizedPosition, 4);
        Assert.Equal("Rebounder", text("ItemName"));
        Assert.Equal("    100", text("Price"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OutfitsHatsAndPerksAreBoughtWithCoinsAndOwnedOnesToggle()
    {
        // 2000 coins buy the outfit for 1500, the hat for 150 and the perk for 100, leaving 250.
        // Tapping Purchase on an owned, equipped item takes it off without charging.
        PlayerManager.CoinCount = 2000;
        open();
        BSpineEquipmentAttacherShop preview = UnityEngine.Object.FindObjectOfType<BSpineEquipmentAttacherShop>();
        HostGame.Tap("Outfits");
        buy();
        Assert.True(PlayerManager.IsSkinEquipped(Character.Grizz, 1));
        HostGame.Tap("Hats");
        buy();
        Assert.Equal(Hat.BlossomBow, PlayerManager.CurrentEquippedHat());
        Assert.Equal(1, preview.AttachedSkin);
        Assert.Equal(Hat.BlossomBow, preview.AttachedHat);
        HostGame.Tap("Purchase");
        Assert.Equal(Hat.None, PlayerManager.CurrentEquippedHat());
        HostGame.Tap("Outfits");
        HostGame.Tap("Purchase");
        Assert.False(PlayerManager.IsSkinEquipped(Character.Grizz, 1));
        HostGame.Tap("Perks");
        buy();

        Assert.Equal(2000u - 1500 - 150 - 100, PlayerManager.CoinCount);
        reload();
        Assert.True(PlayerManager.IsSkinUnlocked(Character.Grizz, 1) && PlayerManager.IsHatUnlocked(Hat.BlossomBow) && PlayerManager.IsPerkUnlocked(Perk.FirstAid));
        Assert.Equal(0, PlayerManager.CurrentEquippedSkin(Character.Grizz));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void BrokenGearIsRepairedWithCoinsAndEquippingItIsFree()
    {
        // 1000 XP gives the one stat point checked at the end. Three uses of Wings leave it
        // needing a 100-coin fix.
        PlayerManager.CoinCount = 100;
        PlayerManager.Instance.GrizzStats.IncrementXP(1000);
        PlayerManager.UnlockGear(Gear.Wings);
        PlayerManager.EquipGear(Gear.Wings);
        for (int i = 0; i < 3; i++)
        {
            PlayerManager.DecrementCurrentGearUse();
        }

        open();
        HostGame.Tap("Gear");
        Assert.Equal("Fix it!     100", text("FixItPrice"));
        buy();
        Assert.Equal(3, PlayerManager.GearStrength(Gear.Wings));
        Assert.True(PlayerManager.IsGearEquipped(Gear.Wings));
        // Once repaired, the next two buys unequip and then re-equip at no cost, so the coins end
        // at 0.
        buy();
        Assert.Equal(Gear.None, PlayerManager.CurrentEquippedGear());
        buy();
        Assert.True(PlayerManager.IsGearEquipped(Gear.Wings));

        Assert.Equal(0u, PlayerManager.CoinCount);
        Assert.Equal(1, PlayerManager.Instance.GrizzStats.StatPoints);
        reload();
        Assert.True(PlayerManager.IsGearEquipped(Gear.Wings));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RealMoneyButtonsAnswerUnpaidAndUnlockNothing()
    {
        PlayerManager.UnlockGear(Gear.Wings);
        StoreListener.Create();
        open();
        // Each pack is reached by its tab and a swipe, and every money button must show the
        // declined notice. Close and Cancel put the shop back before the next pack.
        foreach ((string tab, float swipe, string price) in new[] { ("Outfits", 0f, "All Outfits! $2.99"), ("Hats", 1f, "Hat Pack! $1.99"), ("Gear", 0f, "Reinforce! $0.99") })
        {
            HostGame.Tap(tab);
            HostGame.Drag("Viewport", swipe);
            HostGame.Wait(0.5f);
            HostGame.Tap("Purchase");
            Assert.Equal(price, text("MoneyPrice"));
            Assert.True(HostGame.Tap("BuyWithMoney"));
            Assert.Equal("Your payment info was declined. Please check your account details and retry.", text("NoticeBody"));
            HostGame.Tap("Close");
            HostGame.Tap("Cancel");
            HostGame.Wait(0.6f);
        }

        Assert.False(PlayerManager.IsSkinUnlocked(Character.Grizz, 1));
        Assert.False(PlayerManager.IsHatUnlocked(Hat.Knight));
        Assert.False(PlayerManager.IsGearReinforced(Gear.Wings));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheIntroShowsOnTheFirstVisitOnlyAndInfoExplainsTheTab()
    {
        // With the tutorial unseen, the intro header shows once. After a reload it stays closed,
        // and Info on Gear shows a header without Confirm.
        BShopHandler.SeenShopTutorial = false;
        open();
        Assert.Equal("Let's Party!", text("Header"));
        HostGame.Tap("Cancel");
        reload();
        open();
        Assert.False(active("Header"));

        HostGame.Tap("Gear");
        HostGame.Tap("Info");
        Assert.Equal("Gear", text("Header"));
        Assert.False(active("Confirm"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheShownHatIsTheOneTakenWhenALockedHatPrecedesIt()
    {
        // BlossomBow is locked until a far-future date, so the tab must open on the owned Uncle
        // Grandpa hat, and Purchase must equip that hat.
        BDynamicContentManager.CMSInfo.lockedHats = new[] { new ConfigItem { key = "BlossomBow", unlockDate = "2999-01-01T00:00:00" } };
        PlayerManager.UnlockHat(Hat.UncleGrandpa);
        open();
        HostGame.Tap("Hats");
        Assert.Equal("Uncle Grandpa's Beanie", text("ItemName"));
        Assert.Equal("Equip", text("Price"));
        HostGame.Tap("Purchase");
        Assert.Equal(Hat.UncleGrandpa, PlayerManager.CurrentEquippedHat());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PackItemsAreKnownByTheirRegisteredIds()
    {
        open();
        HostGame.Tap("Outfits");
        // Outfits shows the pack's Buy! price. The first hat card must have a material and the
        // last one none.
        Assert.Equal("Buy!", text("Price"));
        HostGame.Tap("Hats");
        Transform hats = GameObject.Find("Content").transform;
        Assert.NotNull(hats.GetChild(0).GetComponent<Image>().material);
        Assert.Null(hats.GetChild(hats.childCount - 1).GetComponent<Image>().material);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFeaturedLockedCharacterIsHalfPriceWithAStickerThatGoesOnTheNext()
    {
        // Featuring WeBareBears halves the next character's 1000 to 500 and shows the SpecialOffer
        // sticker, which goes on stepping back to the first character.
        BDynamicContentManager.CMSInfo.featuredIP = "WeBareBears";
        open();
        HostGame.Tap("NextCharacter");
        HostGame.Wait(1.5f);
        Assert.Equal("500", text("CharacterPrice"));
        Assert.True(active("SpecialOffer"));
        HostGame.Tap("PreviousCharacter");
        HostGame.Wait(1.5f);
        Assert.False(active("SpecialOffer"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ChangingCharacterOnTheOutfitsTabListsTheNewCharactersOutfits()
    {
        // Locking Pageant Queen leaves the next character with no outfits listed, and stepping
        // back lists the first character's pack again.
        BDynamicContentManager.CMSInfo.lockedSkins = new[] { new ConfigItem { key = "Pageant Queen", unlockDate = "2999-01-01T00:00:00" } };
        open();
        HostGame.Tap("Outfits");
        HostGame.Tap("NextCharacter");
        HostGame.Wait(1.5f);
        Assert.Equal(0, GameObject.Find("Content").transform.childCount);
        HostGame.Tap("PreviousCharacter");
        HostGame.Wait(1.5f);
        Assert.Equal("Buy!", text("Price"));
        Assert.Empty(Engine.Exceptions);
    }
}
