/*
 * Binds an Off/On button pair to the SweepEnabled flag of the shared generator settings. The base
 * class supplies the On and Off commands and refreshes the view whenever the settings change.
 */
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.SweepTab
{
    /// <summary>Frequency sweep on or off.</summary>
    public class SignalGeneratorSweepModeViewModel : SignalGeneratorSwitchViewModelBase
    {
        public SignalGeneratorSweepModeViewModel(SignalGeneratorSettings settings) : base(settings)
        {
        }

        protected override bool Read() => Settings.SweepEnabled;

        protected override void Write(bool value) => Settings.SweepEnabled = value;
    }
}
