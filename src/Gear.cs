/// <summary>
/// Gear the player can equip; None means no gear.
/// None is value 0 and unlocked by default; the rest follow ShopItemInventory.GearItems, because the
/// shop maps list index i to GetEnum&lt;Gear&gt;(i + 1).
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
