/*
 * Constant resource keys for the reference waveform captions; Scale and Offset point to the
 * vertical scale and vertical offset keys.
 */
namespace Velbebex.Interfaces.Localization.Common
{
    /// <summary>Resource keys of the reference waveform captions.</summary>
    public static class ReferenceWaveforms
    {
        public const string ReferenceWaveformName = "ReferenceWaveforms.Name";
        public const string Scale = "ReferenceWaveforms.VerticalScale";
        public const string Offset = "ReferenceWaveforms.VerticalOffset";
        public const string Delay = "ReferenceWaveforms.Delay";
    }
}
