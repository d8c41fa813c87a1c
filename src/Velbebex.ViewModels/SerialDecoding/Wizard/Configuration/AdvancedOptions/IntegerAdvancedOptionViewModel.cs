/*
 * Shows a unitless whole-number option and republishes the base's Previous and Next commands under
 * the names PreviousValue and NextValue. When there are no presets, these commands add or subtract
 * one.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>A whole-number option stepped by one.</summary>
    public class IntegerAdvancedOptionViewModel : NumericAdvancedOptionViewModelBase
    {
        public IntegerAdvancedOptionViewModel(DecoderOption option) : base(option, "")
        {
        }

        public ICommand PreviousValue => Previous;

        public ICommand NextValue => Next;
    }
}
