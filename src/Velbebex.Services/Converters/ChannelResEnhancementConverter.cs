using System.Globalization;

namespace Velbebex.Services.Converters
{
    /// <summary>
    /// The value shown by the resolution-enhancement option: "Off" or "+1.5 bits (9.5 bits)".
    /// </summary>
    public static class ChannelResEnhancementConverter
    {
        public static string Convert(double effectiveBits, double enhancedBits)
        {
            var extra = enhancedBits - effectiveBits;
            if (extra <= 0) return "Off";
            return "+" + extra.ToString("0.#", CultureInfo.CurrentCulture) + " bits ("
                   + enhancedBits.ToString("0.#", CultureInfo.CurrentCulture) + " bits)";
        }
    }
}
