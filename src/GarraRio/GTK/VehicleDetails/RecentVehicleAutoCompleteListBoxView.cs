/*
 * Auto-complete list box view for recent vehicles; all behavior comes from AutoCompleteListBox,
 * given the view model.
 */
using Velbebex.ViewModels.Controls;
using Velbebex.ViewModels.VehicleDetails;
using GarraRio.GTK.Controls;
using Pango;
using Gtk;

namespace GarraRio.GTK.VehicleDetails
{
    public class RecentVehicleAutoCompleteListBoxView : AutoCompleteListBox
    {
        public RecentVehicleAutoCompleteListBoxView(RecentVehicleAutoCompleteListBoxViewModel viewModel)
            : base(viewModel)
        {
        }
    }
}
