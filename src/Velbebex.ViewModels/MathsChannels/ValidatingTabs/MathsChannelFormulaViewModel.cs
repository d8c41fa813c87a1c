/*
 * Builds the formula entry on the model and hands that same entry to the insert sections, so their
 * buttons insert into it. The tab's validity is recomputed on every FormulaChanged event.
 */
using Velbebex.GarraRio.Model.Maths;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.MathsChannels.FormulaEditor;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections;

namespace Velbebex.ViewModels.MathsChannels.ValidatingTabs
{
    /// <summary>The formula tab of the maths channel editor: the entry and the insert sections.</summary>
    public class MathsChannelFormulaViewModel : ValidatingTabViewModelBase
    {
        public MathsChannelFormulaViewModel(MathsModel model)
            : base("MathsChannels.TabFormula")
        {
            MathsFormulaEntryViewModel = new MathsFormulaEntryViewModel(model);
            InsertFormulaItemSectionsViewModel = new SectionsContainerViewModel(MathsFormulaEntryViewModel);
            // The explicit Validate call that follows sets IsValid for a formula that is already
            // there when the tab opens, before any edit.
            MathsFormulaEntryViewModel.FormulaChanged += (s, e) => Validate();
            Validate();
        }

        public MathsFormulaEntryViewModel MathsFormulaEntryViewModel { get; }
        public SectionsContainerViewModel InsertFormulaItemSectionsViewModel { get; }

        /// <summary>The tab is valid when the formula parses.</summary>
        public override bool Validate() => IsValid = MathsFormulaEntryViewModel.IsFormulaValid;
    }
}
