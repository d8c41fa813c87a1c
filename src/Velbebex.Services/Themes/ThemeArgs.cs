namespace Velbebex.Services.Themes
{
    /// <summary>
    /// Theme colour names that code reads directly (see ThemeArgsExtensions.ToResourcedHTMLColour)
    /// or writes into CSS templates as {{Name}}. Each name has a value in every theme file.
    /// </summary>
    public enum ThemeArgs
    {
        None = 0,
        Border = 1,
        BorderInactive = 2,
        BorderRadius = 3,
        ViewportSplitter = 4,
        ScrollerGradientShading = 5,
        TabOutline = 6,
        TabBackgroundNormal = 7,
        TabBackgroundHover = 8,
        TabBackgroundPressed = 9,
        TabBackgroundSelected = 10,
        TabBackgroundDisabled = 11,
        MaskOk = 12,
        MaskInformation = 13,
        MaskIncompatible = 14,
        MaskAlert = 15,
        OvervoltageResetConnector = 160
    }
}
