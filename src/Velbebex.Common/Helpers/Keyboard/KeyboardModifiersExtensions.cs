using Velbebex.Common.Types.Keyboard;

namespace Velbebex.Common.Helpers.Keyboard
{
    /// <summary>Questions about the held modifier keys.</summary>
    public static class KeyboardModifiersExtensions
    {
        public static bool HasShift(this KeyboardModifiers modifiers) => (modifiers & KeyboardModifiers.Shift) != 0;

        public static bool HasControl(this KeyboardModifiers modifiers) => (modifiers & KeyboardModifiers.Control) != 0;

        public static bool HasAlt(this KeyboardModifiers modifiers) => (modifiers & KeyboardModifiers.Alt) != 0;
    }
}
