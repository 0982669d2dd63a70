// The UI click sounds (game enum) played by BBaseUI.PlayUISfx.

/// <summary>
/// Which UI click sound a button plays.
/// </summary>
public enum CFUISfx
{
    None,
    ButtonForward,
    ButtonBackward,
    ButtonBigSound
}
