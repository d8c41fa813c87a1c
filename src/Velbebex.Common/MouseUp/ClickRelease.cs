namespace Velbebex.Common.MouseUp
{
    /// <summary>
    /// Whether a button release completes a click: a release counts only when it happens over the
    /// widget that was pressed (the pointer may have been dragged off it to cancel).
    /// </summary>
    public static class ClickRelease
    {
        /// <summary>True when (x, y), relative to the widget, lies inside its width and height.</summary>
        public static bool IsInside(double x, double y, int width, int height) =>
            x >= 0 && y >= 0 && x < width && y < height;
    }
}
