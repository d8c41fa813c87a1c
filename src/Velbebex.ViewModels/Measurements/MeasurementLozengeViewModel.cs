/*
 * Presents one active measurement as a tile. It formats the measurement's statistics in the unit
 * chosen by the model's measurement system and raises notifications whenever the measurement or
 * the model's settings report an update. The constructor subscribes to both events and builds the
 * tile's settings view model. Dispose must run to unsubscribe, announce the disposal through
 * WhenDisposing and dispose the settings view model. Values are shown as engineering numbers, with
 * NaN shown as the no-value text.
 */
using System;
using System.Reactive.Subjects;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.Measurements.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// One measurement tile: its value and statistics (min, max, average, standard deviation,
    /// capture count, pass/fail counts), style, delete, and the settings it opens on a click.
    /// </summary>
    public class MeasurementLozengeViewModel : ViewModelBase
    {
        /// <summary>
        /// Four tile colours, picked by the source channel index modulo the array length.
        /// </summary>
        private static readonly Color[] ChannelColours =
        {
            Color.FromArgb(0x1E, 0x5A, 0xFF), Color.FromArgb(0xE6, 0x1E, 0x1E), Color.FromArgb(0x1E, 0xA0, 0x1E), Color.FromArgb(0xD2, 0xB4, 0x00)
        };

        private readonly MeasurementsModel _model;
        /// <summary>
        /// Fires once on disposal, so observers can drop this tile.
        /// </summary>
        private readonly Subject<IDisposable> _whenDisposing = new Subject<IDisposable>();
        private ValueLozengeStyle _lozengeStyle;
        private bool _shouldAutoPop;

        public MeasurementLozengeViewModel(MeasurementsModel model, ActiveMeasurement measurement, RulersModel rulers = null)
        {
            _model = model;
            Measurement = measurement;
            // The initial style comes from the model's style name. Later changes are pushed in
            // through LozengeStyle.
            _lozengeStyle = MeasurementMainGridViewModel.ParseStyle(model.LozengeStyle);
            DeleteCommand = new RelayCommand(() => _model.Remove(Measurement));
            IndicateCommand = new RelayCommand(() => IsIndicated = !IsIndicated);
            // The settings view model comes from the base class's Create factory and is given the
            // rulers, which default to null.
            EditSettingsViewModel = MeasurementEditViewModelBase.Create(model, measurement, rulers);
            Measurement.Updated += OnUpdated;
            _model.SettingsChanged += OnUpdated;
        }

        public ActiveMeasurement Measurement { get; }

        public string MeasurementName => Measurement.Definition.Name;

        /// <summary>Source channel name, with " (Rulers)" when measured between rulers.</summary>
        public string ChannelAndRulerViewName
        {
            get
            {
                var index = Measurement.ChannelIndex;
                // An index outside the source list falls back to a letter counted from A, so index
                // 2 with two sources shows C.
                var name = index >= 0 && index < _model.SourceNames.Count ? _model.SourceNames[index] : ((char)('A' + index)).ToString();
                if (Measurement.Definition.NeedsSecondChannel)
                {
                    var second = Measurement.SecondChannelIndex;
                    name += "-" + (second >= 0 && second < _model.SourceNames.Count ? _model.SourceNames[second] : ((char)('A' + second)).ToString());
                }

                // The suffix tells ruler-bounded measurements apart from whole-trace ones.
                return Measurement.Scope == MeasurementScope.BetweenRulers ? name + " (Rulers)" : name;
            }
        }

        /// <summary>The unit shown: the measurement's, from its source channel's, in the measurement system of the settings.</summary>
        public string Unit => MeasurementUnits.Convert(0, SourceUnit, _model.MeasurementSystem).Unit;

        /// <summary>
        /// The Unit property converts a zero value through this source unit only to learn the name
        /// of the converted unit.
        /// </summary>
        private string SourceUnit => Measurement.Definition.UnitFor(_model.UnitOf(Measurement.ChannelIndex));

        /// <summary>Whether the value is a span of the source's values (no temperature offset when converted).</summary>
        private bool IsDifference => Measurement.Definition.Name == "PeakToPeak" || Measurement.Definition.Name == "Amplitude" || Measurement.Definition.Name == "AcRms";

        /// <summary>
        /// Value, minimum, maximum and average convert as levels unless IsDifference is set.
        /// Standard deviation always converts as a difference, because it is a spread rather than a
        /// level.
        /// </summary>
        public string Value => Format(Measurement.Statistics.Value, IsDifference);
        public string MinimumValue => Format(Measurement.Statistics.Minimum, IsDifference);
        public string MaximumValue => Format(Measurement.Statistics.Maximum, IsDifference);
        public string AverageValue => Format(Measurement.Statistics.Average, IsDifference);
        public string StandardDeviationValue => Format(Measurement.Statistics.StandardDeviation, true);
        public int CountValue => Measurement.Statistics.Count;

        public bool FailureLimitsEnabled => Measurement.LowerLimit.HasValue || Measurement.UpperLimit.HasValue;
        /// <summary>
        /// Pass and fail counts are null when neither limit is set, so the view can hide them
        /// instead of showing zeros.
        /// </summary>
        public int? PassCount => FailureLimitsEnabled ? Measurement.Statistics.PassCount : (int?)null;
        public int? FailCount => FailureLimitsEnabled ? Measurement.Statistics.FailCount : (int?)null;
        public bool HasFailed => FailureLimitsEnabled && Measurement.Statistics.FailCount > 0;

        /// <summary>
        /// Math.Abs keeps a negative index inside the array; for example, index 5 picks entry 1 of
        /// the four.
        /// </summary>
        public Color Color => ChannelColours[Math.Abs(Measurement.ChannelIndex) % ChannelColours.Length];

        public Color FailureLimitColor => HasFailed ? Color.Red : Color.Green;

        public ValueLozengeStyle LozengeStyle
        {
            get => _lozengeStyle;
            set => SetProperty(ref _lozengeStyle, value);
        }

        /// <summary>Whether the graph marks this measurement.</summary>
        public bool IsIndicated
        {
            get => Measurement.IsIndicated;
            set
            {
                if (Measurement.IsIndicated == value) return;
                Measurement.IsIndicated = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>Whether the settings open as soon as the tile appears (a newly added measurement).</summary>
        public bool ShouldAutoPop
        {
            get => _shouldAutoPop;
            set => SetProperty(ref _shouldAutoPop, value);
        }

        public ViewModelBase EditSettingsViewModel { get; }

        public ICommand DeleteCommand { get; }
        public ICommand IndicateCommand { get; }

        /// <summary>Fires once, with this view model, when it is disposed.</summary>
        public IObservable<IDisposable> WhenDisposing => _whenDisposing;

        public void ResetStatistics() => Measurement.ResetStatistics();

        private string Format(double value, bool difference)
        {
            // NaN shows as the no-value text and is never passed to the unit conversion.
            if (double.IsNaN(value)) return EngineeringNumber.NoValueText;
            var shown = MeasurementUnits.Convert(value, SourceUnit, _model.MeasurementSystem, difference);
            return new EngineeringNumber(shown.Value, shown.Unit).ToString(4);
        }

        private void OnUpdated(object sender, EventArgs e)
        {
            // One handler serves both measurement updates and model settings changes. Every
            // derived property is raised, including name, colour and unit, because these can
            // change with the settings.
            RaisePropertiesChanged(nameof(Value), nameof(MinimumValue), nameof(MaximumValue), nameof(AverageValue),
                nameof(StandardDeviationValue), nameof(CountValue), nameof(PassCount), nameof(FailCount), nameof(HasFailed),
                nameof(FailureLimitsEnabled), nameof(FailureLimitColor), nameof(ChannelAndRulerViewName), nameof(Color), nameof(Unit));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Measurement.Updated -= OnUpdated;
                _model.SettingsChanged -= OnUpdated;
                // Observers are told after the event handlers are detached. The subject then
                // completes, so it fires only once.
                _whenDisposing.OnNext(this);
                _whenDisposing.OnCompleted();
                EditSettingsViewModel?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
