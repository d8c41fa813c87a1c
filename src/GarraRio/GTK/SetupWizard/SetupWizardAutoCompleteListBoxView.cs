/*
 * Subclasses AutoCompleteListBox for a setup wizard view model, passing a fixed set of constructor
 * arguments to the base.
 */
using GarraRio.GTK.Controls;
using Velbebex.ViewModels.SetupWizard;

namespace GarraRio.GTK.SetupWizard 
{
    public class SetupWizardAutoCompleteListBoxView : AutoCompleteListBox
    {
        public SetupWizardAutoCompleteListBoxView(SetupWizardAutoCompleteListBoxViewModel viewModel) : base(viewModel, true, false, true, false, null) { }
    }
}
