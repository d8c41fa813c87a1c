using Velbebex.Common.Types.Drawing;

namespace Velbebex.Common.Types.Events
{
    /// <summary>Published when the user starts dragging a view by its header.</summary>
    public sealed class ViewsGrabEvent
    {
        public ViewsGrabEvent(Point location, object grabbedObject, object window)
        {
            Location = location;
            GrabbedObject = grabbedObject;
            Window = window;
        }

        /// <summary>The pointer position, in the coordinates of <see cref="Window"/>.</summary>
        public Point Location { get; }

        /// <summary>The view being dragged.</summary>
        public object GrabbedObject { get; }

        /// <summary>The toolkit window the position is relative to.</summary>
        public object Window { get; }
    }
}
