/*
 * Holds the editable settings of a time or amplitude measurement and writes each change straight
 * to the measurement. Every setter and command follows the same order: write the new value, call
 * ResetStatistics to drop statistics gathered under the old settings, then raise notifications for
 * the properties that read that value. The second-channel list and the window list are built once
 * in the constructor. The threshold, hysteresis, amplitude and phase options read the
 * measurement's definition to decide whether they apply.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.AmplitudeStrategy;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// Settings of a time or amplitude measurement: source and second channel, whole trace or
    /// between rulers (and which view's rulers), 10/90 or 20/80 thresholds, automatic or ruler
    /// threshold level, and hysteresis.
    /// </summary>
    public class MeasurementEditSettingsViewModel : MeasurementEditViewModelBase
    {
        private readonly SynchronizedCollection<MeasurementSourceItemViewModel> _secondaryChoices = new SynchronizedCollection<MeasurementSourceItemViewModel>();
        private readonly SynchronizedCollection<SynchronizedChoiceItemViewModelBase> _windows = new SynchronizedCollection<SynchronizedChoiceItemViewModelBase>();

        public MeasurementEditSettingsViewModel(MeasurementsModel model, ActiveMeasurement measurement) : base(model, measurement)
        {
            for (int i = 0; i < model.SourceNames.Count; i++)
            {
                // The loop variable is copied so each closure keeps its own index. Capturing i
                // directly would leave every item seeing the final loop count.
                int index = i;
                // An item is selected when the measurement's second channel equals its index.
                // Selecting it writes that index, resets statistics and refreshes every item, so
                // only one item shows as selected.
                _secondaryChoices.Add(new MeasurementSourceItemViewModel(model.SourceNames[i], () => Measurement.SecondChannelIndex == index, () =>
                {
                    Measurement.SecondChannelIndex = index;
                    Measurement.ResetStatistics();
                    foreach (var c in _secondaryChoices) c.Refresh();
                }));
            }

            // The window list gets one entry with a no-op callback.
            // IsMeasurementWindowOptionVisible needs more than one entry, so the window choice
            // stays hidden.
            _windows.Add(new MeasurementSourceItemViewModel("Scope", () => true, () => { }));
            SetThresholdToTen = new RelayCommand(() => SetThreshold(0.1));
            SetThresholdToTwenty = new RelayCommand(() => SetThreshold(0.2));
            SetAutomaticThreshold = new RelayCommand(() => SetRulerThresholdUse(false));
            SetRulerThreshold = new RelayCommand(() => SetRulerThresholdUse(true));
            // The commands step hysteresis by 0.5 percentage points. SetHysteresis clamps the
            // result, so 49.8 + 0.5 gives 50 rather than 50.3.
            IncreaseHysteresis = new RelayCommand(() => SetHysteresis(Measurement.HysteresisPercent + 0.5));
            DecreaseHysteresis = new RelayCommand(() => SetHysteresis(Measurement.HysteresisPercent - 0.5));
            AmplitudeStrategyViewModel = new MeasurementAmplitudeStrategyViewModel();
        }

        /// <summary>
        /// The first input is labelled as the first channel only when the definition needs a second
        /// one.
        /// </summary>
        public string InputOneResource => IsSecondChannelOptionVisible ? "Measurements.FirstChannel" : "Measurements.Channel";
        public string InputTwoResource => "Measurements.SecondChannel";

        public bool IsSecondChannelOptionVisible => Measurement.Definition.NeedsSecondChannel;

        public ISynchronizedCollection<MeasurementSourceItemViewModel> SecondaryChannelChoices => _secondaryChoices;

        public ObservableCollection<string> ScopeChoices { get; } =
            new ObservableCollection<string> { nameof(MeasurementScope.WholeTrace), nameof(MeasurementScope.BetweenRulers) };

        public string SelectedScope
        {
            get => Measurement.Scope.ToString();
            set
            {
                // Unparsable text or an unchanged scope returns early, so statistics are kept when
                // the binding writes back the current value.
                if (!Enum.TryParse(value, out MeasurementScope scope) || scope == Measurement.Scope) return;
                Measurement.Scope = scope;
                Measurement.ResetStatistics();
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsMeasurementWindowOptionVisible));
            }
        }

        public bool IsMeasurementScopeOptionVisible => true;

        /// <summary>The views whose time rulers can bound the measurement.</summary>
        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> MeasurementWindows => _windows;

        /// <summary>
        /// The window choice matters for either use of rulers: bounding the measurement, or taking
        /// the threshold from them. It is offered only when there is more than one window.
        /// </summary>
        public bool IsMeasurementWindowOptionVisible =>
            (Measurement.Scope == MeasurementScope.BetweenRulers || Measurement.UseRulerThreshold) && _windows.Count > 1;

        public bool ThresholdApplicable => Measurement.Definition.UsesThreshold && Measurement.Definition.Kind == MeasurementKind.Time;
        /// <summary>
        /// Fractions are compared with a 1e-9 tolerance, so a value that differs from 0.1 only by
        /// rounding still selects the 10% option. Any other fraction leaves both options
        /// unselected.
        /// </summary>
        public bool IsThresholdTen => Math.Abs(Measurement.LowThresholdFraction - 0.1) < 1e-9;
        public bool IsThresholdTwenty => Math.Abs(Measurement.LowThresholdFraction - 0.2) < 1e-9;

        public bool SignalThresholdApplicable => Measurement.Definition.UsesThreshold;
        public bool UseRulerThreshold => Measurement.UseRulerThreshold;
        public bool UseAutomaticThreshold => !Measurement.UseRulerThreshold;

        public EngineeringNumber HysteresisPercent
        {
            get => new EngineeringNumber(Measurement.HysteresisPercent, "%");
            // A null number from the view is ignored rather than treated as zero.
            set { if (value != null) SetHysteresis(value.Value); }
        }

        public Range<EngineeringNumber> HysteresisRange => new Range<EngineeringNumber>(new EngineeringNumber(0.0, "%"), new EngineeringNumber(50.0, "%"));

        public bool AmplitudeStrategyApplicable => Measurement.Definition.Kind == MeasurementKind.Amplitude;
        public MeasurementAmplitudeStrategyViewModel AmplitudeStrategyViewModel { get; }

        public bool PhaseRangeUsed => Measurement.Definition.Name == "Phase";
        public ObservableCollection<string> PhaseChoices { get; } = new ObservableCollection<string> { "±180°", "0-360°" };

        public string SelectedPhaseRange
        {
            get => Measurement.PhaseFrom0To360 ? "0-360°" : "±180°";
            set
            {
                // Null and an unchanged choice return early. Any text other than the 0-360° label
                // selects the ±180° range.
                if (value == null || value == SelectedPhaseRange) return;
                Measurement.PhaseFrom0To360 = value == "0-360°";
                Measurement.ResetStatistics();
                RaisePropertyChanged();
            }
        }

        public ICommand SetThresholdToTen { get; }
        public ICommand SetThresholdToTwenty { get; }
        public ICommand SetAutomaticThreshold { get; }
        public ICommand SetRulerThreshold { get; }
        public ICommand IncreaseHysteresis { get; }
        public ICommand DecreaseHysteresis { get; }

        /// <summary>
        /// Writes the low threshold fraction, for example 0.1 for the 10/90 option. It then resets
        /// statistics and refreshes both option flags, because selecting one clears the other.
        /// </summary>
        private void SetThreshold(double fraction)
        {
            Measurement.LowThresholdFraction = fraction;
            Measurement.ResetStatistics();
            RaisePropertyChanged(nameof(IsThresholdTen));
            RaisePropertyChanged(nameof(IsThresholdTwenty));
        }

        private void SetRulerThresholdUse(bool useRuler)
        {
            Measurement.UseRulerThreshold = useRuler;
            Measurement.ResetStatistics();
            // Window visibility is raised too, because it depends on UseRulerThreshold.
            RaisePropertiesChanged(nameof(UseRulerThreshold), nameof(UseAutomaticThreshold), nameof(IsMeasurementWindowOptionVisible));
        }

        private void SetHysteresis(double percent)
        {
            // Clamps to 0..50 percent, matching HysteresisRange, so -0.3 becomes 0 and 57 becomes
            // 50.
            Measurement.HysteresisPercent = Math.Max(0, Math.Min(50, percent));
            Measurement.ResetStatistics();
            RaisePropertyChanged(nameof(HysteresisPercent));
        }
    }
}
