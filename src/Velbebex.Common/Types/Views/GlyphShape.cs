using System;

namespace Velbebex.Common.Types.Views
{
    /// <summary>
    /// Which docking glyphs a viewport offers: XTrue the centre (tabbed) glyph, XFalse the left and
    /// right glyphs, YFalse the top and bottom glyphs. Without XTrue the centre shows that the
    /// member cannot be tabbed there.
    /// </summary>
    [Flags]
    public enum GlyphShape
    {
        None = 0,
        XTrue = 1,
        XFalse = 2,
        YTrue = 4,
        YFalse = 8,
        All = XTrue | XFalse | YFalse
    }
}
