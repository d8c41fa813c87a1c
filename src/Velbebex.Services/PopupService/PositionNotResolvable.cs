using System;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// Thrown when none of a popup's positions can be worked out (no position, or a parent that
    /// is not on screen).
    /// </summary>
    public class PositionNotResolvable : Exception
    {
        public PositionNotResolvable()
            : base("The popup position could not be resolved.")
        {
        }

        public PositionNotResolvable(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
