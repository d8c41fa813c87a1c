namespace Velbebex.Services.Themes
{
    /// <summary>
    /// The themes the theme setting offers. Default follows the native theme resolver and shows
    /// the Light colours.
    /// </summary>
    public enum ThemeSetting
    {
        Default,
        Light,
        Dark
    }
}
