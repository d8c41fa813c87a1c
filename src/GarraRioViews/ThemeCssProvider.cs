/*
 * Wraps a caller-supplied CSS string in a theme-aware provider. On each load the text goes through
 * ApplyTheme before LoadFromData. The last string passed to LoadCss is kept and reloaded on theme
 * changes. Theme-change tracking is only initialised when the text contains "{{".
 */
namespace GarraRioViews
{
    using System.Collections.Generic;
    using Gdk;
    using Gtk;
    using GarraRio.GTK.Helpers.Theme;
    using Velbebex.Services.Themes;
    /// <summary>
    /// This class manages CssProvider for a set of widgets that synchronise with system theme
    /// </summary>
    internal sealed class ThemeCssProvider : ThemedCssProviderBase
    {
        private string Theme;

        /// <summary>
        /// ctor WILL call LoadFromData
        /// </summary>
        public ThemeCssProvider(string theme, VariableSubstitutionEngine engine = null)
        {
            this.Theme = theme;
            if (this.Theme.Contains("{{"))
            {
                InitialiseThemeSensitiveCssProvider();
            }

            if (engine != null)
            {
                // Extra engine definitions are only appended when Macros exists.
                Macros?.AppendDefinitions(engine);
            }

            this.LoadCss(this.Theme);
        }

        protected override void ThemeChangedCallback(ThemeSetting setting)
        {
            this.LoadCss(this.Theme);
        }

        public bool LoadCss(string theme)
        {
            this.Theme = theme;
            return LoadFromData(ApplyTheme(theme));
        }

        [System.Obsolete("ThemeWidgetTree is deprecated, please use ThemeWidget instead.")]
        public void ApplyThemeToWidgetTree(Gtk.Widget w, IEnumerable<string> scrollbarStyleIds)
        {
            // ComboBox and Scale widgets and their descendants are skipped; every other widget
            // gets the scrollbar style ids, with false as the third argument.
            if (w is Gtk.ComboBox || w is Gtk.Scale)
                return;

            ThemeWidget(w, scrollbarStyleIds, false);

            if (w is Gtk.Container container)
            {
                foreach (Gtk.Widget child in container.AllChildren)
                    this.ApplyThemeToWidgetTree(child, scrollbarStyleIds);
            }
        }
    }
}
