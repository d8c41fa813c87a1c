using System.Collections.Generic;
using System.Linq;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections
{
    /// <summary>
    /// A titled section of the insert panel (functions, operators, channels, ...), collapsible or
    /// not, holding rows of insert buttons.
    /// </summary>
    public class InsertSectionViewModel : ViewModelBase
    {
        public InsertSectionViewModel(string titleResourceId, bool collapsible, IEnumerable<InsertableItemRowViewModel> items)
        {
            TitleResourceId = titleResourceId;
            Collapsible = collapsible;
            Items = items.ToList();
        }

        public string TitleResourceId { get; }

        public bool Collapsible { get; }

        public IReadOnlyList<InsertableItemRowViewModel> Items { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var item in Items)
                {
                    item.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
