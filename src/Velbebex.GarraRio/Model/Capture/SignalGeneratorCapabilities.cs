/*
 * Settable description of a device signal generator's limits and supported wave types, with no
 * checks between its values.
 */
using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>What the device's signal generator can do.</summary>
    public sealed class SignalGeneratorCapabilities
    {
        public bool Present { get; set; }

        public bool HasArbitrary { get; set; }

        public double MinFrequencyHz { get; set; }

        public double MaxFrequencyHz { get; set; }

        /// <summary>Largest peak-to-peak output in volts.</summary>
        public double MaxPeakToPeakVolts { get; set; }

        public double MaxOffsetVolts { get; set; }

        public int ArbitraryBufferSamples { get; set; }

        /// <summary>
        /// Starts as an empty array, so readers get no wave types rather than null until it is set.
        /// </summary>
        public IReadOnlyList<DemoWaveType> WaveTypes { get; set; } = new DemoWaveType[0];
    }
}
