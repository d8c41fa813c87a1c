using Velbebex.GarraRio.Model.Maths;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MathsChannels.FormulaEditor;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections;

namespace Velbebex.ViewModels.MathsChannels.ValidatingTabs
{
    /// <summary>The formula tab of the maths channel editor: the entry and the insert sections.</summary>
    public class MathsChannelFormulaViewModel : ViewModelBase
    {
        public MathsChannelFormulaViewModel(MathsModel model)
        {
            MathsFormulaEntryViewModel = new MathsFormulaEntryViewModel(model);
            InsertFormulaItemSectionsViewModel = new SectionsContainerViewModel(MathsFormulaEntryViewModel);
        }

        public MathsFormulaEntryViewModel MathsFormulaEntryViewModel { get; }
        public SectionsContainerViewModel InsertFormulaItemSectionsViewModel { get; }

        /// <summary>The tab is valid when the formula parses.</summary>
        public bool IsValid => MathsFormulaEntryViewModel.IsFormulaValid;
    }
}
