/*
 * Fills the list with one item per option choice and selects the item that matches the current
 * value. Choosing an item writes its name back to the option.
 */
using System.Linq;
using Velbebex.GarraRio.Model.SerialDecoding;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>The searchable list of a long choice option.</summary>
    public class LongEnumAutoCompleteListBoxViewModel : AutoCompleteListBoxViewModelBase
    {
        private readonly DecoderOption _option;

        public LongEnumAutoCompleteListBoxViewModel(DecoderOption option)
        {
            _option = option;
            SetItems(option.Choices.Select(c => new AutoCompleteListBoxListItem(c)));
            // A value that is not a string is passed on as null.
            SelectByName(option.Value as string);
        }

        protected override void OnSelectedItemChanged(AutoCompleteListBoxListItem item)
        {
            base.OnSelectedItemChanged(item);
            // Clearing the selection leaves the option unchanged.
            if (item != null) _option.Value = item.Name;
        }
    }
}
