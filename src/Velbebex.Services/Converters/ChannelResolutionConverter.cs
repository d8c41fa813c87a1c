using System.Globalization;

namespace Velbebex.Services.Converters
{
    /// <summary>
    /// The resolution tag of a channel tile, e.g. "8 bits" or "10.5 bits" with enhancement.
    /// </summary>
    public static class ChannelResolutionConverter
    {
        /// <param name="template">Localized text with {0} for the number of bits.</param>
        public static string Convert(bool isResEnhanceEnabled, double effectiveBits, double enhancedBits, string template)
        {
            var bits = isResEnhanceEnabled ? enhancedBits : effectiveBits;
            var text = bits.ToString("0.#", CultureInfo.CurrentCulture);
            return string.IsNullOrEmpty(template) || !template.Contains("{0}") ? text + " bits" : string.Format(template, text);
        }
    }
}
