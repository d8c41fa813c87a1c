/*
 * Holds the user's signal generator settings and turns them into an output frequency and voltage
 * over time. Numeric setters clamp to the current capabilities, and each write goes through Set,
 * which calls Raise only on a real change. Raise tells Changed listeners first and then hands the
 * whole object to Output. Replacing Capabilities clamps frequency, amplitude and offset again and
 * raises once. SweepFrequencies, FrequencyAt and ValueAt read the live fields, so each change
 * shows up on the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;

namespace Velbebex.GarraRio.Model.SignalGenerator
{
    /// <summary>
    /// What the user sets on the signal generator: output on/off, wave, frequency, amplitude,
    /// offset, filter, sweep, trigger and the arbitrary waveform. Limits come from the device's
    /// <see cref="SignalGeneratorCapabilities"/>; setters clamp to them. Each change raises
    /// <see cref="Changed"/> and is handed to the <see cref="Output"/>.
    /// </summary>
    public sealed class SignalGeneratorSettings
    {
        private SignalGeneratorCapabilities _caps;
        private bool _enabled;
        private DemoWaveType _waveType = DemoWaveType.Sine;
        private bool _arbitrary;
        private double _frequency = 1000;
        private double _amplitude = 2;
        private double _offset;
        private bool _filterEnabled;
        private bool _sweepEnabled;
        private SweepType _sweepType = SweepType.Up;
        private double _sweepStart = 1000;
        private double _sweepStop = 10000;
        private double _sweepIncrement = 100;
        private double _sweepInterval = 0.01;
        private bool _triggerEnabled;
        private TriggerSource _triggerSource = TriggerSource.ScopeTrigger;
        private ExtTriggerType _extTriggerType = ExtTriggerType.Rising;
        private int _cyclesPerTrigger = 1;
        private double _extThreshold;
        private double[] _arbitraryWaveform = new double[0];
        private int _manualTriggers;

        public SignalGeneratorSettings(SignalGeneratorCapabilities capabilities = null)
        {
            // With no capabilities given, the defaults allow 0.03 Hz to 20 MHz, 4 V peak-to-peak
            // and ±2 V offset, with arbitrary waveforms enabled.
            _caps = capabilities ?? DefaultCapabilities();
        }

        public event EventHandler Changed;

        /// <summary>Where the settings go; null for none.</summary>
        public ISignalGeneratorOutput Output { get; set; }

        public SignalGeneratorCapabilities Capabilities
        {
            get => _caps;
            set
            {
                // The fields are written directly, not through Set, so the three clamps raise one
                // notification together. Raise runs even when no value moved.
                _caps = value ?? DefaultCapabilities();
                _frequency = Clamp(_frequency, _caps.MinFrequencyHz, _caps.MaxFrequencyHz);
                _amplitude = Clamp(_amplitude, 0, _caps.MaxPeakToPeakVolts);
                _offset = Clamp(_offset, -_caps.MaxOffsetVolts, _caps.MaxOffsetVolts);
                Raise();
            }
        }

        public bool Present => _caps.Present;

        /// <summary>Whether the device is a demo device, whose generator output is simulated.</summary>
        public bool IsDemo { get; set; }

        public bool Enabled { get => _enabled; set => Set(ref _enabled, value); }

        /// <summary>
        /// Choosing a standard wave turns arbitrary output off before the wave type is stored.
        /// </summary>
        public DemoWaveType WaveType { get => _waveType; set { _arbitrary = false; Set(ref _waveType, value); } }

        /// <summary>True when the output plays <see cref="ArbitraryWaveform"/> instead of a standard wave.</summary>
        public bool IsArbitrary { get => _arbitrary; set => Set(ref _arbitrary, value && _caps.HasArbitrary); }

        /// <summary>Frequency in hertz; values outside the device's range are refused (clamped).</summary>
        public double Frequency { get => _frequency; set => Set(ref _frequency, Clamp(value, _caps.MinFrequencyHz, _caps.MaxFrequencyHz)); }

        /// <summary>Peak-to-peak amplitude in volts.</summary>
        public double Amplitude { get => _amplitude; set => Set(ref _amplitude, Clamp(value, 0, _caps.MaxPeakToPeakVolts)); }

        public double Offset { get => _offset; set => Set(ref _offset, Clamp(value, -_caps.MaxOffsetVolts, _caps.MaxOffsetVolts)); }

        public bool FilterEnabled { get => _filterEnabled; set => Set(ref _filterEnabled, value); }

        public bool SweepEnabled { get => _sweepEnabled; set => Set(ref _sweepEnabled, value); }

        public SweepType SweepType { get => _sweepType; set => Set(ref _sweepType, value); }

        public double SweepStartFrequency { get => _sweepStart; set => Set(ref _sweepStart, Clamp(value, _caps.MinFrequencyHz, _caps.MaxFrequencyHz)); }

        public double SweepStopFrequency { get => _sweepStop; set => Set(ref _sweepStop, Clamp(value, _caps.MinFrequencyHz, _caps.MaxFrequencyHz)); }

        /// <summary>
        /// The increment is clamped to the frequency limits, so with the defaults it can never be
        /// below 0.03 Hz.
        /// </summary>
        public double SweepIncrement { get => _sweepIncrement; set => Set(ref _sweepIncrement, Clamp(value, _caps.MinFrequencyHz, _caps.MaxFrequencyHz)); }

        /// <summary>Seconds between sweep steps.</summary>
        public double SweepInterval { get => _sweepInterval; set => Set(ref _sweepInterval, Clamp(value, 1e-6, 1000)); }

        public bool TriggerEnabled { get => _triggerEnabled; set => Set(ref _triggerEnabled, value); }

        public TriggerSource TriggerSource { get => _triggerSource; set => Set(ref _triggerSource, value); }

        public ExtTriggerType ExtTriggerType { get => _extTriggerType; set => Set(ref _extTriggerType, value); }

        public int CyclesPerTrigger { get => _cyclesPerTrigger; set => Set(ref _cyclesPerTrigger, (int)Clamp(value, 1, 1000000)); }

        /// <summary>External trigger threshold in volts (±5 V).</summary>
        public double ExtTriggerThreshold { get => _extThreshold; set => Set(ref _extThreshold, Clamp(value, -5, 5)); }

        /// <summary>How many software triggers were sent.</summary>
        public int ManualTriggerCount => _manualTriggers;

        /// <summary>The arbitrary waveform, samples in volts.</summary>
        public IReadOnlyList<double> ArbitraryWaveform => _arbitraryWaveform;

        /// <summary>Loads an arbitrary waveform and switches the output to it, at its own peak-to-peak amplitude.</summary>
        public void ApplyArbitrary(IReadOnlyList<double> samples)
        {
            // The samples are copied, so later changes to the caller's list have no effect. A null
            // list gives an empty waveform.
            var copy = new double[samples?.Count ?? 0];
            for (int i = 0; i < copy.Length; i++) copy[i] = samples[i];
            _arbitraryWaveform = copy;
            // The amplitude becomes the samples' span, so samples from -1 to 3 give 4 V, clamped
            // to the maximum. An empty waveform leaves the amplitude unchanged and turns arbitrary
            // output off.
            if (copy.Length > 0) _amplitude = Clamp(copy.Max() - copy.Min(), 0, _caps.MaxPeakToPeakVolts);
            _arbitrary = _caps.HasArbitrary && copy.Length > 0;
            Raise();
        }

        public void TriggerNow()
        {
            // The count grows even when no Output is set.
            _manualTriggers++;
            Output?.TriggerNow();
        }

        /// <summary>The sweep's frequency list for one pass, in the order played.</summary>
        public IReadOnlyList<double> SweepFrequencies()
        {
            var list = new List<double>();
            // Taking lo and hi makes the list ascend whichever end is larger; the sweep type then
            // sets the direction.
            double lo = Math.Min(_sweepStart, _sweepStop), hi = Math.Max(_sweepStart, _sweepStop);
            // The step is at least a 100000th of the span, which bounds the list to about 100001
            // entries. For example, 1000 to 10000 Hz in steps of 100 gives 91 entries.
            double step = Math.Max(_sweepIncrement, (hi - lo) / 100000.0);
            // This guards against a zero step, which would loop forever.
            if (step <= 0) step = 1;
            // The tiny tolerance lets the last frequency in, despite rounding in the repeated
            // additions. Math.Min stops it from passing hi.
            for (double f = lo; f <= hi + step * 1e-9; f += step) list.Add(Math.Min(f, hi));
            if (_sweepType == SweepType.Down) list.Reverse();
            else if (_sweepType == SweepType.UpDown)
            {
                // The list is mirrored without its two ends, so 1,2,3 becomes 1,2,3,2 and repeated
                // passes never play an end twice.
                for (int i = list.Count - 2; i > 0; i--) list.Add(list[i]);
            }

            return list;
        }

        /// <summary>The frequency generated at time t seconds (the sweep steps every interval).</summary>
        public double FrequencyAt(double t)
        {
            if (!_sweepEnabled) return _frequency;
            // The list is rebuilt on every call.
            var list = SweepFrequencies();
            if (list.Count == 0) return _frequency;
            // Negative times count as 0. With an interval of 0.01 s and t = 0.025 s, the step is
            // 2, and the modulo wraps the steps back to the start of the list.
            long step = (long)Math.Floor(Math.Max(0, t) / _sweepInterval);
            return list[(int)(step % list.Count)];
        }

        /// <summary>The output voltage at time t seconds (0 when off).</summary>
        public double ValueAt(double t)
        {
            if (!_enabled) return 0;
            double f = FrequencyAt(t);
            // This is the fraction of the current cycle, from 0 up to 1.
            double phase = f * t - Math.Floor(f * t);
            double half = _amplitude / 2;
            if (_arbitrary && _arbitraryWaveform.Length > 0)
            {
                // The sample index is the phase times the length, capped at the last sample.
                // Samples are played at their own voltage plus the offset; the amplitude is not
                // applied.
                return _arbitraryWaveform[Math.Min(_arbitraryWaveform.Length - 1, (int)(phase * _arbitraryWaveform.Length))] + _offset;
            }

            // The demo wave is given half the peak-to-peak as its amplitude.
            var wave = new DemoSignalSettings { WaveType = _waveType, Frequency = f, Amplitude = half, Offset = _offset };
            return wave.ValueAt(t);
        }

        private static SignalGeneratorCapabilities DefaultCapabilities()
        {
            return new SignalGeneratorCapabilities
            {
                Present = true,
                HasArbitrary = true,
                MinFrequencyHz = 0.03,
                MaxFrequencyHz = 20e6,
                MaxPeakToPeakVolts = 4,
                MaxOffsetVolts = 2,
                ArbitraryBufferSamples = 32768,
                WaveTypes = (DemoWaveType[])Enum.GetValues(typeof(DemoWaveType))
            };
        }

        /// <summary>
        /// If min is greater than max, min wins.
        /// </summary>
        private static double Clamp(double v, double min, double max) => Math.Max(min, Math.Min(max, v));

        private void Set<T>(ref T field, T value)
        {
            // The comparison uses the already clamped value, so an out-of-range value that clamps
            // to the current one raises nothing.
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            Raise();
        }

        private void Raise()
        {
            // Listeners are told before the output receives the settings.
            Changed?.Invoke(this, EventArgs.Empty);
            Output?.Apply(this);
        }
    }
}
