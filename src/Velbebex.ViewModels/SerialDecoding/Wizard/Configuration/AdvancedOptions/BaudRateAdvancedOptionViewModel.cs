/*
 * Shows a baud-rate option as a numeric option whose value, range and presets all carry the unit
 * Baud. Stepping and presets come from the numeric base.
 */
using Velbebex.GarraRio.Model.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>A BaudRate option with its presets.</summary>
    public class BaudRateAdvancedOptionViewModel : NumericAdvancedOptionViewModelBase
    {
        public BaudRateAdvancedOptionViewModel(DecoderOption option) : base(option, "Baud")
        {
        }
    }
}
