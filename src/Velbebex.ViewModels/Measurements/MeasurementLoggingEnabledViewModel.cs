/*
 * Switches the model's logging flag through two commands, one for on and one for off. SetEnabled
 * ignores a write that changes nothing. Turning logging on restarts the logger. After any change
 * it notifies both flags and raises EnabledChanged.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>Turns measurement logging on and off; turning it on starts a new log.</summary>
    public class MeasurementLoggingEnabledViewModel : ViewModelBase
    {
        private readonly MeasurementsModel _model;

        public MeasurementLoggingEnabledViewModel(MeasurementsModel model)
        {
            _model = model;
            EnableCommand = new RelayCommand(() => SetEnabled(true));
            DisableCommand = new RelayCommand(() => SetEnabled(false));
        }

        public bool IsEnabled => _model.LoggingEnabled;
        public bool IsDisabled => !_model.LoggingEnabled;

        public string HelpHyperlink => "ContextHelp.MeasurementLogging";

        public ICommand EnableCommand { get; }
        public ICommand DisableCommand { get; }

        /// <summary>Raised when logging is turned on or off, so the sibling rows can follow.</summary>
        public event System.EventHandler EnabledChanged;

        private void SetEnabled(bool value)
        {
            // Pressing the button that is already selected makes no restart and raises no events.
            if (_model.LoggingEnabled == value) return;
            _model.LoggingEnabled = value;
            // The logger is restarted only when logging is turned on, and only after the flag is
            // set.
            if (value) _model.Logger.Restart();
            RaisePropertyChanged(nameof(IsEnabled));
            RaisePropertyChanged(nameof(IsDisabled));
            // Raised last, so handlers see the model and both flags already updated.
            EnabledChanged?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
