/*
 * Edits the vehicle's model year as a whole-number field of the draft, kept between 1900 and the
 * year after the current one.
 */
using System;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.Model.VehicleDetails;

namespace Velbebex.ViewModels.VehicleDetails.Properties
{
    /// <summary>The model year of the vehicle, 1900 to next year.</summary>
    public class VehicleDetailsYearViewModel : VehicleDetailsNumberViewModelBase
    {
        /// <summary>
        /// The upper bound is read from the clock once, when the view model is built, and does not
        /// move after that.
        /// </summary>
        public VehicleDetailsYearViewModel(VehicleDetailsDraft draft)
            : base(draft, VehicleDetailsFields.Year, 1900, DateTime.Now.Year + 1)
        {
        }

        public EngineeringNumber Year
        {
            get => Number;
            set
            {
                // A null value is ignored; any other value is clamped to the range, then rounded
                // to a whole year, so 1987.6 is stored as 1988.
                if (value != null) Draft.SetNumber(VehicleDetailsFields.Year,
                    Math.Round(Math.Max(NumberRange.Min.Value, Math.Min(NumberRange.Max.Value, (double)value.Value))), "0");
            }
        }

        /// <summary>Whole years (smallest step 1), so the calculator takes them in digits.</summary>
        public Range<EngineeringNumber> Range => new Range<EngineeringNumber>(NumberRange.Min, NumberRange.Max, new EngineeringNumber(1.0));
    }
}
