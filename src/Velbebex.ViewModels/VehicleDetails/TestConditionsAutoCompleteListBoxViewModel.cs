using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>The conditions of the test (idle, cranking, ...); custom entries can be added.</summary>
    public class TestConditionsAutoCompleteListBoxViewModel : VehicleFieldAutoCompleteViewModelBase
    {
        public TestConditionsAutoCompleteListBoxViewModel(VehicleDetailsDraft draft) : base(draft, VehicleDetailsFields.TestConditions)
        {
            Refresh(VehicleDetailsFields.TestConditionChoices);
        }
    }
}
