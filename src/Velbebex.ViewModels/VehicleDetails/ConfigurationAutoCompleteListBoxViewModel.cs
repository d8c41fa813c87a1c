using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>The engine configuration (inline, V, ...); custom entries can be added.</summary>
    public class ConfigurationAutoCompleteListBoxViewModel : VehicleFieldAutoCompleteViewModelBase
    {
        public ConfigurationAutoCompleteListBoxViewModel(VehicleDetailsDraft draft) : base(draft, VehicleDetailsFields.Configuration)
        {
            Refresh(VehicleDetailsFields.ConfigurationChoices);
        }
    }
}
