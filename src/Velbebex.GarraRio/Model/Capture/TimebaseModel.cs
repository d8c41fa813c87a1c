using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.GarraRio.Model.Capture
{
    /// <summary>
    /// The collection settings shared by the timebase views and the capture engine: time per
    /// division, sampling target, resolution and streaming options. The sample interval, rate and
    /// count follow from these and the current device. <see cref="Changed"/> is raised after any
    /// change.
    /// </summary>
    public sealed class TimebaseModel
    {
        public const int Divisions = 10;
        public const int MinTargetSamples = 100;
        public const int MaxTargetSamples = 10000000;

        private readonly DeviceController _device;
        private double _timePerDivision = 1e-3;
        private CaptureSampleMode _sampleMode = CaptureSampleMode.Time;
        private int _targetSamples = 10000;
        private double _targetSampleRate = 10e6;
        private int _resolutionBits = 8;
        private int _enabledChannels = 1;
        private double _streamingTransition = 200e-3;
        private bool _previousBufferMode;
        private InstrumentKind _instrument = InstrumentKind.Scope;

        public TimebaseModel(DeviceController device)
        {
            _device = device;
            Choices = TimebaseCalculator.OneTwoFive(1e-9, 5000);
            StreamingTransitionChoices = TimebaseCalculator.OneTwoFive(1e-3, 10);
            if (_device != null)
            {
                _device.DeviceChanged += (s, e) => OnDeviceChanged();
            }
        }

        public event EventHandler Changed;

        /// <summary>The times per division offered: 1-2-5 from 1 ns to 5 ks.</summary>
        public IReadOnlyList<double> Choices { get; }

        public IReadOnlyList<double> StreamingTransitionChoices { get; }

        public ScopeDeviceInfo DeviceInfo => _device?.Info;

        public bool IsAvailable => _device?.Device != null;

        public double TimePerDivision
        {
            get => _timePerDivision;
            set => Set(ref _timePerDivision, Nearest(Choices, value));
        }

        public double CollectionTime => _timePerDivision * Divisions;

        public CaptureSampleMode SampleMode
        {
            get => _sampleMode;
            set => Set(ref _sampleMode, value);
        }

        public int TargetSamples
        {
            get => _targetSamples;
            set => Set(ref _targetSamples, Math.Max(MinTargetSamples, Math.Min(MaxTargetSamples, value)));
        }

        public double TargetSampleRate
        {
            get => _targetSampleRate;
            set => Set(ref _targetSampleRate, Math.Max(MinSampleRate, Math.Min(MaxSampleRate, value)));
        }

        public int ResolutionBits
        {
            get => _resolutionBits;
            set => Set(ref _resolutionBits, value);
        }

        public IReadOnlyList<int> Resolutions => DeviceInfo?.ResolutionsBits ?? new[] { 8 };

        /// <summary>Enabled channels share the memory; the engine sets this before each capture.</summary>
        public int EnabledChannels
        {
            get => _enabledChannels;
            set => Set(ref _enabledChannels, Math.Max(1, value));
        }

        /// <summary>Times per division at and above this capture in streaming mode.</summary>
        public double StreamingTransition
        {
            get => _streamingTransition;
            set => Set(ref _streamingTransition, Nearest(StreamingTransitionChoices, value));
        }

        public bool IsStreaming => _timePerDivision >= _streamingTransition;

        /// <summary>In streaming mode, keep showing the previous buffer until the new one is full.</summary>
        public bool PreviousBufferMode
        {
            get => _previousBufferMode;
            set => Set(ref _previousBufferMode, value);
        }

        public InstrumentKind Instrument
        {
            get => _instrument;
            set => Set(ref _instrument, value);
        }

        /// <summary>Fastest sample rate of the device at the current resolution (1 GS/s with no device).</summary>
        public double MaxSampleRate => DeviceInfo?.MaxSampleRate(_resolutionBits) ?? 1e9;

        public double MinSampleRate => 1;

        /// <summary>Samples per channel that the memory holds with the enabled channels.</summary>
        public long MaxSamplesPerChannel => (DeviceInfo?.MemorySamples ?? 256000000L) / _enabledChannels;

        public double SampleInterval => SampleIntervalAt(_timePerDivision);

        /// <summary>The sample interval that this time per division gives with the current settings.</summary>
        public double SampleIntervalAt(double timePerDivision) => _sampleMode == CaptureSampleMode.Time
            ? TimebaseCalculator.IntervalForSampleTarget(timePerDivision * Divisions, (int)Math.Min(_targetSamples, MaxSamplesPerChannel), MaxSampleRate)
            : Math.Max(TimebaseCalculator.IntervalForRateTarget(_targetSampleRate, MaxSampleRate), timePerDivision * Divisions / MaxSamplesPerChannel);

        /// <summary>The sample rate a time per division would give with the other settings as they are.</summary>
        public double SampleRateFor(double timePerDivision) => 1.0 / SampleIntervalAt(timePerDivision);

        public double SampleRate => 1.0 / SampleInterval;

        public int SampleCount => TimebaseCalculator.SampleCount(CollectionTime, SampleInterval, MaxSamplesPerChannel);

        /// <summary>Steps the time per division by <paramref name="steps"/> choices (negative is faster).</summary>
        public void Step(int steps)
        {
            int i = IndexOf(Choices, _timePerDivision) + steps;
            TimePerDivision = Choices[Math.Max(0, Math.Min(Choices.Count - 1, i))];
        }

        /// <summary>Steps the resolution through the device's resolutions.</summary>
        public void StepResolution(int steps)
        {
            var list = Resolutions;
            int i = list.ToList().IndexOf(_resolutionBits);
            if (i < 0) i = 0;
            ResolutionBits = list[Math.Max(0, Math.Min(list.Count - 1, i + steps))];
        }

        public void StepStreamingTransition(int steps)
        {
            int i = IndexOf(StreamingTransitionChoices, _streamingTransition) + steps;
            StreamingTransition = StreamingTransitionChoices[Math.Max(0, Math.Min(StreamingTransitionChoices.Count - 1, i))];
        }

        public void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);

        internal static int IndexOf(IReadOnlyList<double> list, double value)
        {
            int best = 0;
            for (int i = 1; i < list.Count; i++)
            {
                if (Math.Abs(Math.Log(list[i] / value)) < Math.Abs(Math.Log(list[best] / value)))
                {
                    best = i;
                }
            }

            return best;
        }

        private static double Nearest(IReadOnlyList<double> list, double value)
        {
            return value <= 0 || list.Count == 0 ? list.FirstOrDefault() : list[IndexOf(list, value)];
        }

        private void OnDeviceChanged()
        {
            if (DeviceInfo != null && !DeviceInfo.ResolutionsBits.Contains(_resolutionBits))
            {
                _resolutionBits = DeviceInfo.ResolutionsBits.FirstOrDefault();
            }

            RaiseChanged();
        }

        private void Set<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            RaiseChanged();
        }
    }
}
