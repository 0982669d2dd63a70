/// <summary>
/// Game Center / Play Games achievement ids.
/// They are reported through BGameCenterManager.ReportProgress.
/// </summary>
public static class GameCenterConstants
{
    /// <summary>
    /// Each string has to match an achievement id registered with Game Center or Play Games
    /// character for character, so renaming a constant is harmless but editing its value means that
    /// achievement never receives progress.
    /// </summary>
    public const string ACH_SURVIVED_FOREST = "com.turner.partydash.ach.survived_forest";
    public const string ACH_SURVIVED_BEACH = "com.turner.partydash.ach.survived_beach";
    public const string ACH_SURVIVED_JUNKYARD = "com.turner.partydash.ach.survived_junkyard";
    public const string ACH_LOOPED_2X = "com.turner.partydash.ach.looped_2x";
    public const string ACH_REROLL = "com.turner.partydash.ach.reroll";
    /// <summary>
    /// The ids from here down are named for owning every character, upgrade, outfit, hat, perk or
    /// gear; the caller decides when each one is reported.
    /// </summary>
    public const string ACH_ALL_CHARS = "com.turner.partydash.ach.all_characters";
    public const string ACH_ALL_UPGRADED = "com.turner.partydash.ach.all_upgraded";
    public const string ACH_ALL_OUTFITS = "com.turner.partydash.ach.all_outfits";
    public const string ACH_ALL_HATS = "com.turner.partydash.ach.all_hats";
    public const string ACH_ALL_PERKS = "com.turner.partydash.ach.all_perks";
    public const string ACH_ALL_GEAR = "com.turner.partydash.ach.all_gear";
}
