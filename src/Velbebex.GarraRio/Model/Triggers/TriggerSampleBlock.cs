using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.Triggers
{
    /// <summary>
    /// A block of captured samples that the trigger finder searches: analog samples per channel
    /// name (in the channel's unit) and, optionally, one digital word per sample (bit n = pin Dn).
    /// </summary>
    public sealed class TriggerSampleBlock
    {
        private readonly IReadOnlyDictionary<string, double[]> _analog;

        public TriggerSampleBlock(double sampleInterval, IReadOnlyDictionary<string, double[]> analog, int[] digital = null)
        {
            if (sampleInterval <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(sampleInterval));
            }
            SampleInterval = sampleInterval;
            _analog = analog ?? new Dictionary<string, double[]>();
            Digital = digital;
            int length = digital?.Length ?? 0;
            foreach (double[] samples in _analog.Values)
            {
                length = Math.Max(length, samples?.Length ?? 0);
            }
            Length = length;
        }

        /// <summary>Seconds between samples.</summary>
        public double SampleInterval { get; }

        public int Length { get; }

        /// <summary>Digital words, or null when the block has no digital samples.</summary>
        public int[] Digital { get; }

        /// <summary>The samples of a channel, or null when the block does not hold it.</summary>
        public double[] GetAnalog(string channel)
        {
            return channel != null && _analog.TryGetValue(channel, out double[] samples) ? samples : null;
        }

        /// <summary>Number of samples that a time covers (rounded, at least 0).</summary>
        public int ToSamples(double seconds)
        {
            return seconds <= 0 ? 0 : (int)Math.Round(seconds / SampleInterval);
        }
    }
}
