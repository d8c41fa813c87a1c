using Velbebex.ViewModels.VehicleDetails;

namespace GarraRio.GTK.VehicleDetails
{
    /// <summary>
    /// Makes View
    /// </summary>
    public class MakesAutoCompleteListBoxView : Controls.AutoCompleteListBox
    {
        /// <summary>
        /// Consructor
        /// </summary>
        /// <param name="viewModel">The View model</param>
        public MakesAutoCompleteListBoxView(MakesAutoCompleteListBoxViewModel viewModel) : base(viewModel, true, true, true, true)
        {
        }
    }
}
