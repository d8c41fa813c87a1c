using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>The number of cylinders; custom entries can be added.</summary>
    public class CylindersAutoCompleteListBoxViewModel : VehicleFieldAutoCompleteViewModelBase
    {
        public CylindersAutoCompleteListBoxViewModel(VehicleDetailsDraft draft) : base(draft, VehicleDetailsFields.Cylinders)
        {
            Refresh(VehicleDetailsFields.CylinderChoices);
        }
    }
}
