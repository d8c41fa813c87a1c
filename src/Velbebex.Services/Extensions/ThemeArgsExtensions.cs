using Velbebex.Services.Themes;
using Color = Velbebex.Common.Types.Drawing.Color;

namespace Velbebex.Services.Extensions
{
    /// <summary>
    /// Reads a <see cref="ThemeArgs"/> colour from the current theme.
    /// </summary>
    public static class ThemeArgsExtensions
    {
        /// <summary>
        /// The colour the current theme gives <paramref name="themeArgs"/>; transparent when the
        /// theme has no value for it.
        /// </summary>
        public static Color ToResourcedHTMLColour(this ThemeArgs themeArgs)
        {
            var text = ThemeHelpers.ResolveResource(Theme.Instance.GetFullResourcePath(themeArgs.ToString())) as string;
            return Color.TryFromCss(text, out var color) ? color : Color.Transparent;
        }
    }
}
