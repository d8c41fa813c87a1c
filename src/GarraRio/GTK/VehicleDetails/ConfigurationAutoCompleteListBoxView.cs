/*
 * Connects the configuration auto-complete view model to the shared AutoCompleteListBox, passing
 * only the view model.
 */
using Velbebex.ViewModels.VehicleDetails;

namespace GarraRio.GTK.VehicleDetails
{
    public class ConfigurationAutoCompleteListBoxView : Controls.AutoCompleteListBox
    {
        public ConfigurationAutoCompleteListBoxView(ConfigurationAutoCompleteListBoxViewModel viewModel) : base(viewModel)
        {
        }
    }
}
