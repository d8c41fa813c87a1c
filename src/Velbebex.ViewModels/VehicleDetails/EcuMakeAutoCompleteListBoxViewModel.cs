using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>The make of the engine control unit; custom entries can be added.</summary>
    public class EcuMakeAutoCompleteListBoxViewModel : VehicleFieldAutoCompleteViewModelBase
    {
        public EcuMakeAutoCompleteListBoxViewModel(VehicleDetailsDraft draft) : base(draft, VehicleDetailsFields.EcuMake)
        {
            Refresh(VehicleDetailsFields.EcuMakeChoices);
        }
    }
}
