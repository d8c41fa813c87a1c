using System.Collections.Generic;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// What a device reports about itself: identity, channels, input ranges, couplings,
    /// resolutions, sampling limits and signal-generator capabilities.
    /// </summary>
    public sealed class ScopeDeviceInfo
    {
        public string ModelNumber { get; set; } = "";

        public string Variant { get; set; } = "";

        public string SerialNumber { get; set; } = "";

        /// <summary>Resource id of the device picture.</summary>
        public string ImageId { get; set; } = "";

        public bool IsDemo { get; set; }

        /// <summary>Analog channel letters, e.g. A, B, C, D.</summary>
        public IReadOnlyList<string> AnalogChannels { get; set; } = new string[0];

        /// <summary>Digital port names, e.g. Port0, Port1.</summary>
        public IReadOnlyList<string> DigitalPorts { get; set; } = new string[0];

        /// <summary>Intelligent probes the device reports, by channel letter: the probe's id.</summary>
        public IReadOnlyDictionary<string, string> ConnectedProbes { get; set; } = new Dictionary<string, string>();

        /// <summary>Input ranges as full-scale volts (±), smallest first.</summary>
        public IReadOnlyList<double> InputRangesVolts { get; set; } = new double[0];

        public IReadOnlyList<string> Couplings { get; set; } = new string[0];

        /// <summary>Hardware resolutions in bits, lowest first.</summary>
        public IReadOnlyList<int> ResolutionsBits { get; set; } = new int[0];

        /// <summary>Fastest sample rate (samples per second) at each resolution, by bits.</summary>
        public IReadOnlyDictionary<int, double> MaxSampleRateByResolution { get; set; } = new Dictionary<int, double>();

        /// <summary>Capture memory in samples, shared by the enabled channels.</summary>
        public long MemorySamples { get; set; }

        public double BandwidthHz { get; set; }

        public SignalGeneratorCapabilities SignalGenerator { get; set; } = new SignalGeneratorCapabilities();

        /// <summary>Fastest sample rate at the given resolution (the 8-bit rate when unknown).</summary>
        public double MaxSampleRate(int resolutionBits)
        {
            if (MaxSampleRateByResolution.TryGetValue(resolutionBits, out var rate))
            {
                return rate;
            }

            double best = 0;
            foreach (var r in MaxSampleRateByResolution.Values)
            {
                if (r > best) best = r;
            }

            return best;
        }
    }
}
