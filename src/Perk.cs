// The perks (game enum), in ShopItemInventory.PerkItems order: PerkItems[perk.GetIndex()] and
// GetEnum<Perk>(index) rely on it. The shop texts there describe each perk.

/// <summary>
/// Perks in shop order.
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
