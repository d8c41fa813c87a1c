/*
 * Binds the draft's mileage as a unitless engineering number from 0 to 10,000,000, and separately
 * its unit, chosen from MileageUnitChoices. The unit is its own draft field, so changing it leaves
 * the stored number as it was.
 */
using System.Collections.ObjectModel;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>The mileage of the vehicle and its unit (miles or kilometres).</summary>
    public class MileageViewModel : VehicleDetailsNumberViewModelBase
    {
        public MileageViewModel(VehicleDetailsDraft draft) : base(draft, VehicleDetailsFields.Mileage, 0, 10000000)
        {
        }

        public EngineeringNumber Mileage
        {
            get => Number;
            set => Number = value;
        }

        public Range<EngineeringNumber> MileageRange => NumberRange;

        public ObservableCollection<string> UnitsChoices { get; } = Choices(VehicleDetailsFields.MileageUnitChoices);

        public string Units
        {
            // Reads go through Choice with the unit list, while writes store the given string
            // directly in the draft.
            get => Choice(VehicleDetailsFields.MileageUnits, UnitsChoices);
            set => Draft[VehicleDetailsFields.MileageUnits] = value;
        }
    }
}
