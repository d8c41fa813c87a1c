using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Velbebex.Interfaces.Triggers;
using Velbebex.MVVM.Base;

namespace Velbebex.GarraRio.Model.Triggers
{
    /// <summary>
    /// The trigger settings shared by the toolbar summary, the trigger panel and the capture
    /// engine. Values are in base units: volts, seconds, and percent for the pre-trigger.
    /// </summary>
    public class TriggerSettings : ViewModelBase
    {
        /// <summary>Characters a digital pattern cell accepts: low, high, don't care.</summary>
        public const string DigitalPatternCharacters = "01X";

        private TriggerMode _mode = TriggerMode.Auto;
        private int _segments = 1;
        private TriggerType _type = TriggerType.SimpleEdge;
        private string _source = "A";
        private double _sourceRange = 5.0;
        private string _sourceUnit = "V";
        private double _threshold1;
        private double _threshold2 = 1.0;
        private ReactiveTriggerThresholdDirection _direction = ReactiveTriggerThresholdDirection.Rising;
        private double _hysteresis = 0.075;
        private TriggerCondition _condition = TriggerCondition.GreaterThan;
        private double _pulseTime1 = 1e-6;
        private double _pulseTime2 = 2e-6;
        private double _preTrigger = 50;
        private bool _delayEnabled;
        private double _delay;
        private bool _holdoffEnabled;
        private double _holdoff = 1e-3;
        private double _autoTimeout = 0.1;
        private bool _isAvailable = true;
        private bool _isDemo;
        private string _digitalPattern;
        private int _digitalEdgePin = -1;
        private DigitalEdge _digitalEdge = DigitalEdge.Rising;
        private LogicOperation _logicOperation = LogicOperation.And;
        private LogicTriggerDirection _logicDirection = LogicTriggerDirection.GoesTrue;
        private double _digitalThreshold = 1.5;
        private string _selectedLogicSource = "A";
        private IReadOnlyList<string> _availableSources = new[] { "A", "B", "C", "D" };

        public TriggerSettings()
        {
            DigitalPinCount = 16;
            _digitalPattern = new string('X', DigitalPinCount);
            foreach (string source in _availableSources)
            {
                LogicSources.Add(new LogicTriggerSource(source));
            }
            LogicSources[0].Included = true;
        }

        /// <summary>Raised after any setting changes, with the property name.</summary>
        public event EventHandler<string> SettingChanged;

        public TriggerMode Mode { get => _mode; set => Set(ref _mode, value); }

        /// <summary>Rapid capture: number of triggered segments per capture (1 = off).</summary>
        public int Segments { get => _segments; set => Set(ref _segments, Math.Max(1, Math.Min(MaxSegments, value))); }

        public int MaxSegments => 10000;

        public TriggerType Type { get => _type; set => Set(ref _type, value); }

        /// <summary>The trigger type that applies: None while the mode is None.</summary>
        public TriggerType EffectiveType => Mode == TriggerMode.None ? TriggerType.None : Type;

        /// <summary>Names of the channels that can be trigger sources.</summary>
        public IReadOnlyList<string> AvailableSources
        {
            get => _availableSources;
            set
            {
                _availableSources = value ?? Array.Empty<string>();
                foreach (string name in _availableSources.Where(n => LogicSources.All(s => s.Name != n)).ToList())
                {
                    LogicSources.Add(new LogicTriggerSource(name));
                }
                if (!_availableSources.Contains(_source) && _availableSources.Count > 0)
                {
                    Source = _availableSources[0];
                }
                Raise(nameof(AvailableSources));
            }
        }

        public string Source { get => _source; set => Set(ref _source, value); }

        /// <summary>Full-scale range of the source, in its unit: thresholds lie within ± this.</summary>
        public double SourceRange { get => _sourceRange; set => Set(ref _sourceRange, value > 0 ? value : 1); }

        public string SourceUnit { get => _sourceUnit; set => Set(ref _sourceUnit, value ?? "V"); }

        public double Threshold1 { get => _threshold1; set => Set(ref _threshold1, ClampThreshold(value)); }

        public double Threshold2 { get => _threshold2; set => Set(ref _threshold2, ClampThreshold(value)); }

        public ReactiveTriggerThresholdDirection Direction { get => _direction; set => Set(ref _direction, value); }

        /// <summary>Width of the re-arming band below (rising) or above (falling) the threshold.</summary>
        public double Hysteresis { get => _hysteresis; set => Set(ref _hysteresis, Math.Max(0, Math.Min(SourceRange, value))); }

        public TriggerCondition Condition { get => _condition; set => Set(ref _condition, value); }

        public double PulseTime1 { get => _pulseTime1; set => Set(ref _pulseTime1, Math.Max(0, value)); }

        public double PulseTime2 { get => _pulseTime2; set => Set(ref _pulseTime2, Math.Max(0, value)); }

        /// <summary>Share of the buffer before the trigger point, 0 to 100 %.</summary>
        public double PreTrigger { get => _preTrigger; set => Set(ref _preTrigger, Math.Max(0, Math.Min(100, value))); }

        public bool DelayEnabled { get => _delayEnabled; set => Set(ref _delayEnabled, value); }

        /// <summary>Post-trigger delay in seconds: the buffer is moved this far after the trigger.</summary>
        public double Delay { get => _delay; set => Set(ref _delay, Math.Max(0, value)); }

        public bool HoldoffEnabled { get => _holdoffEnabled; set => Set(ref _holdoffEnabled, value); }

        /// <summary>Seconds during which triggers are ignored after one fires.</summary>
        public double Holdoff { get => _holdoff; set => Set(ref _holdoff, Math.Max(0, value)); }

        /// <summary>Auto mode: seconds to wait for a trigger before capturing anyway.</summary>
        public double AutoTimeout { get => _autoTimeout; set => Set(ref _autoTimeout, Math.Max(0, value)); }

        /// <summary>False while the device or capture mode cannot trigger (the views grey out).</summary>
        public bool IsAvailable { get => _isAvailable; set => Set(ref _isAvailable, value); }

        /// <summary>True while the connected device is the demo device.</summary>
        public bool IsDemo { get => _isDemo; set => Set(ref _isDemo, value); }

        public int DigitalPinCount { get; }

        /// <summary>One character per pin (index 0 = D0): '0', '1' or 'X'.</summary>
        public string DigitalPattern { get => _digitalPattern; set => Set(ref _digitalPattern, NormalisePattern(value)); }

        /// <summary>The pin that carries the edge, or -1 for a pattern-only trigger.</summary>
        public int DigitalEdgePin { get => _digitalEdgePin; set => Set(ref _digitalEdgePin, value < 0 || value >= DigitalPinCount ? -1 : value); }

        public DigitalEdge DigitalEdge { get => _digitalEdge; set => Set(ref _digitalEdge, value); }

        /// <summary>Level at which analog logic sources and digital pins count as high.</summary>
        public double DigitalThreshold { get => _digitalThreshold; set => Set(ref _digitalThreshold, value); }

        public ObservableCollection<LogicTriggerSource> LogicSources { get; } = new ObservableCollection<LogicTriggerSource>();

        /// <summary>The logic source whose condition the panel edits (one of the included ones).</summary>
        public string SelectedLogicSource { get => _selectedLogicSource; set => Set(ref _selectedLogicSource, value); }

        /// <summary>The logic source being edited, or null.</summary>
        public LogicTriggerSource SelectedLogicSourceItem => LogicSources.FirstOrDefault(s => s.Included && s.Name == SelectedLogicSource)
            ?? LogicSources.FirstOrDefault(s => s.Included);

        /// <summary>Includes or leaves out a logic source; an included one becomes the edited one.</summary>
        public void SetLogicSourceIncluded(string name, bool included)
        {
            LogicTriggerSource source = LogicSources.FirstOrDefault(s => s.Name == name);
            if (source == null)
            {
                return;
            }
            source.Included = included;
            if (included)
            {
                SelectedLogicSource = name;
            }
            else if (SelectedLogicSource == name)
            {
                SelectedLogicSource = LogicSources.FirstOrDefault(s => s.Included)?.Name;
            }
            Raise(nameof(LogicSources));
        }

        /// <summary>Changes a condition value of the edited logic source.</summary>
        public void UpdateSelectedLogicSource(Action<LogicTriggerSource> change)
        {
            LogicTriggerSource source = SelectedLogicSourceItem;
            if (source != null)
            {
                change(source);
                Raise(nameof(LogicSources));
            }
        }

        public LogicOperation LogicOperation { get => _logicOperation; set => Set(ref _logicOperation, value); }

        public LogicTriggerDirection LogicDirection { get => _logicDirection; set => Set(ref _logicDirection, value); }

        /// <summary>True for the types that use the second threshold.</summary>
        public bool HasThreshold2 => UsesTwoThresholds(EffectiveType);

        /// <summary>True for the types with a time qualifier.</summary>
        public bool HasTimeQualifier => UsesTimeQualifier(EffectiveType);

        public static bool UsesTwoThresholds(TriggerType type)
        {
            return type == TriggerType.Window || type == TriggerType.WindowPulseWidth
                || type == TriggerType.WindowDropout || type == TriggerType.RuntPulse;
        }

        public static bool UsesTimeQualifier(TriggerType type)
        {
            return type == TriggerType.PulseWidth || type == TriggerType.WindowPulseWidth || type == TriggerType.Interval
                || type == TriggerType.LevelDropout || type == TriggerType.WindowDropout;
        }

        /// <summary>The directions that make sense for a trigger type.</summary>
        public static IReadOnlyList<ReactiveTriggerThresholdDirection> DirectionsFor(TriggerType type)
        {
            switch (type)
            {
                case TriggerType.SimpleEdge:
                    return new[] { ReactiveTriggerThresholdDirection.Rising, ReactiveTriggerThresholdDirection.Falling };
                case TriggerType.AdvancedEdge:
                case TriggerType.Interval:
                    return new[] { ReactiveTriggerThresholdDirection.Rising, ReactiveTriggerThresholdDirection.Falling, ReactiveTriggerThresholdDirection.RisingOrFalling };
                case TriggerType.PulseWidth:
                    return new[] { ReactiveTriggerThresholdDirection.Rising, ReactiveTriggerThresholdDirection.Falling };
                case TriggerType.LevelDropout:
                    return new[] { ReactiveTriggerThresholdDirection.Rising, ReactiveTriggerThresholdDirection.Falling, ReactiveTriggerThresholdDirection.RisingOrFalling };
                case TriggerType.Window:
                case TriggerType.WindowDropout:
                    return new[] { ReactiveTriggerThresholdDirection.Enter, ReactiveTriggerThresholdDirection.Exit, ReactiveTriggerThresholdDirection.EnterOrExit };
                case TriggerType.WindowPulseWidth:
                    return new[] { ReactiveTriggerThresholdDirection.Inside, ReactiveTriggerThresholdDirection.Outside };
                case TriggerType.RuntPulse:
                    return new[] { ReactiveTriggerThresholdDirection.PositiveRunt, ReactiveTriggerThresholdDirection.NegativeRunt, ReactiveTriggerThresholdDirection.PositiveOrNegativeRunt };
                default:
                    return Array.Empty<ReactiveTriggerThresholdDirection>();
            }
        }

        /// <summary>Every trigger type.</summary>
        public static readonly IReadOnlyList<TriggerType> AllTypes = new[]
        {
            TriggerType.SimpleEdge, TriggerType.AdvancedEdge, TriggerType.Window, TriggerType.PulseWidth,
            TriggerType.WindowPulseWidth, TriggerType.Interval, TriggerType.LevelDropout, TriggerType.WindowDropout,
            TriggerType.RuntPulse, TriggerType.Logic, TriggerType.Digital
        };

        /// <summary>
        /// The types offered: all of them, on the demo device too, because every trigger is found in
        /// the captured samples.
        /// </summary>
        public IReadOnlyList<TriggerType> AvailableTypes => AllTypes;

        /// <summary>Restores the default trigger (default setup); the device's flags and the sources stay.</summary>
        public void Reset()
        {
            var d = new TriggerSettings();
            Mode = d.Mode;
            Segments = d.Segments;
            Type = d.Type;
            Source = d.Source;
            Threshold1 = d.Threshold1;
            Threshold2 = d.Threshold2;
            Direction = d.Direction;
            Hysteresis = d.Hysteresis;
            Condition = d.Condition;
            PulseTime1 = d.PulseTime1;
            PulseTime2 = d.PulseTime2;
            PreTrigger = d.PreTrigger;
            DelayEnabled = d.DelayEnabled;
            Delay = d.Delay;
            HoldoffEnabled = d.HoldoffEnabled;
            Holdoff = d.Holdoff;
            DigitalPattern = d.DigitalPattern;
            DigitalEdgePin = d.DigitalEdgePin;
            DigitalEdge = d.DigitalEdge;
            DigitalThreshold = d.DigitalThreshold;
            LogicOperation = d.LogicOperation;
            LogicDirection = d.LogicDirection;
        }

        /// <summary>Sets the type and, when the direction does not fit it, its first direction.</summary>
        public void SetType(TriggerType type)
        {
            Type = type;
            IReadOnlyList<ReactiveTriggerThresholdDirection> directions = DirectionsFor(type);
            if (directions.Count > 0 && !directions.Contains(Direction))
            {
                Direction = directions[0];
            }
        }

        /// <summary>Whether c is a valid digital pattern character.</summary>
        public static bool IsValidPatternCharacter(char c)
        {
            return DigitalPatternCharacters.IndexOf(char.ToUpperInvariant(c)) >= 0;
        }

        /// <summary>Sets one pin of the pattern. Returns false (and changes nothing) for an invalid character.</summary>
        public bool SetPatternCharacter(int pin, char c)
        {
            if (pin < 0 || pin >= DigitalPinCount || !IsValidPatternCharacter(c))
            {
                return false;
            }
            StringBuilder builder = new StringBuilder(DigitalPattern);
            builder[pin] = char.ToUpperInvariant(c);
            DigitalPattern = builder.ToString();
            return true;
        }

        private string NormalisePattern(string value)
        {
            StringBuilder builder = new StringBuilder(DigitalPinCount);
            for (int i = 0; i < DigitalPinCount; i++)
            {
                char c = value != null && i < value.Length ? char.ToUpperInvariant(value[i]) : 'X';
                builder.Append(IsValidPatternCharacter(c) ? c : 'X');
            }
            return builder.ToString();
        }

        private double ClampThreshold(double value)
        {
            return Math.Max(-SourceRange, Math.Min(SourceRange, value));
        }

        private void Set<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            if (SetProperty(ref field, value, name))
            {
                Raise(name);
            }
        }

        private void Raise(string name)
        {
            if (name == nameof(LogicSources))
            {
                RaisePropertyChanged(name);
            }
            else if (name != nameof(AvailableSources))
            {
                RaisePropertyChanged(nameof(EffectiveType));
                RaisePropertyChanged(nameof(HasThreshold2));
                RaisePropertyChanged(nameof(HasTimeQualifier));
            }
            else
            {
                RaisePropertyChanged(name);
            }
            SettingChanged?.Invoke(this, name);
        }
    }
}
