using Velbebex.ViewModels.VehicleDetails;

namespace GarraRio.GTK.VehicleDetails
{
    /// <summary>
    /// ECU Make View
    /// </summary>
    public class EcuMakeAutoCompleteListBoxView : Controls.AutoCompleteListBox
    {
        /// <summary>
        /// Consructor
        /// </summary>
        /// <param name="viewModel">The View model</param>
        public EcuMakeAutoCompleteListBoxView(EcuMakeAutoCompleteListBoxViewModel viewModel) : base(viewModel, true, true, true, true)
        {
        }
    }
}
