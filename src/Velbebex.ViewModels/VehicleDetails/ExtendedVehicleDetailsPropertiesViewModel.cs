/*
 * Groups four section view models, covering vehicle type, common details, power train and recent
 * vehicles, over one shared draft, so an edit made in one section is what every other section
 * reads. The draft and model come from the caller; the sections are created here and disposed with
 * this object, while the draft is only exposed.
 */
using Velbebex.GarraRio.Model.VehicleDetails;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>The sections of the extended vehicle details, all editing one draft.</summary>
    public class ExtendedVehicleDetailsPropertiesViewModel : ViewModelBase
    {
        public ExtendedVehicleDetailsPropertiesViewModel(VehicleDetailsDraft draft, VehicleDetailsModel model)
        {
            Draft = draft;
            VehicleTypeDetailsVm = new VehicleTypeDetailsViewModel(draft, model);
            CommonDetailsVm = new CommonDetailsViewModel(draft);
            PowerTrainDetailsVm = new PowerTrainDetailsViewModel(draft);
            // The type details and recent vehicles sections also receive the model; the other two
            // work from the draft alone.
            RecentVehiclesVm = new RecentVehiclesViewModel(draft, model);
        }

        public VehicleDetailsDraft Draft { get; }

        public VehicleTypeDetailsViewModel VehicleTypeDetailsVm { get; }

        public CommonDetailsViewModel CommonDetailsVm { get; }

        public PowerTrainDetailsViewModel PowerTrainDetailsVm { get; }

        public RecentVehiclesViewModel RecentVehiclesVm { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                VehicleTypeDetailsVm.Dispose();
                CommonDetailsVm.Dispose();
                PowerTrainDetailsVm.Dispose();
                RecentVehiclesVm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
