using System;
using System.Reactive.Subjects;

namespace Velbebex.Services.Themes
{
    /// <summary>
    /// The program's current theme. Setting <see cref="CurrentTheme"/> publishes the new value on
    /// <see cref="ThemeChanged"/>; theme colours are looked up under "Theme/Name" paths.
    /// </summary>
    public sealed class Theme : IDisposable
    {
        private static readonly Lazy<Theme> instance = new Lazy<Theme>(() => new Theme());
        private readonly Subject<ThemeSetting> themeChanged = new Subject<ThemeSetting>();
        private ThemeSetting currentTheme = ThemeSetting.Default;

        public static Theme Instance => instance.Value;

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Raised with the new setting after each change; it does not replay the current value.
        /// </summary>
        public IObservable<ThemeSetting> ThemeChanged => themeChanged;

        public ThemeSetting CurrentTheme
        {
            get => currentTheme;
            set
            {
                if (currentTheme == value)
                {
                    return;
                }

                currentTheme = value;
                if (!IsDisposed)
                {
                    themeChanged.OnNext(value);
                }
            }
        }

        /// <summary>
        /// The theme whose colours are shown: Default shows Light.
        /// </summary>
        public ThemeSetting EffectiveTheme => currentTheme == ThemeSetting.Default ? ThemeSetting.Light : currentTheme;

        /// <summary>
        /// "ButtonNormalBackgroundColor" gives "Dark/ButtonNormalBackgroundColor" under the Dark theme.
        /// </summary>
        public string GetFullResourcePath(string resourceName)
        {
            return EffectiveTheme + "/" + resourceName;
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            themeChanged.OnCompleted();
            themeChanged.Dispose();
        }
    }
}
