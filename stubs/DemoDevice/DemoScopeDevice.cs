// Stand-in for the oscilloscope hardware and its driver: the real device cannot be had here, so
// this demo device computes its samples from the demo-signal settings of each channel plus a
// little noise, and digital samples for its two ports: a binary counter on port 0 (D0 toggles at
// 1 kHz, D1 at 500 Hz, ...) and a walking one on port 1 (one pin high at a time, 1 ms each).
// Like the hardware, a 50 Ω input trips when its signal goes beyond 5 V and a bandwidth-limited
// input passes its signal through a 20 MHz low-pass filter; a test can also drop
// the device (Disconnect, as an unplugged USB cable) or set its supply state.
// Its signal generator's output is wired to channel A and its external trigger input to the
// signal of channel B. With the generator's trigger on, the output waits at its offset for a
// trigger (the scope's, the external input crossing the threshold, or Trigger now) and then
// plays the set number of cycles (a gate plays while the input is above or below the threshold);
// the output filter is a low-pass a decade above the generator's frequency.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.Interfaces.DalDefinitions.Probes;

namespace Velbebex.Stubs.DemoDevice
{
    /// <summary>The demo oscilloscope: four analog channels A..D, two digital ports.</summary>
    public sealed class DemoScopeDevice : IScopeDevice, IDeviceConditions, ISignalGeneratorOutput
    {
        /// <summary>The most a 50 Ω input takes before it trips, volts.</summary>
        public const double FiftyOhmLimitVolts = 5;

        /// <summary>The cutoff of a bandwidth-limited input, Hz.</summary>
        public const double BandwidthLimitHz = 20e6;

        private readonly DemoSignalSettings[] _signals;
        private readonly Func<double, double>[] _routes;
        private readonly Random _random = new Random(1234);
        private readonly Stopwatch _clock = new Stopwatch();
        private readonly object _lock = new object();
        private readonly bool[] _fiftyOhm;
        private readonly bool[] _tripped;
        private readonly bool[] _bandwidthLimit;

        // The signal generator: its wave from the start of a burst, its trigger and filter settings.
        private Func<double, double> _generator;
        private bool _generatorTriggered;
        private TriggerSource _generatorSource;
        private ExtTriggerType _extType;
        private double _extThreshold;
        private double _burstSeconds;
        private double _idleVolts;
        private double _filterSeconds;
        private bool _triggerNow;
        private double _burstStart = double.NaN;
        private double _lastExt = double.NaN;
        private double _filtered = double.NaN;

        public DemoScopeDevice(ScopeDeviceInfo info)
        {
            Info = info;
            _signals = info.AnalogChannels.Select((c, i) => CreateDefaultSignal(i)).ToArray();
            _routes = new Func<double, double>[_signals.Length];
            _fiftyOhm = new bool[_signals.Length];
            _tripped = new bool[_signals.Length];
            _bandwidthLimit = new bool[_signals.Length];
        }

        public ScopeDeviceInfo Info { get; }

        public bool IsOpen { get; private set; }

        public IReadOnlyList<DemoSignalSettings> DemoSignals => _signals;

        /// <summary>The supply state the device reports; set it to raise a power warning.</summary>
        public ProbePowerState PowerState { get; set; }

        public bool IsTripped(int channel) => channel >= 0 && channel < _tripped.Length && _tripped[channel];

        public void SetFiftyOhm(int channel, bool fiftyOhm)
        {
            if (channel < 0 || channel >= _fiftyOhm.Length) return;
            _fiftyOhm[channel] = fiftyOhm;
            if (!fiftyOhm) _tripped[channel] = false;
        }

        public void SetBandwidthLimit(int channel, bool limited)
        {
            if (channel >= 0 && channel < _bandwidthLimit.Length) _bandwidthLimit[channel] = limited;
        }

        public void ResetTrips() => Array.Clear(_tripped, 0, _tripped.Length);

        /// <summary>Drops the device as an unplugged cable does: the next block fails; opening it again recovers it.</summary>
        public void Disconnect() => IsOpen = false;

        public void Open()
        {
            IsOpen = true;
            _clock.Start();
        }

        public void Close()
        {
            IsOpen = false;
            _clock.Stop();
        }

        public void RouteSignal(int channel, Func<double, double> signal)
        {
            if (channel < 0 || channel >= _routes.Length) return;
            lock (_lock)
            {
                _routes[channel] = signal;
            }
        }

        public void Apply(SignalGeneratorSettings settings)
        {
            lock (_lock)
            {
                _generator = settings.Enabled ? RoutedSignalGeneratorOutput.CreateWave(settings) : null;
                _generatorTriggered = settings.TriggerEnabled;
                _generatorSource = settings.TriggerSource;
                _extType = settings.ExtTriggerType;
                _extThreshold = settings.ExtTriggerThreshold;
                _burstSeconds = settings.CyclesPerTrigger / settings.Frequency;
                _idleVolts = settings.Offset;
                _filterSeconds = settings.FilterEnabled ? 1 / (2 * Math.PI * 10 * settings.Frequency) : 0;
                _burstStart = double.NaN;
            }
        }

        public void TriggerNow()
        {
            lock (_lock)
            {
                _triggerNow = _generatorTriggered;
            }
        }

        /// <summary>The scope triggered at this sample: a generator waiting for the scope's trigger plays its cycles from there.</summary>
        public void ScopeTriggered(CaptureBlock block, int triggerIndex)
        {
            lock (_lock)
            {
                if (_generator == null || !_generatorTriggered || _generatorSource != TriggerSource.ScopeTrigger || triggerIndex < 0) return;
                // The output waited at its offset, so the burst (filtered) adds on to what was measured.
                var data = block.Samples[0];
                double burst = 0;
                for (int i = triggerIndex; i < data.Length; i++)
                {
                    double t = (i - triggerIndex) * block.SampleInterval;
                    burst = Filter(burst, t < _burstSeconds ? _generator(t) - _idleVolts : 0, block.SampleInterval);
                    data[i] += (float)burst;
                }
            }
        }

        /// <summary>The generator's output at device time t (called for each sample in turn).</summary>
        private double GeneratorAt(double t, double dt)
        {
            double v;
            if (!_generatorTriggered)
            {
                v = _generator(t);
            }
            else
            {
                // A new block may start before the end of the last (blocks overlap in device time): the burst and edge found later are not yet.
                if (t < _burstStart) _burstStart = _lastExt = double.NaN;
                double ext = _signals[1].ValueAt(t);
                bool gate = _extType == ExtTriggerType.GateHigh ? ext > _extThreshold : ext < _extThreshold;
                bool wasGate = _extType == ExtTriggerType.GateHigh ? _lastExt > _extThreshold : _lastExt < _extThreshold;
                bool edge = _extType == ExtTriggerType.Rising ? _lastExt < _extThreshold && ext >= _extThreshold : _lastExt > _extThreshold && ext <= _extThreshold;
                bool playing = t - _burstStart < _burstSeconds;
                bool isGate = _extType == ExtTriggerType.GateHigh || _extType == ExtTriggerType.GateLow;
                _lastExt = ext;
                if (_triggerNow && !playing)
                {
                    _triggerNow = false;
                    _burstStart = t;
                }
                else if (_generatorSource == TriggerSource.External && (isGate ? gate && !wasGate : edge && !playing))
                {
                    _burstStart = t;
                }

                bool on = _generatorSource == TriggerSource.External && isGate ? gate && !double.IsNaN(_burstStart) : t - _burstStart < _burstSeconds;
                v = on ? _generator(t - _burstStart) : _idleVolts;
            }

            _filtered = Filter(double.IsNaN(_filtered) ? v : _filtered, v, dt);
            return _filtered;
        }

        /// <summary>One step of the output filter (none when it is off).</summary>
        private double Filter(double last, double v, double dt) => _filterSeconds > 0 ? last + (v - last) * (1 - Math.Exp(-dt / _filterSeconds)) : v;

        public CaptureBlock GetBlock(int sampleCount, double sampleIntervalSeconds, int resolutionBits)
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("The demo device is not open.");
            }

            sampleCount = Math.Max(0, sampleCount);
            double start = _clock.Elapsed.TotalSeconds;
            var samples = new float[_signals.Length][];
            var digital = new ushort[sampleCount];
            for (int i = 0; i < sampleCount; i++)
            {
                long count = (long)Math.Floor((start + i * sampleIntervalSeconds) * 2000);
                digital[i] = (ushort)((count & 0xFF) | (1 << (8 + (int)(count / 2 % 8))));
            }

            // One code step of the chosen resolution across the signal's swing, as quantisation noise.
            double codes = Math.Pow(2, Math.Max(8, resolutionBits));
            lock (_lock)
            {
                for (int ch = 0; ch < _signals.Length; ch++)
                {
                    var signal = _signals[ch];
                    var route = _routes[ch];
                    var data = new float[sampleCount];
                    double noise = Math.Abs(signal.Amplitude) * (0.005 + 2 / codes) + 0.0005;
                    // A single-pole low-pass at the bandwidth limit, over the signal and its noise.
                    double alpha = _bandwidthLimit[ch] ? 1 / (1 + 1 / (2 * Math.PI * BandwidthLimitHz * sampleIntervalSeconds)) : 1, y = 0;
                    for (int i = 0; i < sampleCount; i++)
                    {
                        double t = start + i * sampleIntervalSeconds;
                        double v = ch == 0 && _generator != null
                            ? GeneratorAt(t, sampleIntervalSeconds)
                            : route != null
                            ? route(t)
                            : signal.WaveType == DemoWaveType.WhiteNoise
                                ? signal.Offset + signal.Amplitude * (2 * _random.NextDouble() - 1)
                                : signal.ValueAt(t);
                        if (_fiftyOhm[ch] && Math.Abs(v) > FiftyOhmLimitVolts) _tripped[ch] = true;
                        if (_tripped[ch]) v = 0;
                        v += noise * (_random.NextDouble() + _random.NextDouble() - 1);
                        y = i == 0 ? v : y + alpha * (v - y);
                        data[i] = (float)y;
                    }

                    samples[ch] = data;
                }
            }

            return new CaptureBlock(samples, sampleIntervalSeconds, start, DateTime.Now) { Digital = digital };
        }

        private static DemoSignalSettings CreateDefaultSignal(int channel)
        {
            // A: 1 kHz sine 1 V; B: 500 Hz square 2 V; C: 2 kHz triangle 0.5 V; D: 100 Hz ramp 1 V.
            switch (channel)
            {
                case 0: return new DemoSignalSettings { WaveType = DemoWaveType.Sine, Frequency = 1000, Amplitude = 1 };
                case 1: return new DemoSignalSettings { WaveType = DemoWaveType.Square, Frequency = 500, Amplitude = 2 };
                case 2: return new DemoSignalSettings { WaveType = DemoWaveType.Triangle, Frequency = 2000, Amplitude = 0.5 };
                default: return new DemoSignalSettings { WaveType = DemoWaveType.RampUp, Frequency = 100, Amplitude = 1 };
            }
        }
    }
}
