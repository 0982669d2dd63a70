using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

/// <summary>
/// Gift candidates are the shop's hats and perks the player has not unlocked yet. Hats exclude those
/// the CMS config currently locks (BDynamicContentManager.CMSInfo) and the premium hat-pack hats, which
/// are sold only through the store. The Any*Remaining checks and the UnlockRandom* picks use the same
/// lists, so a check that passed always has something to pick.
/// The gifts are the free gift, the prize machine and the earn results.
/// </summary>
public static class GiftAvailability
{
    public static bool AnyHatsRemaining()
    {
        return giftableHats().Count > 0;
    }

    public static bool AnyPerksRemaining()
    {
        return giftablePerks().Count > 0;
    }

    /// <summary>
    /// Unlocks a random giftable hat, tells _onUnlocked (if given) and returns it. Throws when none is
    /// left (check AnyHatsRemaining first).
    /// </summary>
    public static Hat UnlockRandomHat(Action<Hat> _onUnlocked)
    {
        List<Hat> hats = giftableHats();
        if (hats.Count == 0)
        {
            throw new InvalidOperationException("No hat is left to give.");
        }

        Hat hat = hats[Random.Range(0, hats.Count)];
        PlayerManager.UnlockHat(hat);

        if (_onUnlocked != null)
        {
            _onUnlocked(hat);
        }
        return hat;
    }

    /// <summary>
    /// Unlocks a random giftable perk, tells _onUnlocked (if given) and returns it. Throws when none is
    /// left (check AnyPerksRemaining first).
    /// </summary>
    public static Perk UnlockRandomPerk(Action<Perk> _onUnlocked)
    {
        List<Perk> perks = giftablePerks();
        if (perks.Count == 0)
        {
            throw new InvalidOperationException("No perk is left to give.");
        }

        Perk perk = perks[Random.Range(0, perks.Count)];
        PlayerManager.UnlockPerk(perk);

        if (_onUnlocked != null)
        {
            _onUnlocked(perk);
        }
        return perk;
    }

    private static List<Hat> giftableHats()
    {
        BDynamicContentManager.ConfigFile cms = BDynamicContentManager.CMSInfo;
        List<Hat> hats = new List<Hat>();

        foreach (ShopItem item in ShopItemInventory.HatItems)
        {
            if (!(item.MetaData is Hat))
            {
                continue;
            }

            Hat hat = (Hat)item.MetaData;
            bool premium = !string.IsNullOrEmpty(item.IAPID);
            if (hat == Hat.None || premium || PlayerManager.IsHatUnlocked(hat) || isHatContentLocked(cms, hat))
            {
                continue;
            }

            hats.Add(hat);
        }
        return hats;
    }

    private static List<Perk> giftablePerks()
    {
        return ShopItemInventory.PerkItems
            .Where(item => item.MetaData is Perk)
            .Select(item => (Perk)item.MetaData)
            .Where(perk => !PlayerManager.IsPerkUnlocked(perk))
            .ToList();
    }

    /// <summary>
    /// A CMS entry that does not parse counts as not locking the hat.
    /// </summary>
    private static bool isHatContentLocked(BDynamicContentManager.ConfigFile _cms, Hat _hat)
    {
        if (_cms == null)
        {
            return false;
        }

        try
        {
            return _cms.IsHatLocked(_hat);
        }
        catch (Exception)
        {
            return false;
        }
    }
}
