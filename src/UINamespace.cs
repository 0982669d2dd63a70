// Placeholder of the game's namespace UI: three files import it (`using UI;`), nothing in it is referenced.

namespace UI
{
    /// <summary>
    /// Keeps the namespace UI in existence; it holds nothing.
    /// </summary>
    internal static class UINamespace
    {
    }
}
