namespace UI
{
    /// <summary>
    /// Keeps the namespace UI in existence; it holds nothing.
    /// Three files import it (using UI), but nothing in it is referenced.
    /// </summary>
    internal static class UINamespace
    {
    }
}
