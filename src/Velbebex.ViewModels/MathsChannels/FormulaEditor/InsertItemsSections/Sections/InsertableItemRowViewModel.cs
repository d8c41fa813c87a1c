using System.Collections.Generic;
using System.Linq;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections
{
    /// <summary>
    /// A row (grid) of insert buttons in a section of the insert panel.
    /// </summary>
    public class InsertableItemRowViewModel : ViewModelBase
    {
        public InsertableItemRowViewModel(IEnumerable<InsertableItemViewModel> insertableItems)
        {
            InsertableItems = insertableItems.ToList();
        }

        public IReadOnlyList<InsertableItemViewModel> InsertableItems { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var item in InsertableItems)
                {
                    item.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
