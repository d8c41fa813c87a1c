/*
 * Binds the draft's battery voltage field as an engineering number limited to 0 to 1500 V. It
 * gives the base class's Number and NumberRange names specific to this field for the view.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>The traction battery voltage of an electric or hybrid vehicle.</summary>
    public class BatteryVoltageViewModel : VehicleDetailsNumberViewModelBase
    {
        public BatteryVoltageViewModel(VehicleDetailsDraft draft) : base(draft, VehicleDetailsFields.BatteryVoltage, 0, 1500, "V")
        {
        }

        public EngineeringNumber BatteryVoltage
        {
            get => Number;
            set => Number = value;
        }

        public Range<EngineeringNumber> BatteryVoltageRange => NumberRange;
    }
}
