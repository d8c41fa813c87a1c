/*
 * Offers a command that fires one trigger at once through the settings. The command is shown only
 * while triggering is on with the manual source. The view model listens to the settings Changed
 * event so that visibility follows the current mode.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.Model.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab
{
    /// <summary>"Trigger now": shown when the trigger is on with the manual source.</summary>
    public class SignalGeneratorManualTriggerViewModel : ViewModelBase
    {
        private readonly SignalGeneratorSettings _settings;

        public SignalGeneratorManualTriggerViewModel(SignalGeneratorSettings settings)
        {
            _settings = settings;
            // The command is built with no can-execute test, so the view relies on Available to
            // hide it outside manual triggering.
            ManualTrigger = new RelayCommand(() => _settings.TriggerNow());
            _settings.Changed += OnChanged;
        }

        public ICommand ManualTrigger { get; }

        /// <summary>
        /// Read fresh from the settings on each access, so it is correct after any Invalidate.
        /// </summary>
        public bool Available => _settings.Present && _settings.TriggerEnabled && _settings.TriggerSource == TriggerSource.Manual;

        private void OnChanged(object sender, EventArgs e) => Invalidate();

        protected override void Dispose(bool disposing)
        {
            if (disposing) _settings.Changed -= OnChanged;
            base.Dispose(disposing);
        }
    }
}
