using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab
{
    /// <summary>Output on or off.</summary>
    public class SignalGeneratorEnabledViewModel : SignalGeneratorSwitchViewModelBase
    {
        public SignalGeneratorEnabledViewModel(SignalGeneratorSettings settings) : base(settings)
        {
        }

        /// <summary>Shown under the buttons: the demo device only simulates the output.</summary>
        public bool ShowWarningText => Settings.IsDemo;

        protected override bool Read() => Settings.Enabled;

        protected override void Write(bool value) => Settings.Enabled = value;
    }
}
