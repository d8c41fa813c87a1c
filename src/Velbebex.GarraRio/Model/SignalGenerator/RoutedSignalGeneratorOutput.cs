using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.SignalGenerator
{
    /// <summary>
    /// Hands the generator's output to a device that has no generator driver of its own: each
    /// change routes the wave (standard, swept or arbitrary) into one analog channel of the device
    /// through <see cref="IScopeDevice.RouteSignal"/>, as if the generator's output were wired to
    /// that channel; switching the generator off removes the route. A routed wave runs free: the
    /// trigger and filter settings are played by a device that takes the settings itself.
    /// </summary>
    public sealed class RoutedSignalGeneratorOutput : ISignalGeneratorOutput
    {
        private readonly Func<IScopeDevice> _device;
        private IScopeDevice _routedDevice;

        public RoutedSignalGeneratorOutput(Func<IScopeDevice> device, int channel = 0)
        {
            _device = device;
            Channel = channel;
        }

        /// <summary>The analog channel (0 is A) the generator's output is wired to.</summary>
        public int Channel { get; }

        public void Apply(SignalGeneratorSettings settings)
        {
            var device = _device?.Invoke();
            if (_routedDevice != null && !ReferenceEquals(_routedDevice, device))
            {
                _routedDevice.RouteSignal(Channel, null);
                _routedDevice = null;
            }

            if (device == null) return;
            device.RouteSignal(Channel, settings != null && settings.Enabled ? CreateWave(settings) : null);
            _routedDevice = device;
        }

        public void TriggerNow()
        {
        }

        public void ScopeTriggered(CaptureBlock block, int triggerIndex)
        {
        }

        /// <summary>
        /// The output voltage as a function of time, from a copy of the settings (so the capture
        /// thread reads no state the user is changing, and the sweep list is made once). The
        /// amplitude is the arbitrary waveform's peak-to-peak, about its middle.
        /// </summary>
        public static Func<double, double> CreateWave(SignalGeneratorSettings settings)
        {
            double frequency = settings.Frequency;
            double half = settings.Amplitude / 2;
            double offset = settings.Offset;
            double[] sweep = settings.SweepEnabled ? settings.SweepFrequencies().ToArray() : null;
            double interval = settings.SweepInterval;
            double[] arbitrary = settings.IsArbitrary ? settings.ArbitraryWaveform.ToArray() : null;
            double max = arbitrary?.Length > 0 ? arbitrary.Max() : 0, min = arbitrary?.Length > 0 ? arbitrary.Min() : 0;
            double middle = (max + min) / 2, scale = max > min ? settings.Amplitude / (max - min) : 1;
            // Read only by the capture thread, which calls the route one block at a time.
            var wave = new DemoSignalSettings { WaveType = settings.WaveType, Amplitude = half, Offset = offset, Frequency = frequency };

            return t =>
            {
                double f = frequency;
                if (sweep != null && sweep.Length > 0)
                {
                    long step = (long)Math.Floor(Math.Max(0, t) / interval);
                    f = sweep[(int)(step % sweep.Length)];
                }

                if (arbitrary != null && arbitrary.Length > 0)
                {
                    double phase = f * t - Math.Floor(f * t);
                    return middle + (arbitrary[Math.Min(arbitrary.Length - 1, (int)(phase * arbitrary.Length))] - middle) * scale + offset;
                }

                wave.Frequency = f;
                return wave.ValueAt(t);
            };
        }
    }
}
