using System;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// A side, corner or centre of a popup or of its parent. Corners are the union of two sides;
    /// Center marks the middle of a side.
    /// </summary>
    [Flags]
    public enum PopupRelation
    {
        Undefined = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
        Center = 16,
        TopLeft = Top | Left,
        TopRight = Top | Right,
        BottomLeft = Bottom | Left,
        BottomRight = Bottom | Right,
        TopCenter = Top | Center,
        BottomCenter = Bottom | Center,
        LeftCenter = Left | Center,
        RightCenter = Right | Center,
        Direct = 32,
        Dockable = 64,
        AlignAllSides = 128
    }
}
