/*
 * Binds an Off/On button pair to the TriggerEnabled flag of the shared settings. The base class
 * supplies the commands and the refresh on change.
 */
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.TriggersTab
{
    /// <summary>Triggered output on or off.</summary>
    public class SignalGeneratorTriggersModeViewModel : SignalGeneratorSwitchViewModelBase
    {
        public SignalGeneratorTriggersModeViewModel(SignalGeneratorSettings settings) : base(settings)
        {
        }

        protected override bool Read() => Settings.TriggerEnabled;

        protected override void Write(bool value) => Settings.TriggerEnabled = value;
    }
}
