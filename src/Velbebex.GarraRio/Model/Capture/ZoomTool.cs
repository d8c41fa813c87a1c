namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>What dragging on the graph does: pan (pointer) or zoom to a rectangle (marquee).</summary>
    public enum ZoomTool
    {
        Pointer,
        Marquee
    }
}
