namespace Velbebex.Interfaces.Graphing.Graph
{
    /// <summary>The byte order of a 32-bit pixel, first byte first.</summary>
    public enum ColourFormat
    {
        ARGB,
        ABGR,
        RGBA,
        BGRA,
    }
}
