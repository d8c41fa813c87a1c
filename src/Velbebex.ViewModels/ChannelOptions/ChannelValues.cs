using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Channels;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Conversions between the channels model's plain numbers and the engineering numbers, ranges and
    /// colours that the channel views bind to.
    /// </summary>
    public static class ChannelValues
    {
        public static EngineeringNumber Number(double value, string unit) => new EngineeringNumber(value, unit ?? string.Empty);

        public static Range<EngineeringNumber> Range(double min, double max, string unit) =>
            new Range<EngineeringNumber>(Number(min, unit), Number(max, unit));

        public static Range<EngineeringNumber> Range(ChannelInputRange range) =>
            range == null ? null : Range(range.Min, range.Max, range.Unit);

        public static Color ToColor(uint rgb) =>
            Color.FromArgb((int)((rgb >> 16) & 0xFF), (int)((rgb >> 8) & 0xFF), (int)(rgb & 0xFF));

        public static uint FromColor(Color color) => ((uint)color.R << 16) | ((uint)color.G << 8) | color.B;

        /// <summary>Output units per input volt of the channel's probe around zero (used for offsets and steps).</summary>
        public static double ProbeGain(ChannelSettings channel)
        {
            var g = channel.ScaleOutput(1) - channel.ScaleOutput(0);
            return g == 0 ? 1 : g;
        }
    }
}
