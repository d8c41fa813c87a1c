/*
 * Shows an integer option picked from presets, with no unit. The numeric base steps between the
 * presets and marks the selected one.
 */
using Velbebex.GarraRio.Model.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>A IntPresets option with its presets.</summary>
    public class IntPresetsAdvancedOptionViewModel : NumericAdvancedOptionViewModelBase
    {
        public IntPresetsAdvancedOptionViewModel(DecoderOption option) : base(option, "")
        {
        }
    }
}
