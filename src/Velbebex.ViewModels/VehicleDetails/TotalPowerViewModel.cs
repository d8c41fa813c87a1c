/*
 * Binds the draft's total power field as a unitless engineering number from 0 to 10,000, together
 * with its unit, picked from PowerUnitChoices. The unit is a separate draft field, so switching it
 * changes only that field and not the stored number.
 */
using System.Collections.ObjectModel;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>The total power of the vehicle's motors and its unit (kW or hp).</summary>
    public class TotalPowerViewModel : VehicleDetailsNumberViewModelBase
    {
        public TotalPowerViewModel(VehicleDetailsDraft draft) : base(draft, VehicleDetailsFields.TotalPower, 0, 10000)
        {
        }

        public EngineeringNumber TotalPower
        {
            get => Number;
            set => Number = value;
        }

        public Range<EngineeringNumber> TotalPowerRange => NumberRange;

        public ObservableCollection<string> UnitsChoices { get; } = Choices(VehicleDetailsFields.PowerUnitChoices);

        public string Units
        {
            // Reads go through Choice with the unit list; writes store the given string directly
            // in the draft.
            get => Choice(VehicleDetailsFields.TotalPowerUnits, UnitsChoices);
            set => Draft[VehicleDetailsFields.TotalPowerUnits] = value;
        }
    }
}
