namespace Velbebex.Common.Types.DataPresentation
{
    /// <summary>Sort order of a table column.</summary>
    public enum SortDirection
    {
        None,
        Asc,
        Dsc
    }
}
