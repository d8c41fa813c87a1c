namespace Velbebex.Common.Types.DataPresentation
{
    /// <summary>Horizontal alignment of the text of a table column.</summary>
    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }
}
