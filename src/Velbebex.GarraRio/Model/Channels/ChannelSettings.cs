using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.MVVM.Base;

namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// The settings of one analog channel (A, B, C or D). Every view model of the channel reads and
    /// writes this object; the capture engine reads it to scale and process the samples.
    /// </summary>
    public class ChannelSettings : ViewModelBase
    {
        /// <summary>Steps of resolution enhancement, in bits.</summary>
        public static readonly double[] ResolutionEnhancementSteps = { 0, 0.5, 1, 1.5, 2, 2.5, 3, 3.5, 4 };

        public const int MaxNameLength = 30;

        /// <summary>The frequency ranges (0 Hz up to each) a frequency-counting channel is shown on.</summary>
        public static readonly double[] FrequencyRangesHz = { 10, 100, 1e3, 1e4, 1e5, 1e6, 1e7 };

        private readonly Func<IReadOnlyList<double>> _deviceRanges;
        private ChannelMode _mode;
        private string _name;
        private ProbeDefinition _probe;
        private double _kFactor = 1;
        private IReadOnlyList<ChannelInputRange> _ranges = Array.Empty<ChannelInputRange>();
        private int _rangeIndex;
        private Coupling _coupling = Coupling.Dc1M;
        private bool _bandwidthLimit;
        private bool _isInverted;
        private double _analogOffsetVolts;
        private uint _colour;
        private double _deskewSeconds;
        private bool _isDeskewEnabled;
        private double _zeroOffsetVolts;
        private bool _isZeroOffsetActive;
        private bool _lowPassEnabled;
        private double _lowPassCutoffHz = 1e6;
        private double _resolutionEnhancementBits;
        private double _axisScale = 1;
        private double _axisOffset;
        private bool _isAvailable = true;
        private string _connectedProbeName;
        private string _htPickupMode = "Standard";
        private string _accelerometerAxis = "X";
        private bool _frequencyCounting;
        // Shares of the input range either side of its middle (-1 its minimum, 1 its maximum).
        private double _frequencyLowerThreshold = -0.1;
        private double _frequencyUpperThreshold = 0.1;
        private int _frequencyRangeIndex = 3;
        private string _label = string.Empty;
        private string _labelStatus = "None";
        private string _labelNotes = string.Empty;

        public ChannelSettings(int index, Func<IReadOnlyList<double>> deviceRanges, ProbeDefinition probe, uint colour)
        {
            Index = index;
            Letter = ((char)('A' + index)).ToString();
            _deviceRanges = deviceRanges;
            _name = Letter;
            _colour = colour;
            _mode = index < 2 ? ChannelMode.Manual : ChannelMode.Off;
            _probe = probe;
            RebuildRanges(preferredFullScale: 5);
        }

        public int Index { get; }

        /// <summary>"A", "B", ...</summary>
        public string Letter { get; }

        /// <summary>The channel's display name; any valid text, "A" by default.</summary>
        public string Name
        {
            get => _name;
            set
            {
                if (SetProperty(ref _name, value ?? string.Empty)) RaisePropertyChanged(nameof(IsNameValid));
            }
        }

        /// <summary>A name is valid when it is not blank, at most 30 characters long and has no control characters.</summary>
        public bool IsNameValid => IsValidName(_name);

        public static bool IsValidName(string name) =>
            !string.IsNullOrWhiteSpace(name) && name.Length <= MaxNameLength && !name.Any(char.IsControl);

        public ChannelMode Mode
        {
            get => _mode;
            set
            {
                if (SetProperty(ref _mode, value)) RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public bool IsEnabled => _mode != ChannelMode.Off;

        /// <summary>The channel exists on the device and is not blocked (e.g. by power or sample rate).</summary>
        public bool IsAvailable
        {
            get => _isAvailable;
            set => SetProperty(ref _isAvailable, value);
        }

        public ProbeDefinition Probe
        {
            get => _probe;
            set
            {
                if (value == null || ReferenceEquals(value, _probe)) return;
                var fullScale = CurrentRange?.FullScaleVolts ?? 5;
                _probe = value;
                if (!value.HasKFactor) _kFactor = 1;
                if (value.Coupling.HasValue) Coupling = value.Coupling.Value;
                if (value.BandwidthLimit) BandwidthLimit = true;
                if (value.SoftwareFilter == "LowPass" && value.LowCutoffFrequency > 0)
                {
                    LowPassCutoffHz = value.LowCutoffFrequency;
                    LowPassEnabled = true;
                }
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(KFactor));
                RaisePropertyChanged(nameof(Unit));
                RebuildRanges(fullScale);
                if (value.AutoRange && IsEnabled) Mode = ChannelMode.Auto;
            }
        }

        /// <summary>The user gain factor of a probe that has one (multiplies the probe's output).</summary>
        public double KFactor
        {
            get => _kFactor;
            set
            {
                var v = Math.Max(0.001, Math.Min(1000, value));
                if (SetProperty(ref _kFactor, v)) RebuildRanges(CurrentRange?.FullScaleVolts ?? 5);
            }
        }

        public string Unit => _probe?.Unit ?? "V";

        /// <summary>The device's ranges as the probe scales them; replaced as a whole when the probe changes.</summary>
        public IReadOnlyList<ChannelInputRange> Ranges => _ranges;

        public int RangeIndex
        {
            get => _rangeIndex;
            set
            {
                if (_ranges.Count == 0) return;
                var v = Math.Max(0, Math.Min(_ranges.Count - 1, value));
                if (SetProperty(ref _rangeIndex, v))
                {
                    RaisePropertyChanged(nameof(CurrentRange));
                    AnalogOffsetVolts = _analogOffsetVolts; // re-clamp to the new range's limits
                    RaisePropertyChanged(nameof(AnalogOffsetLimitVolts));
                }
            }
        }

        public ChannelInputRange CurrentRange => _rangeIndex >= 0 && _rangeIndex < _ranges.Count ? _ranges[_rangeIndex] : null;

        /// <summary>The device full scale (± volts) of range <paramref name="rangeIndex"/>.</summary>
        public double DeviceFullScaleFor(int rangeIndex)
        {
            var device = _deviceRanges?.Invoke() ?? Array.Empty<double>();
            if (device.Count == 0) return 1;
            return device[Math.Max(0, Math.Min(device.Count - 1, rangeIndex))];
        }

        /// <summary>Steps the range up (+1) or down (-1); a manual step leaves auto range.</summary>
        public void StepRange(int direction)
        {
            if (Mode == ChannelMode.Auto) Mode = ChannelMode.Manual;
            RangeIndex = _rangeIndex + Math.Sign(direction);
        }

        public Coupling Coupling
        {
            get => _coupling;
            set => SetProperty(ref _coupling, value);
        }

        public bool BandwidthLimit
        {
            get => _bandwidthLimit;
            set => SetProperty(ref _bandwidthLimit, value);
        }

        public bool IsInverted
        {
            get => _isInverted;
            set => SetProperty(ref _isInverted, value);
        }

        /// <summary>
        /// The largest analog offset (± volts at the input) the current range allows: ±250 mV up to the
        /// ±200 mV range, ±2.5 V up to ±2 V, ±20 V above.
        /// </summary>
        public double AnalogOffsetLimitVolts => OffsetLimitFor(CurrentRange?.FullScaleVolts ?? 1);

        public static double OffsetLimitFor(double fullScaleVolts) =>
            fullScaleVolts <= 0.2 + 1e-12 ? 0.25 : fullScaleVolts <= 2 + 1e-12 ? 2.5 : 20;

        /// <summary>The offset step of the current range: a fiftieth of its full scale.</summary>
        public double AnalogOffsetStepVolts => (CurrentRange?.FullScaleVolts ?? 1) / 50;

        /// <summary>Analog offset in volts at the input; clamped to the limits and rounded to a thousandth of the full scale.</summary>
        public double AnalogOffsetVolts
        {
            get => _analogOffsetVolts;
            set => SetProperty(ref _analogOffsetVolts, ClampOffset(value, CurrentRange?.FullScaleVolts ?? 1));
        }

        public static double ClampOffset(double volts, double fullScaleVolts)
        {
            if (double.IsNaN(volts)) return 0;
            var limit = OffsetLimitFor(fullScaleVolts);
            var resolution = fullScaleVolts / 1000;
            var v = Math.Round(volts / resolution) * resolution;
            return Math.Max(-limit, Math.Min(limit, v));
        }

        public void StepAnalogOffset(int direction) => AnalogOffsetVolts = _analogOffsetVolts + Math.Sign(direction) * AnalogOffsetStepVolts;

        /// <summary>Channel colour as 0xRRGGBB.</summary>
        public uint Colour
        {
            get => _colour;
            set => SetProperty(ref _colour, value & 0xFFFFFF);
        }

        /// <summary>Time shift of this channel's samples, in seconds (±1 µs).</summary>
        public double DeskewSeconds
        {
            get => _deskewSeconds;
            set => SetProperty(ref _deskewSeconds, Math.Max(-1e-6, Math.Min(1e-6, value)));
        }

        public bool IsDeskewEnabled
        {
            get => _isDeskewEnabled;
            set => SetProperty(ref _isDeskewEnabled, value);
        }

        /// <summary>The DC level measured with the input shorted, in volts; subtracted from the samples while active.</summary>
        public double ZeroOffsetVolts => _zeroOffsetVolts;

        public bool IsZeroOffsetActive => _isZeroOffsetActive;

        public void SetZeroOffset(double volts)
        {
            _zeroOffsetVolts = volts;
            _isZeroOffsetActive = true;
            RaisePropertiesChanged(nameof(ZeroOffsetVolts), nameof(IsZeroOffsetActive));
        }

        public void ClearZeroOffset()
        {
            _zeroOffsetVolts = 0;
            _isZeroOffsetActive = false;
            RaisePropertiesChanged(nameof(ZeroOffsetVolts), nameof(IsZeroOffsetActive));
        }

        public bool LowPassEnabled
        {
            get => _lowPassEnabled;
            set => SetProperty(ref _lowPassEnabled, value);
        }

        /// <summary>Low-pass cutoff in Hz (1 Hz .. 100 MHz).</summary>
        public double LowPassCutoffHz
        {
            get => _lowPassCutoffHz;
            set => SetProperty(ref _lowPassCutoffHz, Math.Max(1, Math.Min(1e8, value)));
        }

        /// <summary>Resolution enhancement in bits, one of <see cref="ResolutionEnhancementSteps"/>.</summary>
        public double ResolutionEnhancementBits
        {
            get => _resolutionEnhancementBits;
            set
            {
                var v = ResolutionEnhancementSteps.OrderBy(s => Math.Abs(s - value)).First();
                SetProperty(ref _resolutionEnhancementBits, v);
            }
        }

        /// <summary>Whether any DSP acts on the samples.</summary>
        public bool IsDspActive => _lowPassEnabled || _resolutionEnhancementBits > 0;

        /// <summary>Vertical zoom of the channel's axis (1 = the range fills the graph).</summary>
        public double AxisScale
        {
            get => _axisScale;
            set => SetProperty(ref _axisScale, Math.Max(0.01, Math.Min(1000, value)));
        }

        /// <summary>Vertical shift of the channel's axis as a fraction of the graph height (-1..1).</summary>
        public double AxisOffset
        {
            get => _axisOffset;
            set => SetProperty(ref _axisOffset, Math.Max(-1, Math.Min(1, value)));
        }

        /// <summary>The name of an intelligent probe the device reports on this input, or null.</summary>
        public string ConnectedProbeName
        {
            get => _connectedProbeName;
            set => SetProperty(ref _connectedProbeName, value);
        }

        public string HtPickupMode
        {
            get => _htPickupMode;
            set => SetProperty(ref _htPickupMode, value);
        }

        public string AccelerometerAxis
        {
            get => _accelerometerAxis;
            set => SetProperty(ref _accelerometerAxis, value);
        }

        public bool FrequencyCounting
        {
            get => _frequencyCounting;
            set => SetProperty(ref _frequencyCounting, value);
        }

        /// <summary>Lower threshold of frequency counting, in the probe's unit; kept below the upper and inside the range, at its share of the range, so it follows the range and the probe.</summary>
        public double FrequencyLowerThreshold
        {
            get => FromShare(_frequencyLowerThreshold);
            set
            {
                var v = Math.Max(-1, Math.Min(1 - 0.02, ToShare(value)));
                if (SetProperty(ref _frequencyLowerThreshold, v) && _frequencyUpperThreshold < v + 0.02)
                    FrequencyUpperThreshold = FromShare(v + 0.02);
            }
        }

        /// <summary>Upper threshold of frequency counting, in the probe's unit; kept above the lower and inside the range, at its share of the range, so it follows the range and the probe.</summary>
        public double FrequencyUpperThreshold
        {
            get => FromShare(_frequencyUpperThreshold);
            set
            {
                var v = Math.Max(-1 + 0.02, Math.Min(1, ToShare(value)));
                if (SetProperty(ref _frequencyUpperThreshold, v) && _frequencyLowerThreshold > v - 0.02)
                    FrequencyLowerThreshold = FromShare(v - 0.02);
            }
        }

        private double FromShare(double share) => CurrentRange == null ? share : (CurrentRange.Min + CurrentRange.Max + share * (CurrentRange.Max - CurrentRange.Min)) / 2;

        private double ToShare(double value) => CurrentRange == null ? value : (2 * value - CurrentRange.Min - CurrentRange.Max) / (CurrentRange.Max - CurrentRange.Min);

        /// <summary>The frequency range (index into <see cref="FrequencyRangesHz"/>) the channel is shown on while counting.</summary>
        public int FrequencyRangeIndex
        {
            get => _frequencyRangeIndex;
            set => SetProperty(ref _frequencyRangeIndex, Math.Max(0, Math.Min(FrequencyRangesHz.Length - 1, value)));
        }

        public string Label
        {
            get => _label;
            set => SetProperty(ref _label, value ?? string.Empty);
        }

        public string LabelStatus
        {
            get => _labelStatus;
            set => SetProperty(ref _labelStatus, value);
        }

        public string LabelNotes
        {
            get => _labelNotes;
            set => SetProperty(ref _labelNotes, value ?? string.Empty);
        }

        /// <summary>The probe's output (times the k-factor) for an input voltage.</summary>
        public double ScaleOutput(double inputVolts)
        {
            var scaling = _probe?.Scaling;
            var y = scaling != null && scaling.IsValid ? scaling.ToOutput(inputVolts) : inputVolts;
            return y * _kFactor;
        }

        /// <summary>The input voltage that gives a probe output (the inverse of <see cref="ScaleOutput"/>).</summary>
        public double ScaleInput(double output)
        {
            var scaling = _probe?.Scaling;
            var x = output / _kFactor;
            return scaling != null && scaling.IsValid ? scaling.ToInput(x) : x;
        }

        /// <summary>Rebuilds the range list from the device's ranges through the probe, keeping the nearest full scale.</summary>
        public void RebuildRanges(double preferredFullScale)
        {
            var device = _deviceRanges?.Invoke() ?? Array.Empty<double>();
            _ranges = device.Select((fs, i) =>
            {
                var a = ScaleOutput(-fs);
                var b = ScaleOutput(fs);
                return new ChannelInputRange(i, fs, Math.Min(a, b), Math.Max(a, b), Unit);
            }).ToList().AsReadOnly();

            var index = 0;
            var best = double.MaxValue;
            for (var i = 0; i < _ranges.Count; i++)
            {
                var d = Math.Abs(Math.Log(_ranges[i].FullScaleVolts / Math.Max(1e-12, preferredFullScale)));
                if (d < best)
                {
                    best = d;
                    index = i;
                }
            }

            _rangeIndex = index;
            _analogOffsetVolts = ClampOffset(_analogOffsetVolts, CurrentRange?.FullScaleVolts ?? 1);
            RaisePropertiesChanged(nameof(Ranges), nameof(RangeIndex), nameof(CurrentRange),
                nameof(AnalogOffsetVolts), nameof(AnalogOffsetLimitVolts));
        }

        /// <summary>Sets every setting back to its default (the probe given, DC, no offset, no DSP...).</summary>
        public void Reset(ProbeDefinition probe, uint colour)
        {
            _probe = probe;
            _kFactor = 1;
            Name = Letter;
            Mode = Index < 2 ? ChannelMode.Manual : ChannelMode.Off;
            Coupling = Coupling.Dc1M;
            BandwidthLimit = false;
            IsInverted = false;
            Colour = colour;
            DeskewSeconds = 0;
            IsDeskewEnabled = false;
            ClearZeroOffset();
            LowPassEnabled = false;
            LowPassCutoffHz = 1e6;
            ResolutionEnhancementBits = 0;
            AxisScale = 1;
            AxisOffset = 0;
            FrequencyCounting = false;
            FrequencyRangeIndex = 3;
            _analogOffsetVolts = 0;
            RaisePropertiesChanged(nameof(Probe), nameof(KFactor), nameof(Unit));
            RebuildRanges(5);
        }
    }
}
