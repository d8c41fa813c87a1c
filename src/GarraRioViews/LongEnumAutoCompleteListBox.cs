/*
 * Presents a long enum's choices as a bare auto-complete list box: filter, add/remove and clear
 * controls are hidden, and items keep their given order.
 */
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using GarraRio.GTK.Controls;

namespace GarraRioViews
{
    internal sealed class LongEnumAutoCompleteListBox : AutoCompleteListBox
    {
        public LongEnumAutoCompleteListBox(LongEnumAutoCompleteListBoxViewModel vm) : base(vm, showFilter: false, showAddRemove: false, showClear: false, sortItems: false)
        {
        }
    }
}
