/// <summary>
/// Hats in shop order. Names are also the CMS "lockedHats" keys.
/// None is value 0 (unlocked by default, "unequip"); the rest follow ShopItemInventory.HatItems,
/// because the shop drops content-locked hats from it by enum position.
/// </summary>
public enum Hat
{
    None,
    BlossomBow,
    UncleGrandpa,
    Balloons,
    PBTiara,
    BunnyEars,
    SailorHat,
    SharkHat,
    BlooHelmet,
    Octopus,
    BaseballCap,
    TopHat,
    CowboyHat,
    PinkFeather,
    Sombrero,
    Farmer,
    Viking,
    Pirate,
    DiscoHelmet,
    Dictator,
    Cheese,
    Donut,
    MojoHelmet,
    SupaFly,
    Bobby,
    CookieCat,
    PearlsCrown,
    RainbowUnicornHorn,
    EdPlunger,
    AkuHorns,
    Knight
}
