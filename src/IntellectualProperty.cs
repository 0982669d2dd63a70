// The show an item belongs to (game enum). Names are the "featuredIP" strings of dcm.json; External is the fallback.

/// <summary>
/// Brand of a shop item or character.
/// </summary>
public enum IntellectualProperty
{
    WeBareBears,
    Gumball,
    Ben10,
    External
}
