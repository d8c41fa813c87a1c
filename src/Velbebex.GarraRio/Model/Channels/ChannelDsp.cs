using System;

namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// The per-channel processing of captured samples: deskew (a time shift), the low-pass filter,
    /// resolution enhancement (a moving average over 4^bits samples) and frequency counting.
    /// </summary>
    public static class ChannelDsp
    {
        /// <summary>Whether <see cref="Process"/> would change the samples of the channel.</summary>
        public static bool IsActive(ChannelSettings channel) =>
            channel.LowPassEnabled || channel.ResolutionEnhancementBits > 0 || (channel.IsDeskewEnabled && channel.DeskewSeconds != 0) || channel.FrequencyCounting;

        /// <summary>Processes the samples in place.</summary>
        public static void Process(ChannelSettings channel, float[] samples, double sampleIntervalSeconds)
        {
            if (samples == null || samples.Length == 0 || sampleIntervalSeconds <= 0) return;
            if (channel.IsDeskewEnabled && channel.DeskewSeconds != 0)
                Shift(samples, (int)Math.Round(channel.DeskewSeconds / sampleIntervalSeconds));
            if (channel.LowPassEnabled) LowPass(samples, channel.LowPassCutoffHz, sampleIntervalSeconds);
            if (channel.ResolutionEnhancementBits > 0)
                MovingAverage(samples, (int)Math.Round(Math.Pow(4, channel.ResolutionEnhancementBits)));
            if (channel.FrequencyCounting)
                CountFrequency(samples, channel.FrequencyLowerThreshold, channel.FrequencyUpperThreshold, sampleIntervalSeconds);
        }

        /// <summary>
        /// Replaces the samples by the signal's frequency in Hz: at each sample, one over the time
        /// between the last two rising crossings (below the lower threshold, then above the upper);
        /// 0 before the second crossing.
        /// </summary>
        public static void CountFrequency(float[] samples, double lower, double upper, double sampleIntervalSeconds)
        {
            int last = -1;
            double frequency = 0;
            var low = false;
            for (var i = 0; i < samples.Length; i++)
            {
                if (samples[i] < lower) low = true;
                else if (low && samples[i] > upper)
                {
                    low = false;
                    if (last >= 0) frequency = 1 / ((i - last) * sampleIntervalSeconds);
                    last = i;
                }

                samples[i] = (float)frequency;
            }
        }

        /// <summary>Delays the samples by <paramref name="count"/> (negative advances them); the edge value fills the gap.</summary>
        public static void Shift(float[] samples, int count)
        {
            if (count == 0 || samples.Length == 0) return;
            var copy = (float[])samples.Clone();
            for (var i = 0; i < samples.Length; i++)
            {
                var j = Math.Max(0, Math.Min(samples.Length - 1, i - count));
                samples[i] = copy[j];
            }
        }

        /// <summary>A single-pole low-pass filter with the given cutoff.</summary>
        public static void LowPass(float[] samples, double cutoffHz, double sampleIntervalSeconds)
        {
            if (cutoffHz <= 0) return;
            var rc = 1.0 / (2 * Math.PI * cutoffHz);
            var alpha = sampleIntervalSeconds / (rc + sampleIntervalSeconds);
            double y = samples[0];
            for (var i = 0; i < samples.Length; i++)
            {
                y += alpha * (samples[i] - y);
                samples[i] = (float)y;
            }
        }

        /// <summary>A centred moving average over <paramref name="window"/> samples.</summary>
        public static void MovingAverage(float[] samples, int window)
        {
            if (window <= 1 || samples.Length == 0) return;
            var copy = (float[])samples.Clone();
            var prefix = new double[copy.Length + 1];
            for (var i = 0; i < copy.Length; i++) prefix[i + 1] = prefix[i] + copy[i];
            var half = window / 2;
            for (var i = 0; i < copy.Length; i++)
            {
                var from = Math.Max(0, i - half);
                var to = Math.Min(copy.Length, from + window);
                from = Math.Max(0, to - window);
                samples[i] = (float)((prefix[to] - prefix[from]) / (to - from));
            }
        }
    }
}
