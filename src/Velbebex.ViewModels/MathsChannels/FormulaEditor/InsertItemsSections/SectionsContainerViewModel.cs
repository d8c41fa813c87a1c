using System.Collections.Generic;
using System.Linq;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections
{
    /// <summary>
    /// The insert panel of the formula editor: the core sections, then the advanced ones.
    /// </summary>
    public class SectionsContainerViewModel : ViewModelBase
    {
        public SectionsContainerViewModel(IEnumerable<InsertSectionViewModel> sections, IEnumerable<InsertSectionViewModel> advancedSections = null)
        {
            Sections = sections.ToList();
            AdvancedSections = (advancedSections ?? Enumerable.Empty<InsertSectionViewModel>()).ToList();
        }

        public IReadOnlyList<InsertSectionViewModel> Sections { get; }

        public IReadOnlyList<InsertSectionViewModel> AdvancedSections { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var section in Sections.Concat(AdvancedSections))
                {
                    section.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
