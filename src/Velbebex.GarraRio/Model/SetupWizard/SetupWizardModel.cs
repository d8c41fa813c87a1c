using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.Channels;

namespace Velbebex.GarraRio.Model.SetupWizard
{
    /// <summary>
    /// Applies the setup wizard's choices to the channels and the timebase: per channel on or
    /// off and an optional preset (probe, range and coupling); the timebase of the fastest preset
    /// chosen.
    /// </summary>
    public sealed class SetupWizardModel
    {
        public SetupWizardModel(ChannelSettingsModel channels, TimebaseModel timebase)
        {
            Channels = channels;
            Timebase = timebase;
        }

        public ChannelSettingsModel Channels { get; }

        public TimebaseModel Timebase { get; }

        /// <summary>The time per division the choices give; null when no preset is chosen.</summary>
        public static double? TimePerDivisionFor(IEnumerable<(bool Enabled, SetupWizardPreset Preset)> choices)
        {
            var times = choices.Where(c => c.Enabled && c.Preset != null).Select(c => c.Preset.TimePerDivision).ToList();
            return times.Count == 0 ? (double?)null : times.Min();
        }

        /// <summary>The index of the smallest input range of the channel that holds ± <paramref name="range"/>.</summary>
        public static int RangeIndexFor(ChannelSettings channel, double range)
        {
            var ranges = channel.Ranges;
            for (int i = 0; i < ranges.Count; i++)
            {
                if (ranges[i].Max >= range * 0.999) return i;
            }

            return ranges.Count - 1;
        }

        /// <summary>Sets each channel (by index) on or off and applies its preset; then the timebase.</summary>
        public void Apply(IReadOnlyList<(bool Enabled, SetupWizardPreset Preset)> choices)
        {
            if (Channels != null)
            {
                for (int i = 0; i < choices.Count && i < Channels.Channels.Count; i++)
                {
                    var channel = Channels.Channels[i];
                    var (enabled, preset) = choices[i];
                    channel.Mode = enabled ? ChannelMode.Manual : ChannelMode.Off;
                    if (!enabled || preset == null) continue;
                    var probe = Channels.ProbeLibrary.Find(preset.ProbeId);
                    if (probe != null) channel.Probe = probe;
                    channel.RangeIndex = RangeIndexFor(channel, preset.Range);
                    channel.Coupling = preset.Coupling;
                }
            }

            var timePerDivision = TimePerDivisionFor(choices);
            if (Timebase != null && timePerDivision.HasValue) Timebase.TimePerDivision = timePerDivision.Value;
        }
    }
}
