/*
 * Builds the settings for a spectrum measurement taken over a band: peak span, whole trace or
 * between rulers, and a window list. Changing the scope writes it to the measurement and clears
 * the measurement's statistics. It then raises notifications for the scope and for the window
 * option's visibility.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.Controls;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings
{
    /// <summary>Settings of a spectrum measurement over a band: source, peak span, whole spectrum or between rulers.</summary>
    public class SpectrumMeasurementWithRulersEditViewModel : MeasurementEditViewModelBase
    {
        private readonly SynchronizedCollection<SynchronizedChoiceItemViewModelBase> _windows = new SynchronizedCollection<SynchronizedChoiceItemViewModelBase>();

        public SpectrumMeasurementWithRulersEditViewModel(MeasurementsModel model, ActiveMeasurement measurement) : base(model, measurement)
        {
            PeakSpanVm = new SpectrumPeakSpanViewModel(measurement);
            // Only one window item is ever added here, and its selection callback does nothing.
            // The window option therefore stays hidden while the list holds this single entry.
            _windows.Add(new MeasurementSourceItemViewModel("Spectrum", () => true, () => { }));
        }

        public SpectrumPeakSpanViewModel PeakSpanVm { get; }

        public ObservableCollection<string> ScopeChoices { get; } =
            new ObservableCollection<string> { nameof(MeasurementScope.WholeTrace), nameof(MeasurementScope.BetweenRulers) };

        public string SelectedScope
        {
            get => Measurement.Scope.ToString();
            set
            {
                // Unparsable text or the current scope returns early, so rebinding the same value
                // never clears statistics.
                if (!Enum.TryParse(value, out MeasurementScope scope) || scope == Measurement.Scope) return;
                Measurement.Scope = scope;
                Measurement.ResetStatistics();
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsMeasurementWindowOptionVisible));
            }
        }

        public bool IsMeasurementScopeOptionVisible => true;

        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> MeasurementWindows => _windows;

        public bool IsMeasurementWindowOptionVisible => Measurement.Scope == MeasurementScope.BetweenRulers && _windows.Count > 1;
    }
}
