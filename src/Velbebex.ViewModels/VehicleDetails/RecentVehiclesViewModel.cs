/*
 * Pairs the recent-vehicle picker with a Clear command over the same draft. Clear calls Load with
 * null on the draft, and only the picker is owned and disposed here.
 */
using System.Windows.Input;
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>The recent vehicles to fill the details from, and Clear, which empties the details.</summary>
    public class RecentVehiclesViewModel : ViewModelBase
    {
        public RecentVehiclesViewModel(VehicleDetailsDraft draft, VehicleDetailsModel model)
        {
            RecentVehiclesVm = new RecentVehicleAutoCompleteListBoxViewModel(draft, model);
            // The lambda captures the draft argument, so Clear always acts on the draft this
            // object was built with.
            ClearDetails = new RelayCommand(() => draft.Load(null));
        }

        public RecentVehicleAutoCompleteListBoxViewModel RecentVehiclesVm { get; }

        public ICommand ClearDetails { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing) RecentVehiclesVm.Dispose();
            base.Dispose(disposing);
        }
    }
}
