/// <summary>
/// Which UI click sound a button plays.
/// BBaseUI.PlayUISfx plays it.
/// </summary>
public enum CFUISfx
{
    None,
    ButtonForward,
    ButtonBackward,
    ButtonBigSound
}
