/*
 * Select-test list that adds nothing to AutoCompleteListBox beyond taking the select-test view
 * model.
 */
using GarraRio.GTK.Controls;
using Velbebex.ViewModels.SetupWizard.TestSelection;

namespace GarraRio.GTK.SetupWizard.TestSelection
{
    public class SelectTestAutoCompleteListBoxView : AutoCompleteListBox
    {
        public SelectTestAutoCompleteListBoxView(SelectTestAutoCompleteListBoxViewModel viewModel) : base(viewModel)
        {

        }
    }
}
