/*
 * Shows a floating-point option with no unit through the numeric base, which supplies its value,
 * range, presets and stepping.
 */
using Velbebex.GarraRio.Model.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>A Float option with its presets.</summary>
    public class FloatAdvancedOptionViewModel : NumericAdvancedOptionViewModelBase
    {
        public FloatAdvancedOptionViewModel(DecoderOption option) : base(option, "")
        {
        }
    }
}
