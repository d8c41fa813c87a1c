using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// Channel settings used when no channels model is registered: A and B on, ±5 V, DC, x1,
    /// in the usual channel colours.
    /// </summary>
    public sealed class DefaultChannelSettingsSource : IChannelSettingsSource
    {
        private static readonly uint[] Colours = { 0x1E64FF, 0xE02020, 0x20A020, 0xD0A000, 0x9040C0, 0x808080, 0x00A0A0, 0xE060A0 };
        private readonly Dictionary<int, ChannelCaptureSettings> _settings = new Dictionary<int, ChannelCaptureSettings>();

        public ChannelCaptureSettings GetChannelSettings(int index)
        {
            if (!_settings.TryGetValue(index, out var s))
            {
                s = new ChannelCaptureSettings
                {
                    Enabled = index < 2,
                    RangeVolts = 5,
                    Colour = Colours[index % Colours.Length]
                };
                _settings[index] = s;
            }

            return s;
        }
    }
}
