/*
 * Maps the FilterEnabled setting onto the base switch's Read and Write, so the switch shows the
 * flag and toggles it directly.
 */
using Velbebex.GarraRio.Model.SignalGenerator;

namespace Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab
{
    /// <summary>Output low-pass filter on or off.</summary>
    public class SignalGeneratorFilterEnabledViewModel : SignalGeneratorSwitchViewModelBase
    {
        public SignalGeneratorFilterEnabledViewModel(SignalGeneratorSettings settings) : base(settings)
        {
        }

        protected override bool Read() => Settings.FilterEnabled;

        protected override void Write(bool value) => Settings.FilterEnabled = value;
    }
}
