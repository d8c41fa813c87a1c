/*
 * Binds the draft's battery capacity field as an engineering number limited to 0 to 1000 kWh. It
 * gives the base class's Number and NumberRange names specific to this field for the view.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>The traction battery capacity of an electric or hybrid vehicle, in kWh.</summary>
    public class BatteryCapacityViewModel : VehicleDetailsNumberViewModelBase
    {
        public BatteryCapacityViewModel(VehicleDetailsDraft draft) : base(draft, VehicleDetailsFields.BatteryCapacity, 0, 1000, "kWh")
        {
        }

        public EngineeringNumber BatteryCapacity
        {
            get => Number;
            set => Number = value;
        }

        public Range<EngineeringNumber> BatteryCapacityRange => NumberRange;
    }
}
