/*
 * Holds a searchable list view model built over the same option, so picking an entry in that list
 * writes the option's value. This class only exposes the list to the view.
 */
using Velbebex.GarraRio.Model.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>An option with many choices, picked from a searchable list.</summary>
    public class LongEnumAdvancedOptionViewModel : AdvancedOptionViewModelBase
    {
        public LongEnumAdvancedOptionViewModel(DecoderOption option) : base(option)
        {
            AutoCompleteListBoxViewModel = new LongEnumAutoCompleteListBoxViewModel(option);
        }

        public LongEnumAutoCompleteListBoxViewModel AutoCompleteListBoxViewModel { get; }
    }
}
