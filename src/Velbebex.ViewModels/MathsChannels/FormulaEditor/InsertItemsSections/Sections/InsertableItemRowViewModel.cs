/*
 * One row of insert buttons, held as a read-only list; the section container fills each row to a
 * fixed width with empty cells.
 */
using System.Collections.Generic;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections
{
    /// <summary>A row of insert buttons.</summary>
    public class InsertableItemRowViewModel : ViewModelBase
    {
        public InsertableItemRowViewModel(IEnumerable<InsertableItemViewModel> items)
        {
            // The items are copied once at construction; a null sequence throws.
            InsertableItems = new List<InsertableItemViewModel>(items);
        }

        public IReadOnlyList<InsertableItemViewModel> InsertableItems { get; }
    }
}
