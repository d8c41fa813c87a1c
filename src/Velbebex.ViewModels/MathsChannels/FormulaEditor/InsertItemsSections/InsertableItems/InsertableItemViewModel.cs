using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.MathsChannels.FormulaEditor;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems
{
    /// <summary>One button of the insert sections: inserts its text into the formula at the cursor.</summary>
    public class InsertableItemViewModel : ViewModelBase
    {
        public InsertableItemViewModel(MathsFormulaEntryViewModel entry, string caption, string insertText)
        {
            Caption = caption;
            InsertText = insertText;
            Insert = entry == null ? new RelayCommand(() => { }) : new RelayCommand(() => entry.Insert(InsertText));
        }

        public string Caption { get; }

        /// <summary>The text put into the formula.</summary>
        public string InsertText { get; }

        /// <summary>The button's caption, shown literally.</summary>
        public string DisplayedTextResourceId => "{}" + Caption;

        public ICommand Insert { get; }
    }
}
