using System;
using Velbebex.Interfaces.Viewports.Enums;

namespace GarraRioViews
{
    /// <summary>
    /// A request to dock the dragged item <see cref="To"/> at <see cref="DockPosition"/> of the
    /// viewport whose glyph overlay it was dropped on.
    /// </summary>
    internal sealed class DockRequestArgs : EventArgs
    {
        public DockRequestArgs(IDockableItem to, DockPosition dockPosition)
        {
            To = to;
            DockPosition = dockPosition;
        }

        public IDockableItem To { get; }

        public DockPosition DockPosition { get; }
    }
}
