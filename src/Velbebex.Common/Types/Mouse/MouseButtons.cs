using System;

namespace Velbebex.Common.Types.Mouse
{
    /// <summary>Which mouse button, combined with what happened to it (Down, Up).</summary>
    [Flags]
    public enum MouseButtons
    {
        None = 0,
        Left = 1,
        Right = 2,
        Middle = 4,
        Down = 8,
        Up = 16
    }
}
