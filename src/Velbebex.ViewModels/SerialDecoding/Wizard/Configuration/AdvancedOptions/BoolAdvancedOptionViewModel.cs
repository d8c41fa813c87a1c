/*
 * Exposes a boolean option as two commands and two mutually exclusive flags for a pair of buttons.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>A true/false option.</summary>
    public class BoolAdvancedOptionViewModel : AdvancedOptionViewModelBase
    {
        public BoolAdvancedOptionViewModel(DecoderOption option) : base(option)
        {
            SetTrue = new RelayCommand(() => Option.Value = true);
            SetFalse = new RelayCommand(() => Option.Value = false);
        }

        public ICommand SetTrue { get; }

        public ICommand SetFalse { get; }

        /// <summary>
        /// Anything other than a boxed true reads as false, including null and non-bool values, so
        /// IsFalse is then true.
        /// </summary>
        public bool IsTrue => Option.Value is bool b && b;

        public bool IsFalse => !IsTrue;
    }
}
