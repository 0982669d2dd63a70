/// <summary>
/// Perks in shop order.
/// The order is that of ShopItemInventory.PerkItems: PerkItems[perk.GetIndex()] and
/// GetEnum&lt;Perk&gt;(index) rely on it. The shop texts there describe each perk.
/// </summary>
public enum Perk
{
    FirstAid,
    AfterBurner,
    SneakAttack,
    Rebounder,
    Healthcare,
    InstaCombo,
    Pickpocket,
    Halo,
    Decoy,
    DoubleDown,
    Tipper,
    FallWithStyle,
    Feint,
    ControlledFall,
    Regroup,
    MultiHit,
    QuidProQuo,
    Collateral,
    LineOfFire,
    Hack,
    QuickReflexes,
    PawnShop,
    HealthRegen,
    GoldDigger,
    BombPunch,
    AggressiveFunds,
    Fangs,
    Frenzy,
    FinalBurn,
    ReturnFire
}
