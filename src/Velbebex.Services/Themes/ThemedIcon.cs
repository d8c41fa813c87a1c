using System;
using System.Collections.Generic;
using System.Globalization;
using Velbebex.Common.Types.Drawing.Interfaces;
using Color = Velbebex.Common.Types.Drawing.Color;

namespace Velbebex.Services.Themes
{
    /// <summary>
    /// One icon of the icon set, drawn for a state: its mask image (see <see cref="IconsImages"/>) is
    /// recoloured with the state's theme colour, or with a predetermined colour, and converted by
    /// the subclass into the toolkit's image type.
    /// </summary>
    public abstract class ThemedIcon<T> where T : class
    {
        private readonly Dictionary<string, IconImage> tinted = new Dictionary<string, IconImage>(StringComparer.Ordinal);

        protected ThemedIcon(string name)
        {
            Name = name ?? string.Empty;
        }

        /// <summary>
        /// The resource id, e.g. "IconsImages.Awg_Undo_104x64".
        /// </summary>
        public string Name { get; }

        protected abstract T ConvertImage(IImage image);

        /// <summary>
        /// The icon drawn for <paramref name="state"/>, recoloured with <paramref name="predeterminedColor"/> when given.
        /// </summary>
        public T GetImage(ThemedIconState state, Color? predeterminedColor = null)
        {
            return ConvertImage(GetTintedImage(state, predeterminedColor));
        }

        /// <summary>
        /// Forgets the recoloured images, e.g. after a theme change.
        /// </summary>
        public void ClearCache()
        {
            lock (tinted)
            {
                tinted.Clear();
            }
        }

        /// <summary>
        /// The theme colour name used for a state; subclasses may choose other names.
        /// </summary>
        protected virtual string GetColorName(ThemedIconState state)
        {
            bool inverted = (state & ThemedIconState.Inverted) != 0;
            switch (state & ~ThemedIconState.Inverted)
            {
                case ThemedIconState.Disabled:
                case ThemedIconState.Insensitive:
                case ThemedIconState.Unavailable:
                case ThemedIconState.InfoSmallDisabled:
                    return "TextDisabledForegroundColor";
                case ThemedIconState.Active:
                case ThemedIconState.Pressed:
                case ThemedIconState.Selected:
                case ThemedIconState.NormalActive:
                case ThemedIconState.DarkenedActive:
                case ThemedIconState.HighlightedPressed:
                case ThemedIconState.PressedHighlight:
                case ThemedIconState.InfoSmallActive:
                    return "ButtonSelectedForegroundColor";
                case ThemedIconState.Hover:
                case ThemedIconState.MouseOver:
                case ThemedIconState.Prelight:
                case ThemedIconState.PreLight:
                case ThemedIconState.PrelightDefault:
                case ThemedIconState.HighlightedHover:
                case ThemedIconState.InfoSmallHover:
                    return "ButtonHoverForegroundColor";
                default:
                    // Inverted icons sit on dark glyphs and on light delete buttons alike, so they
                    // take the border grey, which shows on both.
                    return inverted ? "MainWindowBorderColor" : "MainWindowForegroundColor";
            }
        }

        private IconImage GetTintedImage(ThemedIconState state, Color? predeterminedColor)
        {
            byte r, g, b;
            if (predeterminedColor.HasValue)
            {
                r = (byte)predeterminedColor.Value.R;
                g = (byte)predeterminedColor.Value.G;
                b = (byte)predeterminedColor.Value.B;
            }
            else if (!TryParseColor(ThemeHelpers.ResolveResource(Theme.Instance.GetFullResourcePath(GetColorName(state))) as string, out r, out g, out b))
            {
                return IconsImages.Load(Name);
            }

            string key = ((int)state).ToString(CultureInfo.InvariantCulture) + ":" + r + "," + g + "," + b;
            lock (tinted)
            {
                if (!tinted.TryGetValue(key, out var image))
                {
                    image = IconsImages.Load(Name).Tinted(r, g, b);
                    tinted[key] = image;
                }

                return image;
            }
        }

        /// <summary>
        /// Reads "#rrggbb", "#rgb" or "rgb(r,g,b)"/"rgba(r,g,b,a)".
        /// </summary>
        public static bool TryParseColor(string text, out byte red, out byte green, out byte blue)
        {
            red = green = blue = 0;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            text = text.Trim();
            if (text.StartsWith("#", StringComparison.Ordinal))
            {
                string hex = text.Substring(1);
                if (hex.Length == 3)
                {
                    hex = new string(new[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
                }

                if (hex.Length < 6 || !int.TryParse(hex.Substring(0, 6), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int rgb))
                {
                    return false;
                }

                red = (byte)(rgb >> 16);
                green = (byte)(rgb >> 8);
                blue = (byte)rgb;
                return true;
            }

            int open = text.IndexOf('(');
            int close = text.LastIndexOf(')');
            if (open < 0 || close <= open)
            {
                return false;
            }

            string[] parts = text.Substring(open + 1, close - open - 1).Split(',');
            if (parts.Length < 3
                || !byte.TryParse(parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out red)
                || !byte.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out green)
                || !byte.TryParse(parts[2].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out blue))
            {
                return false;
            }

            return true;
        }
    }
}
