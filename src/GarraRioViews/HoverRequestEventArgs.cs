using System;
using Velbebex.Interfaces.Viewports.Enums;

namespace GarraRioViews
{
    /// <summary>
    /// Raised while an item of the given member type is dragged over a viewport's glyph overlay.
    /// </summary>
    internal sealed class HoverRequestEventArgs : EventArgs
    {
        public HoverRequestEventArgs(ViewportMemberType position)
        {
            Position = position;
        }

        /// <summary>The member type of the dragged item.</summary>
        public ViewportMemberType Position { get; }
    }
}
