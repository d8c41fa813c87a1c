/*
 * Converts one channel's analog samples to logic levels with a Schmitt trigger, so noise inside
 * the hysteresis band cannot toggle the level.
 */
using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.SerialDecoding
{
    /// <summary>Turns analog samples into logic levels by a threshold with hysteresis (a Schmitt trigger), inverted where set.</summary>
    public static class LogicConverter
    {
        public static bool[] ToLogic(IReadOnlyList<float> samples, double threshold, double hysteresis, bool invert)
        {
            var bits = new bool[samples?.Count ?? 0];
            if (bits.Length == 0) return bits;
            // A negative hysteresis gives the same band. Example: threshold 1.5 and hysteresis 0.4
            // give half 0.2, so a high level falls only below 1.3 and a low level rises only above
            // 1.7.
            double half = System.Math.Abs(hysteresis) / 2;
            bool state = samples[0] > threshold;
            for (int i = 0; i < bits.Length; i++)
            {
                double v = samples[i];
                if (state && v < threshold - half) state = false;
                else if (!state && v > threshold + half) state = true;
                // XOR with invert flips every output bit but leaves the tracked state unchanged.
                bits[i] = state != invert;
            }

            return bits;
        }
    }
}
