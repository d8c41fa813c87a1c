using System;

namespace Velbebex.Common.Types.Keyboard
{
    /// <summary>The modifier keys held while an input happens.</summary>
    [Flags]
    public enum KeyboardModifiers
    {
        None = 0,
        Shift = 1,
        Control = 2,
        Alt = 4
    }
}
