/// <summary>
/// Brand of a shop item or character.
/// Names are the "featuredIP" strings of dcm.json; External is the fallback.
/// </summary>
public enum IntellectualProperty
{
    WeBareBears,
    Gumball,
    Ben10,
    External
}
