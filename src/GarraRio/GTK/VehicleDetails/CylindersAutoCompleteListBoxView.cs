using Velbebex.ViewModels.VehicleDetails;

namespace GarraRio.GTK.VehicleDetails
{
    /// <summary>
    /// Cylinders View
    /// </summary>
    public class CylindersAutoCompleteListBoxView : Controls.AutoCompleteListBox
    {
        /// <summary>
        /// Consructor
        /// </summary>
        /// <param name="viewModel">The View model</param>
        public CylindersAutoCompleteListBoxView(CylindersAutoCompleteListBoxViewModel viewModel) : base(viewModel)
        {
        }
    }
}
