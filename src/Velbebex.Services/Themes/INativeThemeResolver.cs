using System;

namespace Velbebex.Services.Themes
{
    /// <summary>
    /// Tells which theme the operating system asks for.
    /// </summary>
    public interface INativeThemeResolver
    {
        IObservable<ThemeSetting> ConfiguredTheme { get; }
    }
}
