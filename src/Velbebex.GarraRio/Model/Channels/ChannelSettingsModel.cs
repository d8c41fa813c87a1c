using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Velbebex.GarraRio.Model.Capture;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Interfaces.Probes;
using Velbebex.MVVM.Base;

namespace Velbebex.GarraRio.Model.Channels
{
    /// <summary>
    /// The shared state of the analog channels A-D and the digital ports and groups. View models of
    /// the channel tiles, panels and dialogs read and write it; the capture engine reads it.
    /// </summary>
    public class ChannelSettingsModel : ViewModelBase, IChannelSettingsSource
    {
        /// <summary>The device's input ranges (± volts) when the device has not reported its own.</summary>
        public static readonly double[] DefaultDeviceRanges = { 0.01, 0.02, 0.05, 0.1, 0.2, 0.5, 1, 2, 5, 10, 20 };

        public static readonly uint[] DefaultColours = { 0x1E5AFF, 0xE61E1E, 0x1EA01E, 0xD2B400 };

        /// <summary>A zero-offset correction larger than this (volts) is refused as over-range.</summary>
        public const double MaxZeroOffsetVolts = 0.05;

        private static readonly uint[] PinColours =
        {
            0x00C8C8, 0xC800C8, 0xC8C800, 0x00C800, 0xC86400, 0x6464FF, 0xFF6496, 0x96C832
        };

        private IReadOnlyList<double> _deviceRanges = DefaultDeviceRanges;
        private IReadOnlyList<Coupling> _deviceCouplings = new[] { Coupling.Ac1M, Coupling.Dc1M };
        private int _deviceResolutionBits = 8;
        private bool _hasBandwidthLimit = true;
        private int _openChannelIndex = -1;
        private int _digitalPortCount;
        private int _nextGroupNumber = 1;

        public ChannelSettingsModel()
            : this(new ProbeLibrary())
        {
        }

        public ChannelSettingsModel(ProbeLibrary probeLibrary)
        {
            ProbeLibrary = probeLibrary;
            Channels = Enumerable.Range(0, 4)
                .Select(i => new ChannelSettings(i, () => _deviceRanges, probeLibrary.DefaultProbe, DefaultColours[i]))
                .ToList().AsReadOnly();
            var pins = Enumerable.Range(0, 16).Select(i => new DigitalPin(i, PinColours[i % 8])).ToList();
            DigitalPorts = new[]
            {
                new DigitalPort(0, pins.Take(8)),
                new DigitalPort(1, pins.Skip(8))
            };
        }

        public ProbeLibrary ProbeLibrary { get; }

        public IReadOnlyList<ChannelSettings> Channels { get; }

        public IReadOnlyList<DigitalPort> DigitalPorts { get; }

        public IEnumerable<DigitalPin> DigitalPins => DigitalPorts.SelectMany(p => p.Pins);

        public ObservableCollection<DigitalGroup> DigitalGroups { get; } = new ObservableCollection<DigitalGroup>();

        /// <summary>Label presets offered by the channel-labels auto-complete list.</summary>
        public ObservableCollection<string> LabelPresets { get; } = new ObservableCollection<string>
        {
            "Crank sensor", "Cam sensor", "Injector", "Ignition primary", "Battery", "Alternator ripple"
        };

        public IReadOnlyList<double> DeviceRanges => _deviceRanges;

        public IReadOnlyList<Coupling> DeviceCouplings => _deviceCouplings;

        public int DeviceResolutionBits
        {
            get => _deviceResolutionBits;
            set => SetProperty(ref _deviceResolutionBits, value);
        }

        /// <summary>Whether the device has a switchable bandwidth limit.</summary>
        public bool HasBandwidthLimit
        {
            get => _hasBandwidthLimit;
            set => SetProperty(ref _hasBandwidthLimit, value);
        }

        /// <summary>How many of the digital ports the device has (0 for a scope without digital inputs).</summary>
        public int DigitalPortCount
        {
            get => _digitalPortCount;
            set => SetProperty(ref _digitalPortCount, Math.Max(0, Math.Min(DigitalPorts.Count, value)));
        }

        /// <summary>The channel whose options panel is open, or -1.</summary>
        public int OpenChannelIndex
        {
            get => _openChannelIndex;
            set => SetProperty(ref _openChannelIndex, value);
        }

        /// <summary>
        /// Set by the capture engine: measures the DC level (volts) of a channel's input, or returns
        /// null when no measurement can be made.
        /// </summary>
        public Func<int, double?> MeasureDcLevel { get; set; }

        /// <summary>Set by the capture engine: the peak absolute level (volts) seen on a channel's input, or null.</summary>
        public Func<int, double?> MeasurePeakLevel { get; set; }

        /// <summary>Raised after auto setup chose the ranges, so that the capture side can choose a timebase.</summary>
        public event EventHandler AutoSetupDone;

        /// <summary>The signal period of a channel in seconds, or null; set by the signal monitor.</summary>
        public Func<int, double?> MeasurePeriod { get; set; }

        /// <summary>The period auto setup found on the first enabled channel that has one, or null.</summary>
        public double? AutoSetupPeriod { get; private set; }

        /// <summary>Raised after default setup or reset configuration.</summary>
        public event EventHandler SettingsReset;

        /// <summary>Takes the device's ranges (± volts), couplings and resolution; the range lists are rebuilt.</summary>
        public void SetDeviceCapabilities(IEnumerable<double> rangesVolts, IEnumerable<Coupling> couplings, int resolutionBits)
        {
            if (rangesVolts != null)
            {
                var list = rangesVolts.Where(v => v > 0).OrderBy(v => v).ToList();
                if (list.Count > 0) _deviceRanges = list.AsReadOnly();
            }

            if (couplings != null)
            {
                var c = couplings.ToList();
                if (c.Count > 0) _deviceCouplings = c.AsReadOnly();
            }

            if (resolutionBits > 0) DeviceResolutionBits = resolutionBits;
            foreach (var channel in Channels) channel.RebuildRanges(channel.CurrentRange?.FullScaleVolts ?? 5);
            RaisePropertiesChanged(nameof(DeviceRanges), nameof(DeviceCouplings));
        }

        /// <summary>Takes the ranges, couplings and best resolution that a device reports.</summary>
        public void ApplyDeviceInfo(ScopeDeviceInfo info)
        {
            if (info == null) return;
            var couplings = info.Couplings?.Select(ParseCoupling).Where(c => c != Coupling.Unknown).Distinct();
            var bits = info.ResolutionsBits != null && info.ResolutionsBits.Count > 0 ? info.ResolutionsBits.Max() : 0;
            SetDeviceCapabilities(info.InputRangesVolts, couplings, bits);
            DigitalPortCount = info.DigitalPorts?.Count ?? 0;
            for (var i = 0; i < Channels.Count; i++)
            {
                Channels[i].IsAvailable = info.AnalogChannels == null || info.AnalogChannels.Count == 0 || i < info.AnalogChannels.Count;
                Channels[i].ConnectedProbeName = info.ConnectedProbes != null && info.ConnectedProbes.TryGetValue(Channels[i].Letter, out var probe) ? probe : null;
            }
        }

        private static Coupling ParseCoupling(string text)
        {
            var t = (text ?? string.Empty).ToUpperInvariant();
            if (t.Contains("GND")) return Coupling.Gnd;
            if (t.Contains("50")) return Coupling.Dc50R;
            if (t.StartsWith("AC")) return Coupling.Ac1M;
            if (t.StartsWith("DC")) return Coupling.Dc1M;
            return Coupling.Unknown;
        }

        /// <summary>The settings of channel <paramref name="index"/> as the capture engine reads them.</summary>
        public ChannelCaptureSettings GetChannelSettings(int index)
        {
            if (index < 0 || index >= Channels.Count) return new ChannelCaptureSettings { Enabled = false };
            var c = Channels[index];
            var fs = c.CurrentRange?.FullScaleVolts ?? 5;
            var scale = c.ScaleOutput(fs) - c.ScaleOutput(0);
            return new ChannelCaptureSettings
            {
                Enabled = c.IsEnabled && c.IsAvailable,
                RangeVolts = fs,
                ProbeScale = fs == 0 ? 1 : scale / fs,
                ScaleOutput = c.ScaleOutput,
                RangeMin = c.FrequencyCounting ? 0 : c.CurrentRange?.Min ?? -fs,
                RangeMax = c.FrequencyCounting ? ChannelSettings.FrequencyRangesHz[c.FrequencyRangeIndex] : c.CurrentRange?.Max ?? fs,
                Unit = c.FrequencyCounting ? "Hz" : c.Unit,
                AcCoupled = c.Coupling == Coupling.Ac || c.Coupling == Coupling.Ac1M,
                FiftyOhm = c.Coupling == Coupling.Dc50R,
                BandwidthLimit = c.BandwidthLimit,
                OffsetVolts = c.AnalogOffsetVolts - (c.IsZeroOffsetActive ? c.ZeroOffsetVolts : 0),
                Invert = c.IsInverted != (c.HtPickupMode == "Inverted" && c.Probe?.HardwareGroup == HardwareGroup.HtPickup),
                Process = ChannelDsp.IsActive(c) ? (data, interval) => ChannelDsp.Process(c, data, interval) : (Action<float[], double>)null,
                AxisScale = c.AxisScale,
                AxisOffset = c.AxisOffset,
                Colour = c.Colour
            };
        }

        /// <summary>Puts settings a capture was made with (on or off, range, coupling, offset) back onto the channels.</summary>
        public void SetChannelSettings(IReadOnlyList<ChannelCaptureSettings> settings)
        {
            for (var i = 0; i < settings.Count && i < Channels.Count; i++)
            {
                var c = Channels[i];
                var s = settings[i];
                c.Mode = !s.Enabled ? ChannelMode.Off : c.IsEnabled ? c.Mode : ChannelMode.Manual;
                c.RebuildRanges(s.RangeVolts);
                if (s.AcCoupled != (c.Coupling == Coupling.Ac || c.Coupling == Coupling.Ac1M)) c.Coupling = s.AcCoupled ? Coupling.Ac1M : Coupling.Dc1M;
                c.AnalogOffsetVolts = s.OffsetVolts + (c.IsZeroOffsetActive ? c.ZeroOffsetVolts : 0);
            }
        }

        /// <summary>
        /// Measures the DC level of the channel with its input shorted and stores it as the channel's
        /// zero correction. A level beyond <see cref="MaxZeroOffsetVolts"/> is reported as over-range.
        /// </summary>
        public ZeroOffsetResult MeasureZeroOffset(int channelIndex)
        {
            var channel = Channels[channelIndex];
            var level = MeasureDcLevel?.Invoke(channelIndex);
            if (!level.HasValue) return new ZeroOffsetResult(channelIndex, 0, false, false);
            if (Math.Abs(level.Value) > MaxZeroOffsetVolts)
                return new ZeroOffsetResult(channelIndex, level.Value, true, false);
            channel.SetZeroOffset(level.Value);
            return new ZeroOffsetResult(channelIndex, level.Value, false, true);
        }

        /// <summary>
        /// Picks for each enabled channel the smallest range that holds its peak level with 10% to spare,
        /// notes the signal period for the timebase, then raises <see cref="AutoSetupDone"/>.
        /// </summary>
        public void AutoSetup()
        {
            AutoSetupPeriod = Channels.Where(c => c.IsEnabled).Select(c => MeasurePeriod?.Invoke(c.Index)).FirstOrDefault(p => p.HasValue);
            foreach (var channel in Channels.Where(c => c.IsEnabled))
            {
                var peak = MeasurePeakLevel?.Invoke(channel.Index);
                if (!peak.HasValue) continue;
                var index = ChooseRangeIndex(channel, Math.Abs(peak.Value));
                channel.Mode = ChannelMode.Manual;
                channel.RangeIndex = index;
            }

            AutoSetupDone?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The fastest time per division that shows at least three periods on <paramref name="divisions"/> divisions.</summary>
        public static double ChooseTimePerDivision(IReadOnlyList<double> choices, double period, int divisions)
        {
            var wanted = 3 * period / divisions;
            return choices.Where(c => c >= wanted * (1 - 1e-9)).DefaultIfEmpty(choices[choices.Count - 1]).First();
        }

        /// <summary>The smallest range whose full scale holds the peak (volts at the input) with 10% headroom.</summary>
        public static int ChooseRangeIndex(ChannelSettings channel, double peakVolts)
        {
            for (var i = 0; i < channel.Ranges.Count; i++)
            {
                if (channel.Ranges[i].FullScaleVolts >= peakVolts * 1.1) return i;
            }

            return Math.Max(0, channel.Ranges.Count - 1);
        }

        /// <summary>Auto-ranging step for a channel in Auto mode: moves the range toward the signal's peak.</summary>
        public void AutoRange(int channelIndex, double peakVolts)
        {
            var channel = Channels[channelIndex];
            if (channel.Mode != ChannelMode.Auto) return;
            channel.RangeIndex = ChooseRangeIndex(channel, Math.Abs(peakVolts));
        }

        /// <summary>Restores the default channel and digital settings.</summary>
        public void DefaultSetup()
        {
            foreach (var channel in Channels) channel.Reset(ProbeLibrary.DefaultProbe, DefaultColours[channel.Index]);
            foreach (var port in DigitalPorts)
            {
                port.Threshold = 1.5;
                port.DisplaySize = "Medium";
                foreach (var pin in port.Pins)
                {
                    pin.Enabled = true;
                    pin.IsInverted = false;
                    pin.Name = null;
                    pin.Colour = PinColours[pin.Index % 8];
                }
            }

            DigitalGroups.Clear();
            _nextGroupNumber = 1;
            SettingsReset?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Default setup plus the channel labels cleared.</summary>
        public void ResetConfiguration()
        {
            foreach (var channel in Channels)
            {
                channel.Label = string.Empty;
                channel.LabelNotes = string.Empty;
                channel.LabelStatus = "None";
            }

            DefaultSetup();
        }

        /// <summary>Writes each channel's probe, whether it is on, its range and its coupling into a file's settings.</summary>
        public void WriteProbeSettings(IDictionary<string, string> settings)
        {
            foreach (var channel in Channels.Where(c => c.Probe != null))
            {
                settings["Channel." + channel.Letter + ".Probe"] = ProbeLibrary.ToLine(channel.Probe);
                settings["Channel." + channel.Letter + ".Enabled"] = channel.IsEnabled ? "1" : "0";
                settings["Channel." + channel.Letter + ".Range"] = (channel.CurrentRange?.FullScaleVolts ?? 5).ToString("R", CultureInfo.InvariantCulture);
                settings["Channel." + channel.Letter + ".Coupling"] = channel.Coupling.ToString();
            }
        }

        /// <summary>Puts the ranges and couplings that a file's settings keep back onto the channels.</summary>
        public void ReadRangeAndCouplingSettings(IReadOnlyDictionary<string, string> settings)
        {
            foreach (var channel in Channels)
            {
                if (settings.TryGetValue("Channel." + channel.Letter + ".Range", out var range)
                    && double.TryParse(range, NumberStyles.Float, CultureInfo.InvariantCulture, out var fullScale))
                    channel.RebuildRanges(fullScale);
                if (settings.TryGetValue("Channel." + channel.Letter + ".Coupling", out var coupling) && Enum.TryParse(coupling, out Coupling c))
                    channel.Coupling = c;
            }
        }

        /// <summary>The probes a file's settings expect, by channel index, with whether each channel was on.</summary>
        public List<KeyValuePair<int, (ProbeDefinition Probe, bool Enabled)>> ReadProbeSettings(IReadOnlyDictionary<string, string> settings)
        {
            var expected = new List<KeyValuePair<int, (ProbeDefinition Probe, bool Enabled)>>();
            foreach (var channel in Channels)
            {
                if (!settings.TryGetValue("Channel." + channel.Letter + ".Probe", out var line)) continue;
                var probe = ProbeLibrary.FromLine(line);
                if (probe == null) continue;
                settings.TryGetValue("Channel." + channel.Letter + ".Enabled", out var enabled);
                expected.Add(new KeyValuePair<int, (ProbeDefinition, bool)>(channel.Index, (probe, enabled == "1")));
            }

            return expected;
        }

        /// <summary>Creates a digital group named "Group n" with no pins.</summary>
        public DigitalGroup CreateDigitalGroup()
        {
            var group = new DigitalGroup(_nextGroupNumber, "Group " + _nextGroupNumber);
            _nextGroupNumber++;
            DigitalGroups.Add(group);
            return group;
        }

        public void DeleteDigitalGroup(DigitalGroup group) => DigitalGroups.Remove(group);
    }
}
