/*
 * Binds the draft's engine hours field as an engineering number from 0 to 1,000,000 h. It gives
 * the base class's Number and NumberRange names specific to hours for the view.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>The engine hours of the vehicle.</summary>
    public class HoursViewModel : VehicleDetailsNumberViewModelBase
    {
        public HoursViewModel(VehicleDetailsDraft draft) : base(draft, VehicleDetailsFields.Hours, 0, 1000000, "h")
        {
        }

        public EngineeringNumber Hours
        {
            get => Number;
            set => Number = value;
        }

        public Range<EngineeringNumber> HoursRange => NumberRange;
    }
}
