using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings
{
    /// <summary>
    /// Shortcuts under a measurement's settings: add an action on a limit failure, and show the
    /// waveforms that failed (possible once some capture failed).
    /// </summary>
    public class MeasurementShortcutsSectionViewModel : ViewModelBase
    {
        private readonly ActiveMeasurement _measurement;

        public MeasurementShortcutsSectionViewModel(ActiveMeasurement measurement)
        {
            _measurement = measurement;
            AddFailureLimitAction = new RelayCommand(() => AddFailureLimitActionRequested?.Invoke(_measurement));
            ShowFailedWaveforms = new RelayCommand(() => ShowFailedWaveformsRequested?.Invoke(_measurement), () => ShowFailedWaveformsEnabled);
            _measurement.Updated += OnUpdated;
        }

        /// <summary>Opens the actions panel with a limit-failure event; set by the actions area.</summary>
        public static Action<ActiveMeasurement> AddFailureLimitActionRequested { get; set; }

        /// <summary>Opens the waveform navigator filtered to failed captures; set by the navigator area.</summary>
        public static Action<ActiveMeasurement> ShowFailedWaveformsRequested { get; set; }

        public ICommand AddFailureLimitAction { get; }
        public ICommand ShowFailedWaveforms { get; }

        public bool ShowFailedWaveformsEnabled => _measurement.Statistics.FailCount > 0;

        private void OnUpdated(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(ShowFailedWaveformsEnabled));
            ((RelayCommand)ShowFailedWaveforms).RaiseCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _measurement.Updated -= OnUpdated;
            base.Dispose(disposing);
        }
    }
}
