// The gear items (game enum). None is value 0 ("no gear", unlocked by default); the rest follow
// ShopItemInventory.GearItems, because the shop maps list index i to GetEnum<Gear>(i + 1).

/// <summary>
/// Gear the player can equip; None means no gear.
/// </summary>
public enum Gear
{
    None,
    Wings,
    IceWand,
    Anvil,
    PaintballGun,
    Hammer,
    Shield
}
