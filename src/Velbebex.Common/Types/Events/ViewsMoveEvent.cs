using Velbebex.Common.Types.Drawing;

namespace Velbebex.Common.Types.Events
{
    /// <summary>Published while a grabbed view is dragged.</summary>
    public sealed class ViewsMoveEvent
    {
        public ViewsMoveEvent(Point location, object movedObject, object window)
        {
            Location = location;
            MovedObject = movedObject;
            Window = window;
        }

        /// <summary>The pointer position, in the coordinates of <see cref="Window"/>.</summary>
        public Point Location { get; }

        /// <summary>The view being dragged.</summary>
        public object MovedObject { get; }

        /// <summary>The toolkit window the position is relative to.</summary>
        public object Window { get; }
    }
}
