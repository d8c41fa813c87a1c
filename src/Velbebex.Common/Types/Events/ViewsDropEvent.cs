using Velbebex.Common.Types.Drawing;

namespace Velbebex.Common.Types.Events
{
    /// <summary>Published when a dragged view is released.</summary>
    public sealed class ViewsDropEvent
    {
        public ViewsDropEvent(Point location, object toBeDocked)
        {
            Location = location;
            ToBeDocked = toBeDocked;
        }

        /// <summary>Where the view was released.</summary>
        public Point Location { get; }

        /// <summary>The view to dock at the drop position.</summary>
        public object ToBeDocked { get; }
    }
}
