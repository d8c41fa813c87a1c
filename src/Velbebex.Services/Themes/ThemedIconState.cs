using System;

namespace Velbebex.Services.Themes
{
    /// <summary>
    /// The visual state an icon is drawn in. <see cref="Inverted"/> is a flag that can be combined
    /// with any other state.
    /// </summary>
    [Flags]
    public enum ThemedIconState
    {
        Normal = 0,
        Active = 1,
        Pressed = 2,
        Hover = 3,
        MouseOver = 4,
        Prelight = 5,
        PreLight = 6,
        PrelightDefault = 7,
        Selected = 8,
        Disabled = 9,
        Insensitive = 10,
        Unavailable = 11,
        Idle = 12,
        Negative = 13,
        NormalActive = 14,
        DarkenedActive = 15,
        Highlighted = 16,
        HighlightedNormal = 17,
        HighlightedHover = 18,
        HighlightedPressed = 19,
        PressedHighlight = 20,
        InfoSmall = 21,
        InfoSmallActive = 22,
        InfoSmallHover = 23,
        InfoSmallDisabled = 24,
        Inverted = 0x100
    }
}
