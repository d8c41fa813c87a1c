/*
 * Wraps a TestConditionsAutoCompleteListBoxViewModel in the shared AutoCompleteListBox control,
 * passing the view model straight to the base constructor and adding nothing of its own.
 */
using Gtk;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Controls;
using Velbebex.ViewModels.VehicleDetails;
using GarraRio.GTK.Controls;

namespace GarraRio.GTK.VehicleDetails
{
    public class TestConditionsAutoCompleteListBoxView : AutoCompleteListBox
    {
        public TestConditionsAutoCompleteListBoxView(TestConditionsAutoCompleteListBoxViewModel viewModel):base(viewModel)
        {
        }
    }
}
