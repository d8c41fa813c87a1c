/*
 * A titled, optionally collapsible group of insert rows, holding its rows as a fixed read-only
 * list.
 */
using System.Collections.Generic;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections
{
    /// <summary>A titled group of insert rows (channels, operators, functions), optionally collapsible.</summary>
    public class InsertSectionViewModel : ViewModelBase
    {
        public InsertSectionViewModel(string titleResourceId, bool collapsible, IEnumerable<InsertableItemRowViewModel> items)
        {
            TitleResourceId = titleResourceId;
            Collapsible = collapsible;
            // Copies the rows into a new list, so later changes to the passed sequence don't reach
            // the section; a null sequence throws.
            Items = new List<InsertableItemRowViewModel>(items);
        }

        public string TitleResourceId { get; }
        public bool Collapsible { get; }
        public IReadOnlyList<InsertableItemRowViewModel> Items { get; }
    }
}
