/// <summary>
/// Playable characters in shop order. Names are also the CMS keys and the head sprite names.
/// The order is load-bearing: it matches ShopItemInventory.Characters, the PlayerManager stats
/// indexer and the BCharacterSelectUI arrays; index 0 (Grizz) is unlocked by default.
/// </summary>
public enum Character
{
    Grizz,
    IceBear,
    Panda,
    Gumball,
    Darwin,
    Anais,
    Penny,
    FourArms,
    Heatblast,
    XLR8,
    ShockRock
}
