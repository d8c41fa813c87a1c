namespace GarraRio.GTK.Controls
{
    /// <summary>
    /// Stacking priorities of the floating controls over the graph (see <see cref="ZOrderControlManager"/>:
    /// a control goes in just below the controls of the next higher priority, and the first control is on top).
    /// Text annotations use 0 and the zoom overview 1.
    /// </summary>
    public static class ZOrder
    {
        /// <summary>Above the zoom overview and the annotations (the rulers' measurement table).</summary>
        public const int AlwaysOnTop = 2;
    }
}
