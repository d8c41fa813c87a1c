using Velbebex.ViewModels.VehicleDetails;

namespace GarraRio.GTK.VehicleDetails
{
    /// <summary>
    /// Model View
    /// </summary>
    public class ModelsAutoCompleteListBoxView : Controls.AutoCompleteListBox
    {
        /// <summary>
        /// Consructor
        /// </summary>
        /// <param name="viewModel">The View model</param>
        public ModelsAutoCompleteListBoxView(ModelsAutoCompleteListBoxViewModel viewModel) : base(viewModel, true, true, true, true)
        {
        }
    }
}
