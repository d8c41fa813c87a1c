/*
 * Builds the formula editor's insert buttons from the parser's channel, operator and function
 * lists, each button bound to the shared formula entry. Items are grouped into rows of RowLength
 * cells and the rows into titled sections. Channels and operators always show; functions and pi go
 * into a separate collapsible advanced list.
 */
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections
{
    /// <summary>
    /// The insert sections of the formula editor, built from what the formula parser accepts:
    /// the channels, the operators and brackets, and (advanced) the functions and pi.
    /// </summary>
    public class SectionsContainerViewModel : ViewModelBase
    {
        /// <summary>
        /// Cells per row; Rows pads every row to this count.
        /// </summary>
        private const int RowLength = 5;

        public SectionsContainerViewModel(MathsFormulaEntryViewModel entry, int channelCount = 4)
        {
            // Only the first channelCount channels get buttons; each inserts its own name.
            var channels = FormulaParser.Channels.Take(channelCount).Select(c => new InsertableItemViewModel(entry, c, c));
            var operators = FormulaParser.Operators.Select(o => new InsertableItemViewModel(entry, o, o));
            // Function buttons insert the name followed by an opening bracket, so the arguments
            // are typed next; pi is appended as a plain item.
            var functions = FormulaParser.Functions.Select(f => new InsertableItemViewModel(entry, f, f + "("))
                .Concat(new[] { new InsertableItemViewModel(entry, "pi", "pi") });
            Sections = new List<InsertSectionViewModel>
            {
                new InsertSectionViewModel("MathsChannels.Insert.Channels", false, Rows(channels)),
                new InsertSectionViewModel("MathsChannels.Insert.Operators", false, Rows(operators)),
            };
            AdvancedSections = new List<InsertSectionViewModel>
            {
                new InsertSectionViewModel("MathsChannels.Insert.Functions", true, Rows(functions)),
            };
        }

        public IReadOnlyList<InsertSectionViewModel> Sections { get; }
        public IReadOnlyList<InsertSectionViewModel> AdvancedSections { get; }

        /// <summary>Splits items into rows of five, padding the last row with empty cells.</summary>
        private static IEnumerable<InsertableItemRowViewModel> Rows(IEnumerable<InsertableItemViewModel> items)
        {
            // Materialised once so the source isn't enumerated again for every row.
            var list = items.ToList();
            for (int i = 0; i < list.Count; i += RowLength)
            {
                // Example: 7 items give a row of items 0 to 4, then a row of items 5 and 6 padded
                // with three empty cells; no items give no rows at all.
                var row = list.Skip(i).Take(RowLength).ToList();
                while (row.Count < RowLength) row.Add(new EmptyInsertableItemViewModel());
                yield return new InsertableItemRowViewModel(row);
            }
        }
    }
}
