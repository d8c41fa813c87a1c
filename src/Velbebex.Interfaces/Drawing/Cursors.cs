namespace Velbebex.Interfaces.Drawing
{
    /// <summary>
    /// Mouse pointer shapes that views ask for; names other than Default follow the GDK cursor
    /// types (see GarraRioViews.CursorFactory).
    /// </summary>
    public enum Cursors
    {
        Default,
        Arrow,
        Cross,
        Grab,
        Hand,
        SbHDoubleArrow,
        SbVDoubleArrow
    }
}
