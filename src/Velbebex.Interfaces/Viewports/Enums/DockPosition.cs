namespace Velbebex.Interfaces.Viewports.Enums
{
    /// <summary>Where a dragged viewport member docks relative to the target member.</summary>
    public enum DockPosition
    {
        None,
        Top,
        Left,
        Right,
        Bottom,
        Tabbed
    }
}
