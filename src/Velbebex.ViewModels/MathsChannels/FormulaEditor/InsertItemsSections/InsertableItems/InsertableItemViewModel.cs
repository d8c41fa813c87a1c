using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems
{
    /// <summary>
    /// A button of the formula editor's insert panel: its label (localisation key) and the text
    /// that pressing it inserts into the formula.
    /// </summary>
    public class InsertableItemViewModel : ViewModelBase
    {
        private readonly Action<string> _insert;

        public InsertableItemViewModel(string displayedTextResourceId, string insertText, Action<string> insert)
        {
            DisplayedTextResourceId = displayedTextResourceId;
            InsertText = insertText;
            _insert = insert;
            Insert = new RelayCommand(() => _insert?.Invoke(InsertText), () => _insert != null && !string.IsNullOrEmpty(InsertText));
        }

        public string DisplayedTextResourceId { get; }

        /// <summary>The text inserted into the formula.</summary>
        public string InsertText { get; }

        public ICommand Insert { get; }
    }
}
