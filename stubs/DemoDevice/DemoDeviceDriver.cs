// Stand-in for the oscilloscope driver: it reports one demo device and opens it. The real
// hardware and its driver cannot be had here.
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.Stubs.DemoDevice
{
    /// <summary>The driver stand-in: one demo device, always present.</summary>
    public sealed class DemoDeviceDriver : IDeviceDriver
    {
        private readonly ScopeDeviceInfo _info = CreateInfo();
        private DemoScopeDevice _device;

        public IReadOnlyList<ScopeDeviceInfo> EnumerateDevices() => new[] { _info };

        public IScopeDevice OpenDevice(string serialNumber)
        {
            if (serialNumber != null && serialNumber != _info.SerialNumber)
            {
                return null;
            }

            _device ??= new DemoScopeDevice(_info);
            _device.Open();
            return _device;
        }

        /// <summary>The demo device's description.</summary>
        public static ScopeDeviceInfo CreateInfo()
        {
            return new ScopeDeviceInfo
            {
                ModelNumber = "4824D",
                Variant = "GarraRio 4824 Demo",
                SerialNumber = "DEMO/0001",
                ImageId = "IconsImages.Device_4000_Series_alpha_216x136",
                IsDemo = true,
                AnalogChannels = new[] { "A", "B", "C", "D" },
                DigitalPorts = new[] { "Port0", "Port1" },
                ConnectedProbes = new Dictionary<string, string> { { "D", "Demo" } },
                InputRangesVolts = new[] { 0.01, 0.02, 0.05, 0.1, 0.2, 0.5, 1, 2, 5, 10, 20 },
                Couplings = new[] { "AC", "DC", "DC50" },
                ResolutionsBits = new[] { 8, 12, 14, 15, 16 },
                MaxSampleRateByResolution = new Dictionary<int, double>
                {
                    { 8, 1e9 }, { 12, 500e6 }, { 14, 125e6 }, { 15, 125e6 }, { 16, 62.5e6 }
                },
                MemorySamples = 256L * 1000 * 1000,
                BandwidthHz = 200e6,
                SignalGenerator = new SignalGeneratorCapabilities
                {
                    Present = true,
                    HasArbitrary = true,
                    MinFrequencyHz = 0.03,
                    MaxFrequencyHz = 20e6,
                    MaxPeakToPeakVolts = 4,
                    MaxOffsetVolts = 2,
                    ArbitraryBufferSamples = 32768,
                    WaveTypes = System.Enum.GetValues(typeof(DemoWaveType)).Cast<DemoWaveType>().ToArray()
                }
            };
        }
    }
}
